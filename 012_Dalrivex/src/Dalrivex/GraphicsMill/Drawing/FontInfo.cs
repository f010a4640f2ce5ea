using System;
using System.Collections.ObjectModel;

namespace Dalrivex.GraphicsMill.AdvancedDrawing
{
    /// <summary>
    /// An immutable description whose values are all supplied by internal code; none of them is
    /// checked for null.
    /// </summary>
    public sealed class FontInfo
    {

        #region Fields

        /// <summary>
        /// Holds PostScript family name.
        /// </summary>
        private String _postscriptName;

        /// <summary>
        /// Holds family name.
        /// </summary>
        private String _family;

        /// <summary>
        /// Holds style name.
        /// </summary>
        private String _style;

        /// <summary>
        /// Holds full name.
        /// </summary>
        private String _fullName;

        /// <summary>
        /// Holds the collection of the currently known aliases for this font.
        /// </summary>
        private ReadOnlyCollection<String> _aliases;

        #endregion


        #region Constructors

        internal FontInfo(String postscriptName, String family, String style, String fullName, ReadOnlyCollection<String> aliases)
        {
            this._postscriptName = postscriptName;
            this._family = family;
            this._style = style;
            this._fullName = fullName;
            // The aliases collection is kept as given, not copied.
            this._aliases = aliases;
        }

        /// <summary>
        /// Creates the description of a font known by its names only; it has no aliases.
        /// </summary>
        public FontInfo(String postscriptName, String family, String style, String fullName)
            : this(postscriptName, family, style, fullName, new ReadOnlyCollection<String>(new String[0]))
        {
        }

        #endregion


        #region Public readable properties

        /// <summary>
        /// Gets PostScript family name of a font.
        /// </summary>
        public String PostscriptName
        {
            get
            {
                return this._postscriptName;
            }
        }

        /// <summary>
        /// Gets family name of a font.
        /// </summary>
        public String Family
        {
            get
            {
                return this._family;
            }
        }

        /// <summary>
        /// Gets style name of a font.
        /// </summary>
        public String Style
        {
            get
            {
                return this._style;
            }
        }

        /// <summary>
        /// Gets full name of a font.
        /// </summary>
        public String FullName
        {
            get
            {
                return this._fullName;
            }
        }

        /// <summary>
        /// Return the collection of aliases.
        /// </summary>
        public ReadOnlyCollection<String> Aliases
        {
            get
            {
                return this._aliases;
            }
        }

        #endregion
    }
}
