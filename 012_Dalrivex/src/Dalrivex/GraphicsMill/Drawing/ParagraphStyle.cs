using Dalrivex.Graphics.Internal;

namespace Dalrivex.GraphicsMill.Drawing {
    /// <summary>
    /// Stores setting used for the paragraph level properties.
    /// </summary>
    public class ParagraphStyle {
        /// <summary>
        /// FirstLineIndent and SpaceBefore are float while the other distances are double; keep the
        /// types in mind when copying values between them.
        /// </summary>
        private float _firstLineIndent;
        private float _spaceBefore;
        private double _spaceAfter;
        private double _leftIndent;
        private double _rightIndent;
        private TextAlignment _alignment;
        private TextDirection _direction;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public ParagraphStyle() {
            _firstLineIndent = 0;
            _spaceBefore = 0;
            _spaceAfter = 0;
            _leftIndent = 0;
            _rightIndent = 0;
            _alignment = TextAlignment.Left;
            _direction = TextDirection.LTR;
        }

        /// <summary>
        /// Gets or sets the distance that the first line of text in a paragraph is indented from the left side of the text frame.
        /// </summary>
        public float FirstLineIndent {
            get {
                return _firstLineIndent;
            }
            set {
                _firstLineIndent = value;
            }
        }

        /// <summary>
        /// Gets or sets the extra space preceding the paragraph.
        /// </summary>
        public float SpaceBefore {
            get {
                return _spaceBefore;
            }
            set {
                _spaceBefore = value;
            }
        }

        /// <summary>
        /// Gets or sets the extra space following the paragraph.
        /// </summary>
        public double SpaceAfter {
            get {
                return _spaceAfter;
            }
            set {
                _spaceAfter = value;
            }
        }

        /// <summary>
        /// Gets or sets the distance that the paragraph is indented from the left margin of the text box.
        /// </summary>
        public double LeftIndent {
            get {
                return _leftIndent;
            }
            set {
                _leftIndent = value;
            }
        }

        /// <summary>
        /// Gets or sets the distance that the paragraph is indented from the right margin of the text box.
        /// </summary>
        public double RightIndent {
            get {
                return _rightIndent;
            }
            set {
                _rightIndent = value;
            }
        }

        /// <summary>
        /// Gets or sets the paragraph text alignment.
        /// </summary>
        public TextAlignment Alignment {
            get {
                return _alignment;
            }
            set {
                _alignment = value;
            }
        }

        /// <summary>
        /// Gets or sets the paragraph text direction.
        /// </summary>
        public TextDirection Direction {
            get {
                return _direction;
            }
            set {
                _direction = value;
            }
        }

        /// <include file='$DocTemplatesPath/include.xml' path='docs/doc/members/getHashCode[@languages="cs,vb,vjs,cpp"]/*'/>
        public override int GetHashCode() {
            // Starting from the object's own hash makes two styles with equal settings hash
            // differently, so this hash identifies an instance rather than its contents.
            int result = base.GetHashCode();

            // Values are truncated to int, so settings that differ only in their fractional part,
            // such as 0.2 and 0.7, add the same amount to the hash.
            result = Hash.CombineHash(result, (int)_firstLineIndent);
            result = Hash.CombineHash(result, (int)_spaceBefore);
            result = Hash.CombineHash(result, (int)_spaceAfter);
            result = Hash.CombineHash(result, (int)_leftIndent);
            result = Hash.CombineHash(result, (int)_rightIndent);
            result = Hash.CombineHash(result, (int)_alignment);
            result = Hash.CombineHash(result, (int)_direction);
            return result;
        }
    }
}
