using System;
using System.Runtime.InteropServices;
namespace Dalrivex.GraphicsMill {
    /*<summary>Provides methods to compress and decompress files.</summary>*/
    public sealed class ZipCompressor {
        /// <summary>
        /// The private constructor and the lack of other members mean this type can never be
        /// created from outside and offers nothing here.
        /// </summary>
        private ZipCompressor() {
        }
    }
    /// <summary>
    /// The link demand is checked when a caller is compiled against this type, so only assemblies
    /// signed with the matching strong-name public key can link to it; other callers fail at JIT
    /// time rather than at the call.
    /// </summary>
    [System.Security.Permissions.StrongNameIdentityPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand , PublicKey="0024000004800000940000000602000000240000525341310004000001000100dff98d9f606fe692d988195a523de11d0da5606b0a78d66c03d033ca8f63cdfd3a11439396709ac7f8489396b314b20e930f27f9cb1e492531b6936aca30d089d04f627a4e80ed3d3151a76d7d23658ca3690ad3de37b20f973f753d35835fb44686fa47cfad8f3240f16ff007b3b61f38fefed601605d3d0dbda0c6663332c3")]
    /*<summary>This class is used in GraphicsMill.NET to work with Bitmap Data of an image. Normally, users do not need to create a BitmapData object.</summary>*/
    public class BitmapDataProxy : LockableObjectProxy {
        /// <summary>
        /// Hides the inherited member of the same name and forwards unchanged to the static
        /// BitmapData method, so the proxy adds no checks and any range or zero handling is
        /// whatever that method does. Both destination values are read on entry and may be
        /// rewritten on return.
        /// </summary>
        new static public void PreserveScaleFactor(Int32 sourceWidth , Int32 sourceHeight , [In, Out] ref Int32 destinationWidth , [In, Out] ref Int32 destinationHeight) {
            BitmapData.PreserveScaleFactor(sourceWidth , sourceHeight , ref destinationWidth , ref destinationHeight);
        }
        /// <summary>
        /// The wrapped object is handed to the base proxy, which keeps it in m_pInstance; this
        /// class holds no other state of its own.
        /// </summary>
        public BitmapDataProxy(BitmapData @object) : base(@object) {
        }
        public Int32 Left {
            get {
                // Each getter reads through the wrapped instance on every access, so values follow
                // any change made to the underlying BitmapData.
                Int32 __pVoidReturn = ((BitmapData)m_pInstance).Left;
                return __pVoidReturn;
            }
        }
        public Int32 Top {
            get {
                Int32 __pVoidReturn = ((BitmapData)m_pInstance).Top;
                return __pVoidReturn;
            }
        }
        public Int32 Width {
            get {
                Int32 __pVoidReturn = ((BitmapData)m_pInstance).Width;
                return __pVoidReturn;
            }
        }
        public Int32 Height {
            get {
                Int32 __pVoidReturn = ((BitmapData)m_pInstance).Height;
                return __pVoidReturn;
            }
        }
        public Int32 BitsPerPixel {
            get {
                Int32 __pVoidReturn = ((BitmapData)m_pInstance).BitsPerPixel;
                return __pVoidReturn;
            }
        }
        public Int32 MemoryUsed {
            get {
                Int32 __pVoidReturn = ((BitmapData)m_pInstance).MemoryUsed;
                return __pVoidReturn;
            }
        }
        public PixelFormat PixelFormat {
            get {
                PixelFormat __pVoidReturn = ((BitmapData)m_pInstance).PixelFormat;
                return __pVoidReturn;
            }
        }
        public ColorSpace ColorSpace {
            get {
                ColorSpace __pVoidReturn = ((BitmapData)m_pInstance).ColorSpace;
                return __pVoidReturn;
            }
        }
        /*<summary>Gets the number of bytes occupied by a row.</summary>*/
        public Int32 Stride {
            get {
                Int32 __pVoidReturn = ((BitmapData)m_pInstance).Stride;
                return __pVoidReturn;
            }
        }
        /// <summary>
        /// The address is only meaningful while the underlying data stays locked; reading or
        /// writing through it after unlocking touches memory this object no longer vouches for.
        /// </summary>
        public IntPtr Scan0 {
            get {
                IntPtr __pVoidReturn = ((BitmapData)m_pInstance).Scan0;
                return __pVoidReturn;
            }
        }
        /*<summary>Gets the Bitmap instance connected to the BitmapData. This value is non-zero only when the BitmapData object has been got by Bitmap.Lock method.</summary>*/
        public Bitmap Bitmap {
            get {
                Bitmap __pVoidReturn = ((BitmapData)m_pInstance).Bitmap;
                return __pVoidReturn;
            }
        }
        /// <summary>
        /// The returned Bitmap comes directly from BitmapData; this wrapper neither caches nor
        /// disposes it.
        /// </summary>
        public Bitmap GetEmptyMask() {
            Bitmap __pVoidReturn = ((BitmapData)m_pInstance).GetEmptyMask();
            return __pVoidReturn;
        }
        /*<summary>Copies pixels values from a managed array into a BitmapData object.</summary>
        <param name="array">Pixel values.</param>*/
        public void Import(Int32[,,] array) {
            ((BitmapData)m_pInstance).Import(array);
        }
        /*<summary>Copies pixels values from a BitmapData into a managed array</summary>
        <returns>Three-dimensional array with pixel values.</returns>*/
        public Int32[,,] Export() {
            // Each call gets its array directly from BitmapData, and the proxy keeps no copy of
            // it.
            Int32[,,] __pVoidReturn = ((BitmapData)m_pInstance).Export();
            return __pVoidReturn;
        }
        /*<summary>Returns the color and alpha components of a pixel.</summary>
        <param name="x">The horizontal coordinate of requested pixel.</param>
        <param name="y">The vertical coordinate of requested pixel.</param>
        <returns>The color and alpha component of a pixel.</returns>*/
        public Color GetPixel(Int32 x , Int32 y) {
            Color __pVoidReturn = ((BitmapData)m_pInstance).GetPixel(x , y);
            return __pVoidReturn;
        }
        /*<summary>Sets the color and alpha components of a pixel</summary>
        <param name="x">The horizontal coordinate of a pixel of interest.</param>
        <param name="y">The vertical coordinate of a pixel of interest.</param>
        <param name="color">New color of the pixel.</param>*/
        public void SetPixel(Int32 x , Int32 y , Color color) {
            ((BitmapData)m_pInstance).SetPixel(x , y , color);
        }
        /// <summary>
        /// Clipboard work goes through Windows Forms, which usually needs a single-threaded
        /// apartment thread; this proxy does not switch threads itself.
        /// </summary>
        public void SaveToClipboard() {
            ((BitmapData)m_pInstance).SaveToClipboard();
        }
        /// <summary>
        /// Reading this property requires the assembly to be compiled with unsafe code enabled. The
        /// cast turns a native pointer from BitmapData into an IntPtr, so callers get an address
        /// value without needing unsafe code themselves.
        /// </summary>
        public unsafe IntPtr InternalBitmapData {
            get {
                IntPtr __pVoidReturn = (IntPtr)((BitmapData)m_pInstance).InternalBitmapData;
                return __pVoidReturn;
            }
        }
        /// <summary>
        /// The underscore-prefixed members mirror the public ones but call the separate
        /// underscore-prefixed members of BitmapData, so keep each pair in step when changing
        /// either side.
        /// </summary>
        public Int32 _Left {
            get {
                Int32 __pVoidReturn = ((BitmapData)m_pInstance)._Left;
                return __pVoidReturn;
            }
        }
        public Int32 _Top {
            get {
                Int32 __pVoidReturn = ((BitmapData)m_pInstance)._Top;
                return __pVoidReturn;
            }
        }
        public Int32 _Width {
            get {
                Int32 __pVoidReturn = ((BitmapData)m_pInstance)._Width;
                return __pVoidReturn;
            }
        }
        public Int32 _Height {
            get {
                Int32 __pVoidReturn = ((BitmapData)m_pInstance)._Height;
                return __pVoidReturn;
            }
        }
        public Int32 _BitsPerPixel {
            get {
                Int32 __pVoidReturn = ((BitmapData)m_pInstance)._BitsPerPixel;
                return __pVoidReturn;
            }
        }
        public Int32 _MemoryUsed {
            get {
                Int32 __pVoidReturn = ((BitmapData)m_pInstance)._MemoryUsed;
                return __pVoidReturn;
            }
        }
        public PixelFormat _PixelFormat {
            get {
                PixelFormat __pVoidReturn = ((BitmapData)m_pInstance)._PixelFormat;
                return __pVoidReturn;
            }
        }
        public ColorSpace _ColorSpace {
            get {
                ColorSpace __pVoidReturn = ((BitmapData)m_pInstance)._ColorSpace;
                return __pVoidReturn;
            }
        }
        public Int32 _Stride {
            get {
                Int32 __pVoidReturn = ((BitmapData)m_pInstance)._Stride;
                return __pVoidReturn;
            }
        }
        public IntPtr _Scan0 {
            get {
                IntPtr __pVoidReturn = ((BitmapData)m_pInstance)._Scan0;
                return __pVoidReturn;
            }
        }
        public Bitmap _Bitmap {
            get {
                Bitmap __pVoidReturn = ((BitmapData)m_pInstance)._Bitmap;
                return __pVoidReturn;
            }
        }
        /// <summary>
        /// Same pointer-to-IntPtr conversion as InternalBitmapData, but it reads the
        /// underscore-prefixed member of BitmapData.
        /// </summary>
        public unsafe IntPtr _InternalBitmapData {
            get {
                IntPtr __pVoidReturn = (IntPtr)((BitmapData)m_pInstance)._InternalBitmapData;
                return __pVoidReturn;
            }
        }
        public Bitmap _GetEmptyMask() {
            Bitmap __pVoidReturn = ((BitmapData)m_pInstance)._GetEmptyMask();
            return __pVoidReturn;
        }
        /*<summary>Copies pixels values from a managed array into a BitmapData object.</summary>
        <param name="array">Pixel values.</param>*/
        public void _Import(Int32[,,] array) {
            ((BitmapData)m_pInstance)._Import(array);
        }
        /*<summary>Copies pixels values from a BitmapData into a managed array</summary>
        <returns>Three-dimensional array with pixel values.</returns>*/
        public Int32[,,] _Export() {
            Int32[,,] __pVoidReturn = ((BitmapData)m_pInstance)._Export();
            return __pVoidReturn;
        }
        /*<summary>Returns the color and alpha components of a pixel.</summary>
        <param name="x">The horizontal coordinate of requested pixel.</param>
        <param name="y">The vertical coordinate of requested pixel.</param>
        <returns>The color and alpha component of a pixel.</returns>*/
        public Color _GetPixel(Int32 x , Int32 y) {
            Color __pVoidReturn = ((BitmapData)m_pInstance)._GetPixel(x , y);
            return __pVoidReturn;
        }
        /*<summary>Sets the color and alpha components of a pixel</summary>
        <param name="x">The horizontal coordinate of a pixel of interest.</param>
        <param name="y">The vertical coordinate of a pixel of interest.</param>
        <param name="color">New color of the pixel.</param>*/
        public void _SetPixel(Int32 x , Int32 y , Color color) {
            ((BitmapData)m_pInstance)._SetPixel(x , y , color);
        }
        /// <summary>
        /// Lock and unlock are passed straight through without pairing or tracking, so the caller
        /// must match each lock with an unlock.
        /// </summary>
        public void _LockWithoutBitmap() {
            ((BitmapData)m_pInstance)._LockWithoutBitmap();
        }
        public void _UnlockWithoutBitmap() {
            ((BitmapData)m_pInstance)._UnlockWithoutBitmap();
        }
        /*<summary>Makes width and height values of BitmapData proportional to a source width and height.</summary>
        <param name="width">Horizontal destination size.</param>
        <param name="height">Vertical destination size.</param>
        */
        public void _PreserveScaleFactor([In, Out] ref Int32 width, [In, Out] ref Int32 height) {
            ((BitmapData)m_pInstance)._PreserveScaleFactor(ref width, ref height);
        }
        public void _SaveToClipboard() {
            ((BitmapData)m_pInstance)._SaveToClipboard();
        }
    }
}
