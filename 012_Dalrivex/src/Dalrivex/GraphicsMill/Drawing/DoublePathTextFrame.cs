/*
 * Stores two paths, a top and a bottom, plus a MainPath value, a base height and an auto-extend
 * flag, and folds them into a hash code. The properties store values as given, with no checks.
 * GetHashCode combines the settings in a fixed order and adds each path's own hash only when that
 * path is not null.
 */
using System;
using System.Runtime.InteropServices;

namespace Dalrivex.GraphicsMill.AdvancedDrawing
{
    public sealed class DoublePathTextFrame : TextFrame
    {
        // Methods
        public override int GetHashCode()
        {
            // Values feed CombineHash in a fixed order; changing the order changes every resulting
            // hash.
            int num = 0;
            bool autoExtend = this.AutoExtend;
            num = Hash.CombineHash(num, autoExtend ? 1 : 0);
            double baseHeight = this.BaseHeight;
            // BaseHeight is scaled by 10000 and truncated: 1.23456 becomes 12345, so heights that
            // differ by less than about 0.0001 can hash alike.
            num = Hash.CombineHash(num, (int)(baseHeight * 10000.0));
            MainPath mainPath = this.MainPath;
            num = Hash.CombineHash(num, (int)mainPath);
            Path topPath = this.TopPath;
            // A null path adds nothing; a non-null path adds its own GetHashCode, so this result
            // follows any change in that path's hash.
            if (topPath != null)
            {
                Path path3 = topPath;
                num = Hash.CombineHash(num, path3.GetHashCode());
            }
            Path bottomPath = this.BottomPath;
            if (bottomPath != null)
            {
                Path path2 = bottomPath;
                num = Hash.CombineHash(num, path2.GetHashCode());
            }
            GC.KeepAlive(this);
            return num;
        }


        // Properties
        public Path TopPath
        {
            get
            {
                return this._topPath;
            }
            set
            {
                this._topPath = value;
            }
        }

        public Path BottomPath
        {
            get
            {
                return this._bottomPath;
            }
            set
            {
                this._bottomPath = value;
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

        public float BaseHeight
        {
            get
            {
                return this._baseHeight;
            }
            set
            {
                this._baseHeight = value;
            }
        }

        public MainPath MainPath
        {
            get
            {
                return this._mainPath;
            }
            set
            {
                this._mainPath = value;
            }
        }


        // Fields
        private Path _topPath;
        private Path _bottomPath;
        private bool _autoExtend;
        private float _baseHeight;
        private MainPath _mainPath;
    }
}
