using System.Linq;

namespace Dalrivex.DesignAtoms.Model.Items
{
    /// <summary>
    /// Names of the product theme's entries that an item's parts follow: each property holds the
    /// theme key applied to that part (text colour, stroke, fill, line colours, styles and so on),
    /// or null when the part is not bound.
    /// </summary>
    public class ThemeBinding
    {
        public string Text { get; set; }

        public string Stroke { get; set; }

        public string Shadow { get; set; }

        public string Img { get; set; }

        public string Border { get; set; }

        public string Fill { get; set; }

        public string TextFill { get; set; }

        public string Line { get; set; }

        public string Altline { get; set; }

        public string Horizontal { get; set; }

        public string Vertical { get; set; }

        public string Barcode { get; set; }

        public string[] Styles { get; set; }

        public string[] ClipartColors { get; set; }

        public ThemeBinding Clone()
        {
            var clone = (ThemeBinding)MemberwiseClone();
            clone.Styles = Styles?.ToArray();
            clone.ClipartColors = ClipartColors?.ToArray();
            return clone;
        }
    }
}
