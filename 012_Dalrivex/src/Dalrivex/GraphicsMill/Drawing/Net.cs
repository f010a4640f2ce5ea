/*
 * FontRegistry owns a native font registry pointer, created in its constructor and freed through
 * Dispose or the finalizer. Installed lazily creates one shared InstalledFontRegistry. Families
 * and Fonts build their lists on first access by calling SyncFontsFamilies. FontAddResult and
 * FontMissingEventArgs are read-only data holders filled by internal constructors.
 * CustomFontRegistry sets default collision policies and calls InitFontMissingCallback, freeing
 * the native registry if that call throws. It raises FontMissing with the managed form of a native
 * font name.
 */
namespace Dalrivex.GraphicsMill.AdvancedDrawing
{
    using System;
    using System.Collections.ObjectModel;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using Codecs;

    /// <summary>
    /// Represents a fontregistry.
    /// </summary>
    public partial class FontRegistry : IDisposable
    {

        /// <summary>
        /// Set to null once the native registry is released; CheckIfDisposed uses that null as the
        /// disposed marker.
        /// </summary>
        private unsafe NativeLayouts.NativeFontRegistry* _pFontRegistry;
        private List<string> _fontFamilies;
        private List<FontInfo> _fonts;
        private static volatile FontRegistry s_installedFontRegistry;
        private static object s_installedFontRegistryLock = new object();
        private FallbackFontCollection _fallbackFonts;

        internal unsafe FontRegistry()
        {
            _pFontRegistry = NativeLayouts.NativeFontRegistry.Create();
            _fallbackFonts = new FallbackFontCollection(this);
        }

        /// <summary>
        /// Gets font registry of installed fonts.
        /// </summary>
        public static FontRegistry Installed
        {
            get
            {
                // Double-checked locking. Once the instance exists, readers skip the lock, and the
                // volatile field ensures they see the fully built object. The second check inside
                // the lock stops two racing threads from each creating one.
                if (s_installedFontRegistry == null)
                {
                    lock (s_installedFontRegistryLock)
                    {
                        if (s_installedFontRegistry == null)
                        {
                            s_installedFontRegistry = new InstalledFontRegistry();
                        }
                    }
                }
                return s_installedFontRegistry;
            }
        }

        /// <summary>
        /// Gets list of family names.
        /// </summary>
        public ReadOnlyCollection<string> Families
        {
            get
            {
                // Families and Fonts each test only their own list, so the first access to each
                // property calls SyncFontsFamilies once more.
                if (_fontFamilies == null)
                {
                    _fontFamilies = new List<string>();
                    SyncFontsFamilies();
                }

                // AsReadOnly wraps the list without copying it, so a returned view reflects any
                // later changes to the list.
                ReadOnlyCollection<string> families = _fontFamilies.AsReadOnly();
                GC.KeepAlive(this);
                return families;
            }
        }

        /// <summary>
        /// Gets list of font faces.
        /// </summary>
        public ReadOnlyCollection<FontInfo> Fonts
        {
            get
            {
                if (_fonts == null)
                {
                    _fonts = new List<FontInfo>();
                    SyncFontsFamilies();
                }
                ReadOnlyCollection<FontInfo> fonts = _fonts.AsReadOnly();
                GC.KeepAlive(this);
                return fonts;
            }
        }

        /// <summary>
        /// Gets the collection of fonts used to render characters that are absent in the current font (i.e. using font linking).
        /// </summary>
        public FallbackFontCollection FallbackFonts
        {
            get
            {
                return _fallbackFonts;
            }
        }


        #region IDisposable Members

        private protected unsafe void CheckIfDisposed()
        {
            if (_pFontRegistry == null)
            {
                throw new ObjectDisposedException("FontRegistry");
            }
        }

        ~FontRegistry()
        {
            Dispose(false);
        }

        private void DisposeNative()
        {
            ReleaseNative();
            GC.KeepAlive(this);
        }

        private unsafe void ReleaseNative()
        {
            // The registry is cleared before it is deleted. The pointer is then nulled on every
            // path, so repeated calls are no-ops.
            if (_pFontRegistry != null)
            {
                _pFontRegistry->Clear();
                NativeLayouts.NativeFontRegistry.Delete(_pFontRegistry);
            }
            _pFontRegistry = null;
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool explicitDisposing)
        {
            // Both branches end in ReleaseNative; the explicit branch only adds a KeepAlive.
            if (explicitDisposing)
            {
                DisposeNative();
            }
            else
            {
                ReleaseNative();
            }
        }

        /// <summary>
        /// Releases all resources used by this font registry.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Called after the explicit release so the finalizer does not run ReleaseNative a
            // second time.
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }

        #endregion
    }

    /// <summary>
    /// Immutable outcome of adding a font: the font's PostScript name, a status, and the PostScript
    /// name it conflicted with.
    /// </summary>
    public sealed class FontAddResult
    {
        private string _postscriptName;
        private FontAddStatus _status;
        private string _conflictingPostscriptName;

        internal FontAddResult(string postscriptName, FontAddStatus status, 
            string conflictingPostscriptName)
        {
            _postscriptName = postscriptName;
            _status = status;
            _conflictingPostscriptName = conflictingPostscriptName;
        }

        public string PostscriptName
        {
            get { return _postscriptName; }
        }

        public FontAddStatus Status
        {
            get { return _status; }
        }

        public string ConflictingPostscriptName
        {
            get { return _conflictingPostscriptName; }
        }
    }

    /// <summary>
    /// Event data naming the missing font by PostScript name, together with the CustomFontRegistry
    /// that raised the event.
    /// </summary>
    public sealed class FontMissingEventArgs : EventArgs
    {
        private string _postscriptName;
        private CustomFontRegistry _fontRegistry;

        internal FontMissingEventArgs(
            string postscriptName,
            CustomFontRegistry fontRegistry)
        {
            _postscriptName = postscriptName;
            _fontRegistry = fontRegistry;
        }

        public string PostscriptName
        {
            get { return _postscriptName; }
        }

        public CustomFontRegistry FontRegistry
        {
            get { return _fontRegistry; }
        }
    }

    public sealed partial class CustomFontRegistry : FontRegistry
    {
        // Keeps the native font missing callback delegate from being collected by garbage collector
#pragma warning disable 618
                             
        [System.Diagnostics.CodeAnalysis.SuppressMessage(
            "Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        private GCHandle _delegateHandle;
#pragma warning restore 618
        private NativeFontMissingDelegate _nativeFontMissingDelegate;

        private EventHandler<FontMissingEventArgs> _fontMissing;

        private PostscriptNameCollisionPolicy _postscriptNameCollisionPolicy;
        private FamilyStyleCollisionPolicy _familyStyleCollisionPolicy;

        public CustomFontRegistry()
        {
            // Defaults apply to every new registry: skip on a PostScript name collision and add an
            // alias on a family/style collision.
            _postscriptNameCollisionPolicy = PostscriptNameCollisionPolicy.Skip;
            _familyStyleCollisionPolicy = FamilyStyleCollisionPolicy.AddAlias;

            // To avoid mem leaks in case of exception
            bool fDisposeOnError = false;
            // The flag becomes true only after InitFontMissingCallback returns. If it throws, the
            // finally block frees the native registry created by the base constructor before the
            // exception leaves.
            try
            {
                InitFontMissingCallback();
                fDisposeOnError = true;
            }
            finally
            {
                if (!fDisposeOnError) 
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>Creates a registry holding the fonts of another one, with its collision policies.</summary>
        public CustomFontRegistry(CustomFontRegistry source)
            : this()
        {
            if (source == null)
                throw new ArgumentNullException("source");
            // The chained this() constructor runs first, so the defaults it sets are overwritten
            // here with the source's policies.
            _postscriptNameCollisionPolicy = source._postscriptNameCollisionPolicy;
            _familyStyleCollisionPolicy = source._familyStyleCollisionPolicy;
            // Appends every entry of the source's FontList to this registry's FontList.
            FontList.AddRange(source.FontList);
        }

        public PostscriptNameCollisionPolicy PostscriptNameCollisionPolicy
        {
            get
            {
                return _postscriptNameCollisionPolicy;
            }
            set
            {
                _postscriptNameCollisionPolicy = value;
            }
        }

        public FamilyStyleCollisionPolicy FamilyStyleCollisionPolicy
        {
            get
            {
                return _familyStyleCollisionPolicy;
            }
            set 
            {
                _familyStyleCollisionPolicy = value; 
            }
        }

        public event EventHandler<FontMissingEventArgs> FontMissing
        {
            add
            {
                // Delegate combination allows the same handler to be added more than once, and
                // each copy is then invoked.
                this._fontMissing += value;
                GC.KeepAlive(this);
            }

            remove
            {
                this._fontMissing -= value;
                GC.KeepAlive(this);
            }
        }

        private void raise_FontMissing(Object sender, FontMissingEventArgs e)
        {
            this._fontMissing(sender, e);
            GC.KeepAlive(this);
        }

        private protected unsafe void NativeFontMissingCallback(NativeLayouts.NativeString* pFontName)
        {
            // If no handler is subscribed, the method returns without converting the native name.
            // Otherwise the name is converted with MarshalUtils.GetManagedString, and this
            // registry is passed both as sender and as e.FontRegistry.
            if (_fontMissing != null)
            {
                // Get string
                FontMissingEventArgs e =
                    new FontMissingEventArgs(
                    MarshalUtils.GetManagedString(pFontName),
                    this);

                _fontMissing(this, e);
                GC.KeepAlive(this);
            }
        }
    }
}
