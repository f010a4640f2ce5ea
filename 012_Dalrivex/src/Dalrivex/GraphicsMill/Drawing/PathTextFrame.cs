/*
 * Stores the settings of a text frame with a baseline path: start and end, alignment, spacing,
 * vertical offset, flip, stretch, auto-extend and copyfitting. Enum properties pass through
 * Validator.ValidateEnum before they are stored; the rest store values as given. GetHashCode folds
 * these settings and the baseline's own hash into one integer, in a fixed order.
 */
using System;
using System.Runtime.InteropServices;

namespace Dalrivex.GraphicsMill.AdvancedDrawing
{
    public sealed class PathTextFrame : TextFrame
    {
        // Methods
        public override int GetHashCode()
        {
            // The order of the CombineHash calls fixes the result; CopyfittingMode is not among
            // the inputs, so frames that differ only in it hash alike.
            int num = 0;
            bool stretch = this._stretch;
            num = Hash.CombineHash(num, stretch ? 1 : 0);
            bool autoExtend = this._autoExtend;
            num = Hash.CombineHash(num, autoExtend ? 1 : 0);
            double start = this._start;
            // Start and End are scaled by 1000 and truncated: 0.4567 gives 456, so differences
            // below 0.001 may vanish.
            num = Hash.CombineHash(num, (int)(start * 1000.0));
            double end = this._end;
            num = Hash.CombineHash(num, (int)(end * 1000.0));
            PathTextAlignment _pathAlignment = this._pathAlignment;
            // The remaining values are scaled by 1002; for alignment and flip this only spreads
            // small enum and boolean values, so flip true adds 1002 instead of 1.
            num = Hash.CombineHash(num, (int)_pathAlignment * 1002);
            double spacing = this._spacing;
            // Spacing 2.5 becomes (int)2505.0 = 2505.
            num = Hash.CombineHash(num, (int)(spacing * 1002.0));
            double verticalOffset = this._verticalOffset;
            num = Hash.CombineHash(num, (int)(verticalOffset * 1002.0));
            bool flip = this._flip;
            num = Hash.CombineHash(num, (flip ? 1 : 0) * 1002);
            Path baseline = this.Baseline;
            // A null baseline is skipped and adds nothing to the hash.
            if (baseline != null)
            {
                Path path2 = baseline;
                num = Hash.CombineHash(num, path2.GetHashCode());
            }
            GC.KeepAlive(this);
            return num;
        }


        // Properties
        public Path Baseline
        {
            get
            {
                return this._baseline;
            }
            set
            {
                this._baseline = value;
            }
        }

        public bool Stretch
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this._stretch;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this._stretch = value;
            }
        }

        public bool AutoExtend
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this._autoExtend;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this._autoExtend = value;
            }
        }

        public float Start
        {
            get
            {
                return this._start;
            }
            set
            {
                // Start and End are stored unchecked; no order between them is enforced here.
                this._start = value;
            }
        }

        public float End
        {
            get
            {
                return this._end;
            }
            set
            {
                this._end = value;
            }
        }

        public bool Flip
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this._flip;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this._flip = value;
            }
        }

        public float Spacing
        {
            get
            {
                return this._spacing;
            }
            set
            {
                this._spacing = value;
            }
        }

        public float VerticalOffset
        {
            get
            {
                return this._verticalOffset;
            }
            set
            {
                this._verticalOffset = value;
            }
        }

        public PathTextAlignment PathAlignment
        {
            get
            {
                return this._pathAlignment;
            }
            set
            {
                // ValidateEnum runs before the field is written, so if it throws, the previous
                // alignment stays.
                Type type = typeof(PathTextAlignment);
                ValueType o = value;
                Validator.ValidateEnum("pathTextAlignment", type, o);
                this._pathAlignment = value;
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
                // Same validate-then-store order as PathAlignment.
                Validator.ValidateEnum("copyFittingMode", type, o);
                this._copyfittingMode = value;
            }
        }


        // Fields
        private PathTextAlignment _pathAlignment;
        private CopyfittingMode _copyfittingMode;
        private Path _baseline;
        private bool _stretch;
        private bool _autoExtend;
        private float _start;
        private float _end;
        private bool _flip;
        private float _spacing;
        private float _verticalOffset;
    }
}
