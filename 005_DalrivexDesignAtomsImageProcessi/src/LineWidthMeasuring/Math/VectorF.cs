using System;

namespace Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Math
{
    /// <summary>
    /// A 2D vector (or point) with float coordinates.
    /// </summary>
    public struct VectorF : IEquatable<VectorF>
    {
        public VectorF(float x, float y)
        {
            X = x;
            Y = y;
        }

        public float X { get; }

        public float Y { get; }

        public float Magnitude => (float)System.Math.Sqrt(X * X + Y * Y);

        /// <summary>
        /// The vector scaled to length 1; a zero vector stays zero.
        /// </summary>
        public VectorF Normalize()
        {
            var magnitude = Magnitude;
            return magnitude == 0 ? this : new VectorF(X / magnitude, Y / magnitude);
        }

        public float Dot(VectorF other)
        {
            return X * other.X + Y * other.Y;
        }

        public static VectorF operator +(VectorF a, VectorF b) => new VectorF(a.X + b.X, a.Y + b.Y);

        public static VectorF operator -(VectorF a, VectorF b) => new VectorF(a.X - b.X, a.Y - b.Y);

        public static VectorF operator -(VectorF a) => new VectorF(-a.X, -a.Y);

        public static VectorF operator *(VectorF a, float k) => new VectorF(a.X * k, a.Y * k);

        public static VectorF operator *(float k, VectorF a) => new VectorF(a.X * k, a.Y * k);

        /// <summary>
        /// Truncates both coordinates to the pixel that contains the point.
        /// </summary>
        public static explicit operator VectorInt(VectorF v) => new VectorInt((int)System.Math.Floor(v.X), (int)System.Math.Floor(v.Y));

        public bool Equals(VectorF other) => X == other.X && Y == other.Y;

        public override bool Equals(object obj) => obj is VectorF other && Equals(other);

        public override int GetHashCode() => (X.GetHashCode() * 397) ^ Y.GetHashCode();

        public override string ToString() => $"({X}, {Y})";
    }
}
