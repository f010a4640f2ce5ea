using System;
using System.Collections.ObjectModel;

using Dalrivex.Graphics.Internal;

namespace Dalrivex.GraphicsMill.Drawing {
    /// <summary>
    /// Stores setting used for the character level properties.
    /// </summary>
    public class CharStyle {
        private string _postScriptName;
        private float _size;

        private double _tracking;
        private double _leading;
        private bool _fauxBold;
        private bool _fauxItalic;
        private double _wordSpacingScale;
        private bool _superscript;
        private double _superscriptPosition;
        private double _superscriptSize;

        private bool _subscript;
        private double _subscriptPosition;
        private double _subscriptSize;
        private double _baselineShift;

        private Collection<OpenTypeFeature> _features;
        private DigitType _digitType;
        private bool _underline;
        private bool _strikeThrough;
        private bool _allCaps;
        private bool _smallCaps;
        private double _horizontalScale;
        private double _verticalScale;

        /// <summary>
        /// Creates the <see cref="CharStyle"/> object initialized with specified font postscript name and size.
        /// </summary>
        /// <param name="postScriptName"> Postscript name of the font PS. </param>
        /// <param name="size"> Size of the font PS. </param>
        public CharStyle(string postScriptName, float size) {
            // A null name is rejected here, but the PostScriptName setter accepts null, after
            // which GetHashCode throws.
            if (postScriptName == null) {
                throw new ArgumentNullException("postScriptName");
            }

            _postScriptName = postScriptName;
            _size = size;

            _tracking = 0;
            _leading = 0;
            _fauxBold = false;
            _fauxItalic = false;
            _wordSpacingScale = 1;
            _superscript = false;
            // The float literals are widened to double, so the stored value is near but not
            // exactly 0.333, for example 0.33300000429153442.
            _superscriptPosition = 0.333f;
            _superscriptSize = 0.583f;

            _subscript = false;
            _subscriptPosition = 0.333f;
            _subscriptSize = 0.583f;
            _baselineShift = 0;

            // Each style gets its own empty feature list, so features added to one style never
            // show up in another.
            _features = new Collection<OpenTypeFeature>();
            _digitType = DigitType.Arabic;
            _underline = false;
            _strikeThrough = false;
            _allCaps = false;
            _smallCaps = false;
            _horizontalScale = 1;
            _verticalScale = 1;
        }

        /// <summary>
        /// Creates the default instance of the <see cref="CharStyle"/> object.
        /// </summary>
        public CharStyle() : this("Arial", 10) {}

        /// <summary>
        /// Gets or sets the PostScript name of a font.
        /// </summary>
        public string PostScriptName {
            get {
                return _postScriptName;
            }
            set {
                _postScriptName = value;
            }
        }

        /// <summary>
        /// Gets or sets the size of a font used to render a text.
        /// </summary>
        public float Size {
            get {
                return _size;
            }
            set {
                _size = value;
            }
        }

        /// <summary>
        /// Gets or sets the tracking value in units of 1/1000 ems of the current font size. 
        /// Tracking can affect line wraps and justification.
        /// </summary>
        public double Tracking {
            get {
                return _tracking;
            }
            set {
                _tracking = value;
            }
        }

        /// <summary>
        /// Gets or sets the leading value in points. If this is zero, then the font's default leading is used.
        /// </summary>
        public double Leading {
            get {
                return _leading;
            }
            set {
                _leading = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether bold style should be syntethized.
        /// </summary>
        public bool FauxBold {
            get {
                return _fauxBold;
            }
            set {
                _fauxBold = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether italic style should be syntethized.
        /// </summary>
        public bool FauxItalic {
            get {
                return _fauxItalic;
            }
            set {
                _fauxItalic = value;
            }
        }

        /// <summary>
        /// Gets or sets the amount of space between words. 1 represents normal spacing.
        /// If set value less then 0, it will be ignored.        
        /// </summary>
        public double WordSpacingScale {
            get {
                return _wordSpacingScale;
            }
            set {
                _wordSpacingScale = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether all letters will converted to superscript.
        /// </summary>
        public bool Superscript {
            get {
                return _superscript;
            }
            set {
                _superscript = value;
            }
        }

        /// <summary>
        /// Gets or sets the amount of raise of superscript text in units of 1/1000 em.
        /// Used for Superscript property only.
        /// </summary>
        public double SuperscriptPosition {
            get {
                return _superscriptPosition;
            }
            set {
                _superscriptPosition = value;
            }
        }

        /// <summary>
        /// Gets or sets the amount of decrease of superscript letters in units of 1/1000 em.
        /// Used for Superscript property only.
        /// </summary>
        public double SuperscriptSize {
            get {
                return _superscriptSize;
            }
            set {
                _superscriptSize = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether all letters will converted to subscript.
        /// </summary>
        public bool Subscript {
            get {
                return _subscript;
            }
            set {
                _subscript = value;
            }
        }

        /// <summary>
        /// Gets or sets the amount of lowering of subscript text in units of 1/1000 em.
        /// Used for Subscript property only.
        /// </summary>
        public double SubscriptPosition {
            get {
                return _subscriptPosition;
            }
            set {
                _subscriptPosition = value;
            }
        }

        /// <summary>
        /// Gets or sets the amount of decrease of subscript letters in units of 1/1000 em.
        /// Used for Subscript property only.
        /// </summary>
        public double SubscriptSize {
            get {
                return _subscriptSize;
            }
            set {
                _subscriptSize = value;
            }
        }

        /// <summary>
        /// Gets or sets the amount of baseline shift in units of 1/1000 em.
        /// </summary>
        public double BaselineShift {
            get {
                return _baselineShift;
            }
            set {
                _baselineShift = value;
            }
        }

        /// <summary>
        /// A collection of opentype features.
        /// </summary>
        public Collection<OpenTypeFeature> OpenTypeFeatures {
            get {
                return _features;
            }
            // The setter accepts null, and GetHashCode then throws when it enumerates the
            // features.
            set {
                _features = value;
            }
        }

        /// <summary>
        /// Gets or sets the current digit type.
        /// </summary>
        public DigitType DigitType {
            get {
                return _digitType;
            }
            set {
                _digitType = value;
            }
        }

        /// <summary>
        /// Gets or sets whether the text will be underlined.
        /// </summary>
        public bool Underline {
            get {
                return _underline;
            }
            set {
                _underline = value;
            }
        }

        /// <summary>
        /// Gets or sets whether the text will be striketrought.
        /// </summary>
        public bool StrikeThrough {
            get {
                return _strikeThrough;
            }
            set {
                _strikeThrough = value;
            }
        }

        /// <summary>
        /// Gets or sets whether all the text will be capitalized.
        /// </summary>
        public bool AllCaps {
            get {
                return _allCaps;
            }
            set {
                _allCaps = value;
            }
        }

        /// <summary>
        /// Gets or sets whether the text will be converted to small capital letters.
        /// </summary>
        public bool SmallCaps {
            get {
                return _smallCaps;
            }
            set {
                _smallCaps = value;
            }
        }

        /// <summary>
        /// Gets or seth the horizontal scale of the text.
        /// </summary>
        public double HorizontalScale {
            get {
                return _horizontalScale;
            }
            set {
                _horizontalScale = value;
            }
        }

        /// <summary>
        /// Gets or seth the vertical scale of the text.
        /// </summary>
        public double VerticalScale {
            get {
                return _verticalScale;
            }
            set {
                _verticalScale = value;
            }
        }

        /// <include file='$DocTemplatesPath/include.xml' path='docs/doc/members/getHashCode[@languages="cs,vb,vjs,cpp"]/*'/>
        public override int GetHashCode() {
            // Built on the base object hash, so equal settings in two instances still give
            // different hashes.
            int result = base.GetHashCode();
            result = Hash.CombineHash(result, _postScriptName.GetHashCode());

            result = Hash.CombineHash(result, _size.GetHashCode());
            result = Hash.CombineHash(result, _tracking.GetHashCode());
            result = Hash.CombineHash(result, _leading.GetHashCode());
            result = Hash.CombineHash(result, _fauxBold.GetHashCode());
            result = Hash.CombineHash(result, _fauxItalic.GetHashCode());
            result = Hash.CombineHash(result, _wordSpacingScale.GetHashCode());
            result = Hash.CombineHash(result, _superscript.GetHashCode());
            result = Hash.CombineHash(result, _superscriptPosition.GetHashCode());
            result = Hash.CombineHash(result, _superscriptSize.GetHashCode());
            result = Hash.CombineHash(result, _subscript.GetHashCode());
            result = Hash.CombineHash(result, _subscriptPosition.GetHashCode());
            result = Hash.CombineHash(result, _subscriptSize.GetHashCode());
            result = Hash.CombineHash(result, _baselineShift.GetHashCode());
            result = Hash.CombineHash(result, _digitType.GetHashCode());
            result = Hash.CombineHash(result, _underline.GetHashCode());
            result = Hash.CombineHash(result, _strikeThrough.GetHashCode());
            result = Hash.CombineHash(result, _allCaps.GetHashCode());
            result = Hash.CombineHash(result, _smallCaps.GetHashCode());
            result = Hash.CombineHash(result, _horizontalScale.GetHashCode());
            result = Hash.CombineHash(result, _verticalScale.GetHashCode());

            // Tag times value is combined, so a feature with value 0 always contributes 0; for
            // example, tag 5 with value 2 and tag 10 with value 1 both contribute 10.
            foreach (OpenTypeFeature feature in _features) {            
                result = Hash.CombineHash(result, (int)feature.Tag * feature.Value);
            }

            return base.GetHashCode();
        }

    }
}
