using System;
using System.Drawing;

namespace Dalrivex.GraphicsMill.Transforms
{
    /// <summary>
    /// An affine matrix of six elements in the order m11, m12, m21, m22, dx, dy: a point (x, y)
    /// maps to (x * m11 + y * m21 + dx, x * m12 + y * m22 + dy).
    /// </summary>
    [Serializable]
    public sealed class Matrix : ICloneable
    {
        private readonly float[] _elements;

        public Matrix()
        {
            _elements = new float[] { 1, 0, 0, 1, 0, 0 };
        }

        public Matrix(float m11, float m12, float m21, float m22, float dx, float dy)
        {
            _elements = new float[] { m11, m12, m21, m22, dx, dy };
        }

        /// <summary>Gets the elements; changing them changes the matrix.</summary>
        public float[] Elements
        {
            get { return _elements; }
        }

        public bool IsIdentity
        {
            get { return _elements[0] == 1 && _elements[1] == 0 && _elements[2] == 0 && _elements[3] == 1 && _elements[4] == 0 && _elements[5] == 0; }
        }

        /// <summary>Creates a rotation by the angle in degrees about the origin.</summary>
        public static Matrix CreateRotate(float angle)
        {
            double radians = angle * Math.PI / 180;
            float cos = (float)Math.Cos(radians), sin = (float)Math.Sin(radians);
            return new Matrix(cos, sin, -sin, cos, 0, 0);
        }

        /// <summary>Applies this matrix after the other one.</summary>
        public void Multiply(Matrix other)
        {
            float[] a = other._elements, b = (float[])_elements.Clone();
            _elements[0] = a[0] * b[0] + a[1] * b[2];
            _elements[1] = a[0] * b[1] + a[1] * b[3];
            _elements[2] = a[2] * b[0] + a[3] * b[2];
            _elements[3] = a[2] * b[1] + a[3] * b[3];
            _elements[4] = a[4] * b[0] + a[5] * b[2] + b[4];
            _elements[5] = a[4] * b[1] + a[5] * b[3] + b[5];
        }

        public void Translate(float dx, float dy)
        {
            Multiply(new Matrix(1, 0, 0, 1, dx, dy));
        }

        public void Scale(float sx, float sy)
        {
            Multiply(new Matrix(sx, 0, 0, sy, 0, 0));
        }

        public void Rotate(float angle)
        {
            Multiply(CreateRotate(angle));
        }

        /// <summary>Inverts the matrix; a matrix without an inverse throws.</summary>
        public void Invert()
        {
            float[] e = _elements;
            float det = e[0] * e[3] - e[1] * e[2];
            if (det == 0)
                throw new InvalidOperationException(ExceptionMessages.MATRIX_NOT_INVERTIBLE);
            float m11 = e[3] / det, m12 = -e[1] / det, m21 = -e[2] / det, m22 = e[0] / det;
            float dx = -(e[4] * m11 + e[5] * m21), dy = -(e[4] * m12 + e[5] * m22);
            e[0] = m11; e[1] = m12; e[2] = m21; e[3] = m22; e[4] = dx; e[5] = dy;
        }

        public void TransformPoints(PointF[] points)
        {
            if (points == null)
                throw new ArgumentNullException("points");
            float[] e = _elements;
            for (int i = 0; i < points.Length; i++)
            {
                float x = points[i].X, y = points[i].Y;
                points[i] = new PointF(x * e[0] + y * e[2] + e[4], x * e[1] + y * e[3] + e[5]);
            }
        }

        public object Clone()
        {
            Matrix copy = new Matrix();
            Array.Copy(_elements, copy._elements, 6);
            return copy;
        }

        /// <summary>Gets a System.Drawing matrix with the same elements.</summary>
        public System.Drawing.Drawing2D.Matrix ToGdiPlusMatrix()
        {
            return this;
        }

        public static implicit operator System.Drawing.Drawing2D.Matrix(Matrix matrix)
        {
            float[] e = matrix._elements;
            return new System.Drawing.Drawing2D.Matrix(e[0], e[1], e[2], e[3], e[4], e[5]);
        }
    }
}
