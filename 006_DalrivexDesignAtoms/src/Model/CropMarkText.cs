/*
 * Holds one text note for a crop mark: its alignment, text, font size and two margins, with
 * defaults of 3 for the font size and 0.3 for each margin. Clone, Equals, GetHashCode and GetBytes
 * follow the same field-by-field pattern that CropMark uses for its note arrays.
 */
namespace Dalrivex.DesignAtoms.Model
{
    using System;
    using System.Collections.Generic;
    using Dalrivex.DesignAtoms.Model.Math;

    public class CropMarkText
    {
        public CropMarkTextAlignment Alignment;
        public string Text;
        public float FontSize = 3.0f;
        public float EdgeMargin = 0.3f;
        public float MarkMargin = 0.3f;

        /// <summary>
        /// Copies every field; the text string is shared, which is harmless because strings are
        /// immutable.
        /// </summary>
        public CropMarkText Clone()
        {
            return new CropMarkText
            {
                Alignment = this.Alignment,
                Text = this.Text,
                FontSize = this.FontSize,
                EdgeMargin = this.EdgeMargin,
                MarkMargin = this.MarkMargin
            };
        }

        #region Comparison

        /// <summary>
        /// Text and alignment must match exactly, while the three floats are compared within the
        /// shared float tolerance; CropMark relies on this through SequenceEqual.
        /// </summary>
        protected bool Equals(CropMarkText other)
        {
            var isEqualText = string.Equals(this.Text, other.Text);
            var isEqualAlignment = this.Alignment == other.Alignment;
            var isEqualFontSize = Math.Utils.EqualsOfFloatNumbers(this.FontSize, other.FontSize);
            var isEqualEdgeMargin = Math.Utils.EqualsOfFloatNumbers(this.EdgeMargin, other.EdgeMargin);
            var isEqualMarkMargin = Math.Utils.EqualsOfFloatNumbers(this.MarkMargin, other.MarkMargin);

            return isEqualText && isEqualAlignment && isEqualFontSize && isEqualEdgeMargin && isEqualMarkMargin;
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

            return this.Equals((CropMarkText)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = (this.Text != null ? this.Text.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ this.Alignment.GetHashCode();
                hashCode = (hashCode * 397) ^ this.FontSize.GetHashCode();
                hashCode = (hashCode * 397) ^ this.EdgeMargin.GetHashCode();
                hashCode = (hashCode * 397) ^ this.MarkMargin.GetHashCode();
                return hashCode;
            }
        }

        #endregion

        /// <summary>
        /// Writes the alignment as a 4-byte integer, the text as UTF-8, then the three floats at 4
        /// bytes each. Nothing in the output marks where the text ends.
        /// </summary>
        public byte[] GetBytes()
        {
            var result = new List<byte>();

            result.AddRange(BitConverter.GetBytes((int)this.Alignment));
            result.AddRange(System.Text.Encoding.UTF8.GetBytes(this.Text));
            result.AddRange(BitConverter.GetBytes(this.FontSize));
            result.AddRange(BitConverter.GetBytes(this.EdgeMargin));
            result.AddRange(BitConverter.GetBytes(this.MarkMargin));

            return result.ToArray();
        }
    }
}
