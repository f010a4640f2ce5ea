/*
 * Converts between this library's brushes and System.Drawing brushes and records whether a brush
 * is empty. Outward casts go through ToGdiplusBrush, inward casts accept only solid and hatch
 * brushes, and Empty builds a brush through the internal constructor, which sets the flag via
 * _IsEmpty.
 */
namespace Dalrivex.GraphicsMill.AdvancedDrawing {
    using System;
    using System.Runtime.InteropServices;
    using System.Security.Permissions;

    public abstract partial class Brush : System.ICloneable {
        internal Brush([MarshalAs(UnmanagedType.U1)] bool empty) {
            this._IsEmpty = empty;
        }
        
        protected Brush() {
        }

        public static implicit operator System.Drawing.Brush(Brush brush) {
            if (brush == null) {
                throw new ArgumentNullException("brush");
            }
            return brush.ToGdiplusBrush();
        }

        /// <summary>
        /// A null argument fails both as-casts and reaches the NotSupportedException, not an
        /// ArgumentNullException. Subclasses of SolidBrush or HatchBrush match the as-casts too.
        /// </summary>
        public static implicit operator Brush(System.Drawing.Brush brush) {
            System.Drawing.SolidBrush solidBrush = null;
            System.Drawing.Drawing2D.HatchBrush hatchBrush = null;
            
            solidBrush = brush as System.Drawing.SolidBrush;
            hatchBrush = brush as System.Drawing.Drawing2D.HatchBrush;
            
            if (solidBrush != null) {
                return new SolidBrush(solidBrush);
            } else if (hatchBrush != null) {
                return new HatchBrush(hatchBrush);
            } else {
                throw new NotSupportedException("The type of brush you specified is not supported.");
            }
        }

        /// <summary>
        /// Each read creates a new SolidBrush, so test emptiness with IsEmpty rather than by
        /// comparing references.
        /// </summary>
        public static Brush Empty {
            get {
                return new SolidBrush(true);
            }
        }

        public bool IsEmpty {
            [return: MarshalAs(UnmanagedType.U1)]
            get {
                return this.m_bEmpty;
            }
        }

        public BrushType Type {
            get {
                return this.m_enBrushType;
            }
        }
        /// <summary>
        /// Write-only; this setter is the only shown code that assigns m_bEmpty.
        /// </summary>
        internal bool _IsEmpty {
            [param: MarshalAs(UnmanagedType.U1)]
            set {
                this.m_bEmpty = value;
            }
        }
    }
}
