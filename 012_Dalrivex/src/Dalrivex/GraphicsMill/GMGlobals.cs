/*
 * Provides small marshaling and stream helpers for the managed wrappers. They convert between the
 * managed XmpNodeType and the native XMP node type, copy native ANSI or UTF-16 strings into
 * managed strings, load a System.Drawing matrix into a native affine transform, and copy streams
 * in chunks. StreamUtils spans two partial declarations. Its pointer Copy overloads wrap the
 * native COM stream as a managed Stream and fall into the same 16384-byte loop used by
 * stream-to-stream copies and temporary-file creation.
 */
#pragma warning disable 1591

using System;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Security;
using Dalrivex.GraphicsMill.Codecs;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using ATL;

namespace Dalrivex.GraphicsMill
{
    [SuppressUnmanagedCodeSecurity]
    internal class MarshalUtils
    {
        private MarshalUtils()
        {
        }

        /// <summary>
        /// Maps each of the seven native node types to the managed value of the same name. Any
        /// other value, such as an integer cast into the enum, throws UnexpectedException instead
        /// of falling back to a default.
        /// </summary>
        public static XmpNodeType ConvertNodeTypeFromIFWToGM(ImagingFramework.XMPNodeType enNodeType)
        {
            XmpNodeType result;
            switch (enNodeType)
            {
                case ImagingFramework.XMPNodeType.XNT_SimpleProperty:
                    result = XmpNodeType.SimpleProperty;
                    return result;
                case ImagingFramework.XMPNodeType.XNT_UnorderedArray:
                    result = XmpNodeType.UnorderedArray;
                    return result;
                case ImagingFramework.XMPNodeType.XNT_OrderedArray:
                    result = XmpNodeType.OrderedArray;
                    return result;
                case ImagingFramework.XMPNodeType.XNT_AlternativeArray:
                    result = XmpNodeType.AlternativeArray;
                    return result;
                case ImagingFramework.XMPNodeType.XNT_LocalizedText:
                    result = XmpNodeType.LocalizedText;
                    return result;
                case ImagingFramework.XMPNodeType.XNT_Structure:
                    result = XmpNodeType.Structure;
                    return result;
                case ImagingFramework.XMPNodeType.XNT_Qualifier:
                    result = XmpNodeType.Qualifier;
                    return result;
                default:
                    throw new UnexpectedException(ExceptionMessages.UNEXPECTED_NODE_TYPE);
            }
        }

        /// <summary>
        /// Exact inverse of ConvertNodeTypeFromIFWToGM, so a round trip returns the input for every
        /// defined value.
        /// </summary>
        public static ImagingFramework.XMPNodeType ConvertNodeTypeFromGMToIFW(XmpNodeType enNodeType)
        {
            ImagingFramework.XMPNodeType result;
            switch (enNodeType)
            {
                case XmpNodeType.SimpleProperty:
                    result = ImagingFramework.XMPNodeType.XNT_SimpleProperty;
                    return result;
                case XmpNodeType.UnorderedArray:
                    result = ImagingFramework.XMPNodeType.XNT_UnorderedArray;
                    return result;
                case XmpNodeType.OrderedArray:
                    result = ImagingFramework.XMPNodeType.XNT_OrderedArray;
                    return result;
                case XmpNodeType.AlternativeArray:
                    result = ImagingFramework.XMPNodeType.XNT_AlternativeArray;
                    return result;
                case XmpNodeType.LocalizedText:
                    result = ImagingFramework.XMPNodeType.XNT_LocalizedText;
                    return result;
                case XmpNodeType.Structure:
                    result = ImagingFramework.XMPNodeType.XNT_Structure;
                    return result;
                case XmpNodeType.Qualifier:
                    result = ImagingFramework.XMPNodeType.XNT_Qualifier;
                    return result;
                default:
                    throw new UnexpectedException(ExceptionMessages.UNEXPECTED_NODE_TYPE);
            }
        }

        public unsafe static string GetManagedString(NativeLayouts.AnsiString* nativeString)
        {
            // Reads the native buffer as single-byte ANSI text up to its terminator.
            return Marshal.PtrToStringAnsi((IntPtr)((void*)NativeMethods.GetAnsiStringData(nativeString)));
        }

        public unsafe static string GetManagedString(NativeLayouts.NativeString* nativeString)
        {
            // The UTF-16 variant, reading native wide-character text up to its terminator.
            return Marshal.PtrToStringUni((IntPtr)((void*)NativeMethods.GetNativeStringData(nativeString)));
        }

        /// <summary>
        /// Fills the caller-owned transform a from Matrix.Elements, ordered m11, m12, m21, m22, dx,
        /// dy, and returns the same pointer. For example, an identity matrix translated by (5, 7)
        /// yields 1, 0, 0, 1, 5, 7.
        /// </summary>
        public unsafe static agg.trans_affine* GetIfwMatrix(agg.trans_affine* a, System.Drawing.Drawing2D.Matrix matrix)
        {
            if (matrix == null)
            {
                throw new ArgumentNullException("matrix");
            }
            // Elements builds a new array on each call, so it is read once and indexed locally.
            float[] elements = matrix.Elements;
            NativeMethods.InitTransAffine(a, elements[0], elements[1], elements[2], elements[3], elements[4], elements[5]);
            return a;
        }
    }

    internal partial class StreamUtils
    {
        private StreamUtils()
        {
        }

        public unsafe static void Copy(Stream pSrcStream, IComStream* pDstStream)
        {
            // Passes a buffer size of 0 to the three-argument overload.
            StreamUtils.Copy(pSrcStream, pDstStream, 0u);
        }

        public static void Copy(Stream srcStream, Stream dstStream)
        {
            if (srcStream == null)
            {
                throw new ArgumentNullException("srcStream");
            }
            if (dstStream == null)
            {
                throw new ArgumentNullException("dstStream");
            }
            // Copies from each stream's current position until Read returns 0; neither stream is
            // rewound, flushed or closed. A 40000-byte source takes reads of 16384, 16384 and 7232
            // bytes, and a fourth read returning 0 ends the loop.
            byte[] buffer = new byte[16384];
            int num = srcStream.Read(buffer, 0, 16384);
            if (num > 0)
            {
                do
                {
                    dstStream.Write(buffer, 0, num);
                    num = srcStream.Read(buffer, 0, 16384);
                }while (num > 0);
            }
        }

        public static Stream CreateTemporaryStream(Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }
            // The copy lives in a temporary file opened with DeleteOnClose, so disposing the
            // returned stream removes the file. The stream is left positioned after the copied
            // data, so callers seek to 0 before reading it.
            Stream stream2 = File.Create(Path.GetTempFileName(), 16384, FileOptions.DeleteOnClose);
            StreamUtils.Copy(stream, stream2);
            return stream2;
        }
    }
}

namespace Dalrivex.GraphicsMill
{
    internal partial class StreamUtils
    {
        /// <summary>
        /// Copies from the source's current position to a COM stream of the engine, in chunks of
        /// the given size (16384 bytes when zero).
        /// </summary>
        public unsafe static void Copy(Stream srcStream, IComStream* pDstStream, uint bufferSize)
        {
            if (srcStream == null)
            {
                throw new ArgumentNullException("srcStream");
            }
            // Wraps the COM pointer as a managed Stream so the shared chunked loop does the actual
            // copying.
            Stream dstStream = ATL.ComStreams.GetStream(pDstStream);
            StreamUtils.Copy(srcStream, dstStream);
        }
    }
}
