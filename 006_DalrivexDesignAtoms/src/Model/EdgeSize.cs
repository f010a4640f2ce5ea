/*
 * Holds a horizontal and a vertical size. They can be set separately, or set to the same value
 * through the one-argument constructor or the implicit float conversion. Equality uses the float
 * tolerance helper, and GetBytes gives a fixed 8-byte form.
 */
namespace Dalrivex.DesignAtoms.Model
{
    using System;
    using System.Collections.Generic;

    using Dalrivex.DesignAtoms.Model.Math;

    public class EdgeSize
    {
        public EdgeSize(float size)
        {
            this.Horizontal = size;
            this.Vertical = size;
        }

        public EdgeSize(float horizontal, float vertical)
        {
            this.Horizontal = horizontal;
            this.Vertical = vertical;
        }

        /// <summary>
        /// Lets a plain float stand for equal axes, so assigning 8.0f yields Horizontal 8 and
        /// Vertical 8.
        /// </summary>
        public static implicit operator EdgeSize(float val)
        {
            return new EdgeSize(val);
        }

        public float Horizontal { get; set; }

        public float Vertical { get; set; }

        public EdgeSize Clone()
        {
            return new EdgeSize(this.Horizontal, this.Vertical);
        }

        #region Comparison

        /// <summary>
        /// Both axes must match within the float tolerance.
        /// </summary>
        protected bool Equals(EdgeSize other)
        {
            return Math.Utils.EqualsOfFloatNumbers(this.Horizontal, other.Horizontal) && Math.Utils.EqualsOfFloatNumbers(this.Vertical, other.Vertical);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj.GetType() != this.GetType())
            {
                return false;
            }

            return this.Equals((EdgeSize)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = this.Horizontal.GetHashCode();
                hashCode = (hashCode * 397) ^ this.Vertical.GetHashCode();
                return hashCode;
            }
        }

        #endregion

        /// <summary>
        /// Always 8 bytes: Horizontal, then Vertical, each as a 4-byte float in the machine's byte
        /// order.
        /// </summary>
        public byte[] GetBytes()
        {
            var result = new List<byte>();

            result.AddRange(BitConverter.GetBytes(this.Horizontal));
            result.AddRange(BitConverter.GetBytes(this.Vertical));

            return result.ToArray();
        }
    }
}
