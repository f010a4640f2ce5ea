using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

namespace Dalrivex.GraphicsMill.AjaxControls.VectorObjects
{
    /// <summary>
    /// Unit and color conversions shared by the vector objects. Lengths are kept in points
    /// (1/72 inch) and turned into pixels at a given resolution.
    /// </summary>
    public static partial class Common
    {
        private static readonly Regex WebRgb = new Regex(@"^\s*rgb\(\s*(\d+)\s*,\s*(\d+)\s*,\s*(\d+)\s*\)\s*$", RegexOptions.IgnoreCase);
        private static readonly Regex WebRgba = new Regex(@"^\s*rgba\(\s*(\d+)\s*,\s*(\d+)\s*,\s*(\d+)\s*,\s*([0-9.]+)\s*\)\s*$", RegexOptions.IgnoreCase);

        public static float ConvertPixelsToPoints(float dpi, float pixels)
        {
            return pixels * 72f / dpi;
        }

        public static float ConvertPointsToPixelsFloat(float dpi, float points)
        {
            return points * dpi / 72f;
        }

        public static int ConvertPointsToPixels(float dpi, float points)
        {
            return (int)System.Math.Round(ConvertPointsToPixelsFloat(dpi, points));
        }

        /// <summary>
        /// Writes the color as rgba(r,g,b,a) with alpha from 0 to 1, the form ParseWebColor reads.
        /// </summary>
        public static string ConvertToWebColor(System.Drawing.Color color)
        {
            return string.Format(CultureInfo.InvariantCulture, "rgba({0},{1},{2},{3})", color.R, color.G, color.B, System.Math.Round(color.A / 255.0, 3));
        }

        /// <summary>
        /// Reads rgb(r,g,b), rgba(r,g,b,a) with alpha from 0 to 1, #rrggbb or a color name. Null
        /// or empty gives Color.Empty.
        /// </summary>
        public static System.Drawing.Color ParseWebColor(string color)
        {
            if (string.IsNullOrEmpty(color))
                return System.Drawing.Color.Empty;

            Match match = WebRgba.Match(color);
            if (match.Success)
            {
                double alpha = double.Parse(match.Groups[4].Value, CultureInfo.InvariantCulture);
                return System.Drawing.Color.FromArgb(
                    (int)System.Math.Round(System.Math.Min(1, System.Math.Max(0, alpha)) * 255),
                    int.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture),
                    int.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture),
                    int.Parse(match.Groups[3].Value, CultureInfo.InvariantCulture));
            }

            match = WebRgb.Match(color);
            if (match.Success)
            {
                return System.Drawing.Color.FromArgb(
                    int.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture),
                    int.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture),
                    int.Parse(match.Groups[3].Value, CultureInfo.InvariantCulture));
            }

            return System.Drawing.ColorTranslator.FromHtml(color);
        }

        /// <summary>
        /// Writes base64 data into a new temporary file with the given extension and returns its
        /// path; null or empty data gives null.
        /// </summary>
        public static string DeserializeIntoTempFile(string base64Data, string extension)
        {
            if (string.IsNullOrEmpty(base64Data))
                return null;

            return DeserializeIntoTempFile(global::System.Convert.FromBase64String(base64Data), extension);
        }

        public static string DeserializeIntoTempFile(byte[] data, string extension)
        {
            if (data == null)
                return null;

            string fileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + extension);
            File.WriteAllBytes(fileName, data);
            return fileName;
        }
    }
}
