/*
 * Holds four side offsets (left, top, right, bottom) and raises PropertyChanged whenever a side is
 * set to a value the shared float comparison treats as different. The constructors and the
 * implicit float conversion fill the sides uniformly or per axis. Inflate, the + and - operators
 * and GetMargin derive values from margins or rectangles. Equality, hashing and GetBytes all work
 * through the sides in left, top, right, bottom order, and RectangleExtension uses these offsets
 * to grow or shrink rectangles.
 */
namespace Dalrivex.DesignAtoms.Model
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Runtime.CompilerServices;

    using Dalrivex.DesignAtoms.Model.Annotations;
    using Dalrivex.DesignAtoms.Model.Math;

    public class Margin : INotifyPropertyChanged
    {
        #region Fields

        private float _left;

        private float _top;

        private float _right;

        private float _bottom;

        #endregion

        /// <summary>
        /// Assigns through the property setters; because the backing fields start at 0, any nonzero
        /// side raises PropertyChanged, though no handler can be attached yet.
        /// </summary>
        public Margin(float left, float top, float right, float bottom)
        {
            this.Left = left;
            this.Top = top;
            this.Right = right;
            this.Bottom = bottom;
        }

        /// <summary>
        /// The horizontal value fills left and right and the vertical value fills top and bottom,
        /// so Margin(4, 2) gives 4, 2, 4, 2.
        /// </summary>
        public Margin(float horizontal, float vertical)
            : this(horizontal, vertical, horizontal, vertical)
        {
        }

        public Margin(float margin)
            : this(margin, margin)
        {
        }

        #region Properties

        public float Left
        {
            get
            {
                return this._left;
            }

            // A value that the float comparison treats as equal is dropped: the field keeps its
            // old value and no event fires. The other three sides follow the same rule, so changes
            // below the tolerance are lost rather than accumulated.
            set
            {
                if (Math.Utils.EqualsOfFloatNumbers(value, this._left))
                {
                    return;
                }

                this._left = value;
                this.OnPropertyChanged();
            }
        }

        public float Top
        {
            get
            {
                return this._top;
            }

            set
            {
                if (Math.Utils.EqualsOfFloatNumbers(value, this._top))
                {
                    return;
                }

                this._top = value;
                this.OnPropertyChanged();
            }
        }

        public float Right
        {
            get
            {
                return this._right;
            }

            set
            {
                if (Math.Utils.EqualsOfFloatNumbers(value, this._right))
                {
                    return;
                }

                this._right = value;
                this.OnPropertyChanged();
            }
        }

        public float Bottom
        {
            get
            {
                return this._bottom;
            }

            set
            {
                if (Math.Utils.EqualsOfFloatNumbers(value, this._bottom))
                {
                    return;
                }

                this._bottom = value;
                this.OnPropertyChanged();
            }
        }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Lets a float stand for a uniform margin, so 5f becomes 5 on every side.
        /// </summary>
        public static implicit operator Margin(float value)
        {
            return new Margin(value);
        }

        /// <summary>
        /// Adds the amount to each side through the setters, so up to four PropertyChanged events
        /// fire; a negative amount shrinks the margin.
        /// </summary>
        public void Inflate(float amount)
        {
            this.Left += amount;
            this.Top += amount;
            this.Right += amount;
            this.Bottom += amount;
        }

        /// <summary>
        /// Measures how far inner sits inside outer on each side. An outer rectangle from (0,0) to
        /// (100,50) and an inner one from (10,5) to (90,40) give left 10, top 5, right 10, bottom
        /// 10. A side where inner extends past outer comes out negative.
        /// </summary>
        public static Margin GetMargin(RectangleF inner, RectangleF outer)
        {
            return new Margin(
                inner.Left - outer.Left,
                inner.Top - outer.Top,
                outer.Right - inner.Right,
                outer.Bottom - inner.Bottom);
        }

        /// <summary>
        /// Returns a new Margin; neither operand is changed, and no event fires on either.
        /// </summary>
        public static Margin operator +(Margin a, Margin b)
        {
            return new Margin(
                a.Left + b.Left,
                a.Top + b.Top,
                a.Right + b.Right,
                a.Bottom + b.Bottom);
        }

        public static Margin operator -(Margin a, Margin b)
        {
            return new Margin(
                a.Left - b.Left,
                a.Top - b.Top,
                a.Right - b.Right,
                a.Bottom - b.Bottom);
        }

        /// <summary>
        /// 16 bytes: the four sides as 4-byte floats in left, top, right, bottom order, in the
        /// machine's byte order.
        /// </summary>
        public byte[] GetBytes()
        {
            var result = new List<byte>();
            result.AddRange(BitConverter.GetBytes(this.Left));
            result.AddRange(BitConverter.GetBytes(this.Top));
            result.AddRange(BitConverter.GetBytes(this.Right));
            result.AddRange(BitConverter.GetBytes(this.Bottom));
            return result.ToArray();
        }

        public Margin Clone()
        {
            return new Margin(this.Left, this.Top, this.Right, this.Bottom);
        }

        public override string ToString()
        {
            return $"{{left: {Left}, top: {Top}, right: {Right}, bottom: {Bottom}}}";
        }

        #region Comparison

        protected bool Equals(Margin other)
        {
            return Math.Utils.EqualsOfFloatNumbers(this.Left, other.Left) && Math.Utils.EqualsOfFloatNumbers(this.Top, other.Top) && Math.Utils.EqualsOfFloatNumbers(this.Right, other.Right) && Math.Utils.EqualsOfFloatNumbers(this.Bottom, other.Bottom);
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

            return this.Equals((Margin)obj);
        }

        public override int GetHashCode()
        {
            return (((((this.Left.GetHashCode() * 397) ^ this.Top.GetHashCode()) * 397) ^ this.Right.GetHashCode()) * 397) ^ this.Bottom.GetHashCode();
        }

        /// <summary>
        /// True only when all four sides compare equal to zero under the float comparison.
        /// </summary>
        public static bool IsEmpty(Margin margin)
        {
            return Math.Utils.EqualsOfFloatNumbers(margin.Left, 0.0)
                   && Math.Utils.EqualsOfFloatNumbers(margin.Top, 0.0)
                   && Math.Utils.EqualsOfFloatNumbers(margin.Right, 0.0)
                   && Math.Utils.EqualsOfFloatNumbers(margin.Bottom, 0.0);
        }

        #endregion

        /// <summary>
        /// CallerMemberName supplies the calling setter's name, such as Left, so each event reports
        /// which side changed.
        /// </summary>
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
