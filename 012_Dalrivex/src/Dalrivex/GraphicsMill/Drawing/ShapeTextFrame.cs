/*
 * Stores the settings of a text frame defined by a shape path: orientation, first-baseline offset
 * and minimum, auto-size mode and anchor, copyfitting and vertical alignment. Each enum setter
 * validates the value before writing its field. Besides the user-set Shape, the frame keeps an
 * AutoSizedShape that only this assembly can set, through SetAutoSizedShape. GetHashCode draws
 * only on the orientation and the shape.
 */
using System;

namespace Dalrivex.GraphicsMill.AdvancedDrawing
{
    public sealed class ShapeTextFrame : TextFrame
    {
        // Methods
        public override int GetHashCode()
        {
            // Only TextOrientation and Shape enter the hash; frames that differ only in the other
            // settings hash alike.
            int num = 0;
            TextOrientation _textOrientation = this._textOrientation;
            // The enum's integer value is combined directly, with no scaling.
            num = Hash.CombineHash(num, (int)_textOrientation);
            Path shape = this.Shape;
            if (shape != null)
            {
                Path path2 = shape;
                num = Hash.CombineHash(num, path2.GetHashCode());
            }
            GC.KeepAlive(this);
            return num;
        }

        /// <summary>
        /// Internal setter behind the read-only AutoSizedShape; it stores the path as given, null
        /// included.
        /// </summary>
        internal void SetAutoSizedShape(Path path)
        {
            this._autoSizedShape = path;
        }


        // Properties
        public Path Shape
        {
            get
            {
                return this._shape;
            }
            set
            {
                this._shape = value;
            }
        }

        /// <summary>
        /// Stored unchecked; negative values are kept as given.
        /// </summary>
        public float FirstBaselineMinOffset
        {
            get
            {
                return this._firstBaselineMinOffset;
            }
            set
            {
                this._firstBaselineMinOffset = value;
            }
        }

        public TextOrientation TextOrientation
        {
            get
            {
                return this._textOrientation;
            }
            set
            {
                // ValidateEnum runs before the write, so a rejected value leaves the previous
                // orientation in place.
                Type type = typeof(TextOrientation);
                ValueType o = value;
                Validator.ValidateEnum("textOrientation", type, o);
                this._textOrientation = value;
            }
        }

        public FirstBaselineOffset FirstBaselineOffset
        {
            get
            {
                return this._firstBaselineOffset;
            }
            set
            {
                Type type = typeof(FirstBaselineOffset);
                ValueType o = value;
                Validator.ValidateEnum("firstBaselineOffset", type, o);
                this._firstBaselineOffset = value;
            }
        }

        public AutoSizeMode AutoSizeMode
        {
            get
            {
                return this._autoSizeMode;
            }
            set
            {
                Type type = typeof(AutoSizeMode);
                ValueType o = value;
                Validator.ValidateEnum("autoSizeMode", type, o);
                this._autoSizeMode = value;
            }
        }

        public AutoSizeAnchor AutoSizeAnchor
        {
            get
            {
                return this._autoSizeAnchor;
            }
            set
            {
                Type type = typeof(AutoSizeAnchor);
                ValueType o = value;
                Validator.ValidateEnum("autoSizeAnchor", type, o);
                this._autoSizeAnchor = value;
            }
        }

        public CopyfittingMode CopyfittingMode
        {
            get
            {
                return this._copyfittingMode;
            }
            set
            {
                Type type = typeof(CopyfittingMode);
                ValueType o = value;
                Validator.ValidateEnum("copyFittingMode", type, o);
                this._copyfittingMode = value;
            }
        }

        public VerticalAlignment VerticalAlignment
        {
            get
            {
                return this._verticalAlignment;
            }
            set
            {
                Type type = typeof(VerticalAlignment);
                ValueType o = value;
                Validator.ValidateEnum("verticalAlignment", type, o);
                this._verticalAlignment = value;
            }
        }

        /// <summary>
        /// Read-only to callers; it returns null until SetAutoSizedShape stores a path.
        /// </summary>
        public Path AutoSizedShape
        {
            get
            {
                return this._autoSizedShape;
            }
        }


        // Fields
        private TextOrientation _textOrientation;
        private FirstBaselineOffset _firstBaselineOffset;
        private AutoSizeMode _autoSizeMode;
        private AutoSizeAnchor _autoSizeAnchor;
        private CopyfittingMode _copyfittingMode;
        private VerticalAlignment _verticalAlignment;
        private Path _autoSizedShape;
        private Path _shape;
        private float _firstBaselineMinOffset;
    }
}
