/*
 * Plain data holder that groups colors, color profile strings and per-type item counts, with no
 * logic.
 */
using Dalrivex.GraphicsMill;
using System.Collections.Generic;

namespace Dalrivex.DesignAtoms.ImageProcessing.GraphicsContainerProcessing
{
    public class AnalysisResult
    {
        public IEnumerable<Color> Colors { get; set; }
        public IEnumerable<string> ColorProfiles { get; set; }
        public TypeStat TypeStat { get; set; }
    }
}
