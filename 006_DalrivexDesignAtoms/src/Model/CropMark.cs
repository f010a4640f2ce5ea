/*
 * Holds the settings of one crop mark: a name, color, stroke width, margin and length per axis,
 * and optional CropMarkText notes for each of the four sides. The constructor resolves its
 * optional margin and length arguments against built-in defaults. Clone copies the mark together
 * with its note arrays. Equals compares field by field with float tolerance, and GetBytes joins
 * every field and note into one byte array. EdgeSize and CropMarkText supply the matching Clone,
 * Equals and GetBytes for the nested values.
 */
namespace Dalrivex.DesignAtoms.Model
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Dalrivex.DesignAtoms.Model.Utils;
    using Dalrivex.DesignAtoms.Model.Color;

    public class CropMark
    {
        /// <summary>
        /// Length used on any axis the caller leaves unset, so the parameterless constructor gives
        /// 8 horizontally and 8 vertically.
        /// </summary>
        private const float _defaultLength = 8.0f;
        /// <summary>
        /// Margin used on any axis the caller leaves unset; the Margin and Length fields below
        /// receive these through the implicit float-to-EdgeSize conversion.
        /// </summary>
        private const float _defaultMargin = 10.0f;

        public string Name = "";
        public EdgeSize Margin = _defaultMargin;
        public Color.Color Color = RgbColor.Black;
        public float WidthPx = 1.0f;
        public EdgeSize Length = _defaultLength;
        /// <summary>
        /// The note arrays stay null unless assigned; Clone and GetBytes treat null as no notes,
        /// but Equals counts a null array and an empty one as different.
        /// </summary>
        public CropMarkText[] LeftNotes;
        public CropMarkText[] TopNotes;
        public CropMarkText[] RightNotes;
        public CropMarkText[] BottomNotes;

        public CropMark()
        {
        }

        /// <summary>
        /// A single margin or length argument overrides the matching per-axis pair; otherwise an
        /// axis given alone is paired with the default for the other, e.g. horizontalMargin 4 with
        /// no verticalMargin yields EdgeSize(4, 10).
        /// </summary>
        public CropMark(string name, Color.Color color, float widthPx, float? margin = null, float? horizontalMargin = null, float? verticalMargin = null, float? length = null, float? horizontalLength = null, float? verticalLength = null)
        {
            this.Name = name;
            // Sets a uniform margin first, so with no margin arguments at all the mark keeps 10 on
            // both axes; the branches below may replace it.
            this.Margin = margin ?? _defaultMargin;
            this.Color = color;
            this.WidthPx = widthPx;

            if (margin.HasValue)
            {
                this.Margin = new EdgeSize(margin.Value);
            }
            else if (horizontalMargin.HasValue || verticalMargin.HasValue)
            {
                this.Margin = new EdgeSize(horizontalMargin ?? _defaultMargin, verticalMargin ?? _defaultMargin);
            }

            // With no length arguments the field initializer value of 8 per axis stays in place.
            if (length.HasValue)
            {
                this.Length = new EdgeSize(length.Value);
            }
            else if (horizontalLength.HasValue || verticalLength.HasValue)
            {
                this.Length = new EdgeSize(horizontalLength ?? _defaultLength, verticalLength ?? _defaultLength);
            }
        }

        /// <summary>
        /// Returns a deep copy: each EdgeSize and each note is cloned into a new instance, and null
        /// note arrays stay null. The color is rebuilt as a new RgbColor from the source color,
        /// whatever its original type.
        /// </summary>
        public CropMark Clone()
        {
            return new CropMark
                       {
                           Name = this.Name,
                           Margin = this.Margin.Clone(),
                           Color = new RgbColor(this.Color),
                           WidthPx = this.WidthPx,
                           Length = this.Length.Clone(), 
                           LeftNotes = this.LeftNotes?.Select(x => x.Clone()).ToArray(),
                           TopNotes = this.TopNotes?.Select(x => x.Clone()).ToArray(),
                           RightNotes = this.RightNotes?.Select(x => x.Clone()).ToArray(),
                           BottomNotes = this.BottomNotes?.Select(x => x.Clone()).ToArray()
                       };
        }

        #region Comparison

        /// <summary>
        /// Compares all fields, using ColorUtils for the color and the float tolerance helper for
        /// the width; notes must match element by element in the same order, through
        /// CropMarkText.Equals.
        /// </summary>
        protected bool Equals(CropMark other)
        {
            var isEqualName = string.Equals(this.Name, other.Name);
            var isEqualMargin = ((this.Margin == null && other.Margin == null) || (this.Margin != null && this.Margin.Equals(other.Margin)));
            var isEqualLength = ((this.Length == null && other.Length == null) || (this.Length != null && this.Length.Equals(other.Length)));
            var isEqualColor = Model.Utils.ColorUtils.EqualsOfColor(this.Color, other.Color);
            var isEqualWidthPx = Math.Utils.EqualsOfFloatNumbers(this.WidthPx, other.WidthPx);

            var isEqualLeftNotes = (this.LeftNotes == null && other.LeftNotes == null) || (this.LeftNotes != null && other.LeftNotes != null && this.LeftNotes.SequenceEqual(other.LeftNotes));
            var isEqualTopNotes = (this.TopNotes == null && other.TopNotes == null) || (this.TopNotes != null && other.TopNotes != null && this.TopNotes.SequenceEqual(other.TopNotes));
            var isEqualRightNotes = (this.RightNotes == null && other.RightNotes == null) || (this.RightNotes != null && other.RightNotes != null && this.RightNotes.SequenceEqual(other.RightNotes));
            var isEqualBottomNotes = (this.BottomNotes == null && other.BottomNotes == null) || (this.BottomNotes != null && other.BottomNotes != null && this.BottomNotes.SequenceEqual(other.BottomNotes));

            return isEqualName && isEqualMargin && isEqualColor && isEqualWidthPx && isEqualLength && isEqualLeftNotes && isEqualTopNotes && isEqualRightNotes && isEqualBottomNotes;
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

            // Requires the exact runtime type, so an instance of a derived type never equals a
            // plain CropMark even when every field matches.
            if (obj.GetType() != this.GetType())
            {
                return false;
            }

            return this.Equals((CropMark)obj);
        }

        /// <summary>
        /// Mixes only name, margin, color, width and length; notes do not enter the hash, so marks
        /// that differ only in their notes share a hash code.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = (this.Name != null ? this.Name.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ this.Margin.GetHashCode();
                hashCode = (hashCode * 397) ^ this.Color.GetHashCode();
                hashCode = (hashCode * 397) ^ this.WidthPx.GetHashCode();
                hashCode = (hashCode * 397) ^ this.Length.GetHashCode();
                return hashCode;
            }
        }

        #endregion

        /// <summary>
        /// Writes the name as UTF-8, the margin (8 bytes), the color as a 32-bit integer, the width
        /// (4 bytes) and the length (8 bytes), then each note's bytes. There are no separators or
        /// length prefixes, and BitConverter uses the machine's byte order.
        /// </summary>
        public byte[] GetBytes()
        {
            var result = new List<byte>();

            result.AddRange(System.Text.Encoding.UTF8.GetBytes(this.Name));
            result.AddRange(this.Margin.GetBytes());
            result.AddRange(BitConverter.GetBytes(this.Color.ToInt32()));
            result.AddRange(BitConverter.GetBytes(this.WidthPx));
            result.AddRange(this.Length.GetBytes());
            // Notes are written in left, right, top, bottom order, which differs from the order
            // the fields are declared in; null arrays are skipped.
            var ntList = new[] { this.LeftNotes, this.RightNotes, this.TopNotes, this.BottomNotes };
            foreach (var nt in ntList.Where(nts => nts != null).SelectMany(nts => nts))
            {
                result.AddRange(nt.GetBytes());
            }

            return result.ToArray();
        }
    }
}
