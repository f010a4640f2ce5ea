/*
 * Read-only view of IDML character formatting: scales, size, leading, tracking, shifts, case,
 * digits, font names, OpenType features, underline, strike-through, and nonprinting and overprint
 * flags. Every member is a getter, so this interface reads settings and never changes them.
 */
using System.Collections.ObjectModel;

using Dalrivex.GraphicsMill.AdvancedDrawing;

namespace Dalrivex.GraphicsMill.Codecs.Idml
{
    public interface ITextSettings
    {
        float HorizontalScale { get; }

        float VerticalScale { get; }

        float FontSize { get; }

        float Leading { get; }

        float AutoLeading { get; }

        float Tracking { get; }

        bool Underline { get; }

        float BaselineShift { get; }

        float Skew { get; }

        Capitalization Capitalization { get; }

        DigitType DigitType { get; }

        string FontFamily { get; }

        string FontStyle { get; }

        string PostscriptName { get; }

        /// <summary>
        /// The list comes as a ReadOnlyCollection, so callers cannot add or remove features through
        /// it.
        /// </summary>
        ReadOnlyCollection<OpenTypeFeature> OpenTypeFeatures { get; }

        bool IsNonprintingEnabled { get; }

        bool IsOverprintFillEnabled { get; }

        bool IsOverprintStrokeEnabled { get; }

        bool IsOverprintGapEnabled { get; }

        bool StrikeThrough { get; }
    }
}
