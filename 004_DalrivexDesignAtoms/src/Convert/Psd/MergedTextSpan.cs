/*
 * Stands in for a run of consecutive PSD text spans that share one style. The text of each added
 * span is concatenated, while every style property is read from the first span. IsStyleEquals
 * decides whether the next TextSpan may be folded in. RemoveStringFromStart lets the leading text
 * of this span be moved into an earlier span, which is how split placeholders are rejoined.
 */
using System;
using System.Linq;
using Dalrivex.DesignAtoms.Model.Math;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using Dalrivex.GraphicsMill.Codecs.Psd;

namespace Dalrivex.DesignAtoms.Convert.Psd
{
    internal class MergedTextSpan : ITextSettings
    {
        /// <summary>
        /// Source of every style value. Spans added later contribute only their text.
        /// </summary>
        private readonly TextSpan _firstSpan;
        private string _string = string.Empty;

        public MergedTextSpan(TextSpan span)
        {
            _firstSpan = span;
            // Appending a null string leaves _string unchanged, because string concatenation
            // treats null as empty, so String never becomes null.
            AddSpanString(span.String);
        }

        public string String => _string;

        public DigitType DigitType => _firstSpan.DigitType;

        public bool Strikeout => _firstSpan.Strikeout;

        public bool Underline => _firstSpan.Underline;

        public bool FauxItalic => _firstSpan.FauxItalic;

        public bool FauxBold => _firstSpan.FauxBold;

        public float VerticalScale => _firstSpan.VerticalScale;

        public float HorizontalScale => _firstSpan.HorizontalScale;

        public float Tracking => _firstSpan.Tracking;
        public float Leading => _firstSpan.Leading;

        public FontCaps Caps => _firstSpan.Caps;

        public Color Color => _firstSpan.Color;

        public string FontName => _firstSpan.FontName;

        public float FontSize => _firstSpan.FontSize;

        public System.Collections.Generic.IReadOnlyCollection<OpenTypeFeature> OpenTypeFeatures => _firstSpan.OpenTypeFeatures;

        public void AddSpanString(string spanString)
        {
            _string += spanString;
        }

        public void RemoveStringFromStart(int removedLength)
        {
            // Removing at least the whole length empties the text instead of letting Substring
            // throw. For example, "abc" with 5 removed gives "".
            if (_string.Length <= removedLength)
            {
                _string = string.Empty;
                return;
            }

            _string = _string.Substring(removedLength);
        }

        /// <summary>
        /// Leading and DigitType are not compared. The float properties match within
        /// DefaultTolerance, and the OpenType features must match in the same order.
        /// </summary>
        public bool IsStyleEquals(TextSpan other)
        {
            return
                FauxBold == other.FauxBold
                && FauxItalic == other.FauxItalic
                && Strikeout == other.Strikeout
                && Underline == other.Underline
                && Caps == other.Caps
                && Color == other.Color
                && FontName == other.FontName
                && Model.Math.Utils.EqualsOfFloatNumbers(FontSize, other.FontSize, Model.Math.Utils.DefaultTolerance)
                && Model.Math.Utils.EqualsOfFloatNumbers(HorizontalScale, other.HorizontalScale, Model.Math.Utils.DefaultTolerance)
                && Model.Math.Utils.EqualsOfFloatNumbers(Tracking, other.Tracking, Model.Math.Utils.DefaultTolerance) 
                && Model.Math.Utils.EqualsOfFloatNumbers(VerticalScale, other.VerticalScale, Model.Math.Utils.DefaultTolerance)
                && OpenTypeFeatures.SequenceEqual(other.OpenTypeFeatures);
        }
    }
}
