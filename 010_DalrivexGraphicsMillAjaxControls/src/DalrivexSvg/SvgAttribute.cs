using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Dalrivex.Svg
{
    /// <summary>
    /// One attribute of an SVG node, bound to the node's property by a getter and a setter. The
    /// writer leaves out a null value or one equal to the default; the reader calls the setter only
    /// for attributes present in the document.
    /// </summary>
    public class SvgAttribute
    {
        private static readonly Regex Numbers = new Regex(@"[-+]?(?:\d+\.?\d*|\.\d+)(?:[eE][-+]?\d+)?");
        private static readonly Regex TransformParts = new Regex(@"(matrix|translate|scale|rotate|skewX|skewY)\s*\(([^)]*)\)");

        private readonly Func<string> _getter;
        private readonly Action<string> _setter;

        public SvgAttribute(string localName, Func<string> getter, Action<string> setter)
            : this(localName, null, string.Empty, getter, setter)
        {
        }

        public SvgAttribute(string localName, string defaultValue, string namespaceUri, Func<string> getter, Action<string> setter)
        {
            LocalName = localName;
            DefaultValue = defaultValue;
            NamespaceUri = namespaceUri ?? string.Empty;
            _getter = getter;
            _setter = setter;
        }

        public string LocalName { get; private set; }

        public string DefaultValue { get; private set; }

        public string NamespaceUri { get; private set; }

        public string GetValue()
        {
            return _getter();
        }

        public void SetValue(string value)
        {
            _setter(value);
        }

        /// <summary>
        /// The numbers of a list separated by spaces or commas; defaultValue when there is none.
        /// </summary>
        public static List<float> ParseFloatArray(string value, List<float> defaultValue)
        {
            if (string.IsNullOrEmpty(value))
                return defaultValue;

            var result = new List<float>();
            foreach (Match match in Numbers.Matches(value))
                result.Add(float.Parse(match.Value, CultureInfo.InvariantCulture));
            return result.Count > 0 ? result : defaultValue;
        }

        public static float ParseFloatAttribute(string value, float defaultValue)
        {
            float result;
            return float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
        }

        public static int ParseIntAttribute(string value, int defaultValue)
        {
            int result;
            return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
        }

        public static bool ParseBooleanAttribute(string value, bool defaultValue)
        {
            bool result;
            return bool.TryParse(value, out result) ? result : defaultValue;
        }

        public static T ParseEnumAttribute<T>(string value, T defaultValue) where T : struct
        {
            T result;
            return Enum.TryParse(value, true, out result) ? result : defaultValue;
        }

        /// <summary>
        /// Reads an SVG transform list (matrix, translate, scale, rotate, skewX, skewY) into one
        /// matrix, applied right to left as SVG does; defaultValue when there is none.
        /// </summary>
        public static Matrix ParseTransformAttribute(string value, Matrix defaultValue)
        {
            if (string.IsNullOrEmpty(value))
                return defaultValue;

            MatchCollection parts = TransformParts.Matches(value);
            if (parts.Count == 0)
                return defaultValue;

            Matrix result = new Matrix();
            foreach (Match part in parts)
            {
                List<float> v = ParseFloatArray(part.Groups[2].Value, new List<float>());
                switch (part.Groups[1].Value)
                {
                    case "matrix":
                        if (v.Count != 6)
                            throw new SvgParseException("The matrix transform needs six numbers: " + part.Value);
                        using (Matrix m = new Matrix(v[0], v[1], v[2], v[3], v[4], v[5]))
                            result.Multiply(m, MatrixOrder.Prepend);
                        break;
                    case "translate":
                        result.Translate(v[0], v.Count > 1 ? v[1] : 0, MatrixOrder.Prepend);
                        break;
                    case "scale":
                        result.Scale(v[0], v.Count > 1 ? v[1] : v[0], MatrixOrder.Prepend);
                        break;
                    case "rotate":
                        if (v.Count > 2)
                            result.RotateAt(v[0], new System.Drawing.PointF(v[1], v[2]), MatrixOrder.Prepend);
                        else
                            result.Rotate(v[0], MatrixOrder.Prepend);
                        break;
                    case "skewX":
                        result.Shear((float)System.Math.Tan(v[0] * System.Math.PI / 180), 0, MatrixOrder.Prepend);
                        break;
                    case "skewY":
                        result.Shear(0, (float)System.Math.Tan(v[0] * System.Math.PI / 180), MatrixOrder.Prepend);
                        break;
                }
            }
            return result;
        }
    }
}
