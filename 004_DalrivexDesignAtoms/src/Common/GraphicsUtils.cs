using System.Collections.Generic;
using System.Linq;
using Dalrivex.GraphicsMill;
using Dalrivex.GraphicsMill.AdvancedDrawing;
using Dalrivex.GraphicsMill.Drawing;

namespace Dalrivex.DesignAtoms.Common
{
    public class GraphicsUtils
    {
        public static float[] NormalizeDash(IEnumerable<float> dash)
        {
            // Null passes through as null. An empty or even-length pattern is returned as a plain
            // copy.
            if (dash == null) return null;

            var dashAsArray = dash.ToArray();

            //https://helpx.adobe.com/pdf/pdf_reference_1-7.pdf (chapter 4.3.2)
            //an odd number of entries is treated as if it were followed by a duplicate copy of itself
            //for example:
            //[3 5 2] is treated as [3 5 2 3 5 2]
            if (dashAsArray.Length % 2 > 0)
            {
                var normalizeDash = new List<float>();
                normalizeDash.AddRange(dashAsArray);
                normalizeDash.AddRange(dashAsArray);
                return normalizeDash.ToArray();
            }

            return dashAsArray;
        }

        /// <summary>
        /// Expects an even-length pattern such as NormalizeDash returns. [3 5] becomes [0 3 5 0]: a
        /// zero-length dash, then the old dash as a gap and the old gap as a dash.
        /// </summary>
        public static float[] GetAltDash(float[] dash)
        {
            if (dash == null)
                return null;

            var altDash = new List<float> { 0 };
            altDash.AddRange(dash);
            altDash.Add(0);
            return altDash.ToArray();
        }
    }
}
