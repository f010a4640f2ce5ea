using System;

namespace Dalrivex.DesignAtoms.ImageProcessing.LineWidthMeasuring.Math
{
    /// <summary>
    /// A 2D vector (or pixel position) with integer coordinates.
    /// </summary>
    public struct VectorInt : IPointInt, IEquatable<VectorInt>
    {
        public VectorInt(int x, int y)
        {
            X = x;
            Y = y;
        }

        public int X { get; }

        public int Y { get; }

        public bool IsZero => X == 0 && Y == 0;

        public float Magnitude => (float)System.Math.Sqrt((double)X * X + (double)Y * Y);

        public static VectorInt operator +(VectorInt a, VectorInt b) => new VectorInt(a.X + b.X, a.Y + b.Y);

        public static VectorInt operator -(VectorInt a, VectorInt b) => new VectorInt(a.X - b.X, a.Y - b.Y);

        public static implicit operator VectorF(VectorInt v) => new VectorF(v.X, v.Y);

        public bool Equals(VectorInt other) => X == other.X && Y == other.Y;

        public override bool Equals(object obj) => obj is VectorInt other && Equals(other);

        public override int GetHashCode() => (X * 397) ^ Y;

        public override string ToString() => $"({X}, {Y})";
    }
}
