using System;

namespace Dalrivex.GraphicsMill.AjaxControls.VectorObjects
{
    /// <summary>
    /// Placement of an object's control points: scale, then rotation in degrees, then translation.
    /// </summary>
    [Serializable]
    public class Transform
    {
        public Transform()
        {
            ScaleX = 1;
            ScaleY = 1;
        }

        public double ScaleX { get; set; }

        public double ScaleY { get; set; }

        public double Angle { get; set; }

        public double TranslateX { get; set; }

        public double TranslateY { get; set; }

        public Transform Clone()
        {
            return (Transform)MemberwiseClone();
        }

        /// <summary>
        /// Returns a new matrix that applies the scale, rotation and translation in that order;
        /// the caller disposes it.
        /// </summary>
        public System.Drawing.Drawing2D.Matrix ToMatrix()
        {
            var m = new System.Drawing.Drawing2D.Matrix();
            m.Scale((float)ScaleX, (float)ScaleY, System.Drawing.Drawing2D.MatrixOrder.Append);
            m.Rotate((float)Angle, System.Drawing.Drawing2D.MatrixOrder.Append);
            m.Translate((float)TranslateX, (float)TranslateY, System.Drawing.Drawing2D.MatrixOrder.Append);
            return m;
        }
    }
}
