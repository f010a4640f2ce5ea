/*
 * Wraps a native font registry handle and exposes its font families, font details and fallback
 * font list to managed code. The constructor allocates and initializes a 16-byte native object.
 * The Families and Fonts properties fill their cached lists on first read. The fallback collection
 * calls back into this registry whenever it is edited. Disposal tears down the native object once
 * and nulls the pointer, which CheckIfDisposed then reports as ObjectDisposedException. The static
 * constructor creates a single shared instance of the installed-fonts subclass.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Dalrivex.GraphicsMill.AdvancedDrawing
{
    public partial class FontRegistry : IDisposable
    {
        private unsafe std.NativeFontRegistryHandle* _pFontRegistry;
        private List<string> _fontFamilies;
        private List<FontInfo> _fonts;

        /// <summary>
        /// Created once per process by the static constructor and returned by Installed to every
        /// caller.
        /// </summary>
        private static FontRegistry s_installedFontRegistry;

        private FallbackFontCollection _fallbackFonts;

        static FontRegistry()
        {
            s_installedFontRegistry = new InstalledFontRegistry();
        }

        internal unsafe FontRegistry()
        {
            std.NativeFontRegistryHandle* native1 = (std.NativeFontRegistryHandle*) Module1.@new(16UL);
            bool success = false;
            std.NativeFontRegistryHandle* native2;
            try
            {
                // If allocation yields null, the handle stays null, so CheckIfDisposed already
                // treats the new registry as disposed.
                if (native1 != null)
                {
                    native2 = Module1.ihh(native1);
                    success = true;
                }
                else
                {
                    native2 = null;
                    success = true;
                }
            }
            finally
            {
                // Reached only when initialization throws. The raw 16-byte block is then freed and
                // the exception propagates.
                if (!success)
                    Module1.delete((void*) native1, 16UL);
            }
            this._pFontRegistry = native2;
            this._fallbackFonts = new FallbackFontCollection(this);
        }

        private void FinalDispose()
        {
            this.FinalDispose2();
            GC.KeepAlive((object)this);
        }

        private unsafe void FinalDispose2()
        {
            std.NativeFontRegistryHandle* pFontRegistry = this._pFontRegistry;
            if (pFontRegistry != null)
            {
                // igd and gzz are called on the native object before its 16 bytes are released,
                // matching the size used at allocation.
                Module1.igd(pFontRegistry);
                std.NativeFontRegistryHandle* p = this._pFontRegistry;
                if (p != null)
                {
                    Module1.gzz(p);
                    Module1.delete((void*) p, 16UL);
                }
            }
            // Clearing the pointer makes a second Dispose do nothing and marks the registry as
            // disposed.
            this._pFontRegistry = (std.NativeFontRegistryHandle*) null;
        }

        public static FontRegistry Installed
        {
            get
            {
                return FontRegistry.s_installedFontRegistry;
            }
        }

        public ReadOnlyCollection<string> Families
        {
            get
            {
                // The list is created before SyncFontsFamilies runs, so this branch runs only on
                // the first read. The returned read-only view wraps the cached list and does not
                // copy it.
                if (this._fontFamilies == null)
                {
                    this._fontFamilies = new List<string>();
                    this.SyncFontsFamilies();
                }
                ReadOnlyCollection<string> readOnly = this._fontFamilies.AsReadOnly();
                GC.KeepAlive((object)this);
                return readOnly;
            }
        }

        public ReadOnlyCollection<FontInfo> Fonts
        {
            get
            {
                if (this._fonts == null)
                {
                    this._fonts = new List<FontInfo>();
                    this.SyncFontsFamilies();
                }
                ReadOnlyCollection<FontInfo> readOnly = this._fonts.AsReadOnly();
                GC.KeepAlive((object)this);
                return readOnly;
            }
        }

        public FallbackFontCollection FallbackFonts
        {
            get
            {
                return this._fallbackFonts;
            }
        }

        private protected unsafe void CheckIfDisposed()
        {
            if (this._pFontRegistry == null)
                throw new ObjectDisposedException("FontRegistry");
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
        {
            // Both paths reach FinalDispose2. The explicit path goes through FinalDispose, which
            // also keeps this instance reachable until cleanup returns.
            if (A_0)
            {
                this.FinalDispose();
            }
            else
            {
                this.FinalDispose2();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize((object)this);
            GC.KeepAlive((object)this);
        }
    }
}
