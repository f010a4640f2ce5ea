/*
 * Turns colors and text alignments into format strings such as rgb(r, g, b, a) or cmyk(c, m, y, k,
 * a), with alpha last. Color conversion picks a formatter by the value's runtime type through a
 * type-keyed lookup that is rebuilt on each call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Dalrivex.GraphicsMill.Templates
{
    class ColorSwitch
    {
        Dictionary<Type, Func<object, string>> matches = new Dictionary<Type, Func<object, string>>();

        public ColorSwitch Case<T>(
            Func<T, string> action)
        {
            // Registering the same T twice throws ArgumentException from Dictionary.Add.
            matches.Add(typeof(T), x => action((T)x));
            return this;
        }

        public string Switch(object x)
        {
            // The lookup matches the exact runtime type, so a subclass or an unregistered type
            // throws KeyNotFoundException, and a null x throws NullReferenceException.
            return matches[x.GetType()](x);
        }
    }

    static class ColorExtensions
    {
        public static string ToFormatString(this Color color)
        {
            return new ColorSwitch().Case<RgbColor>(
                    c => string.Format(
                        CultureInfo.CurrentCulture, "rgb({0}, {1}, {2}, {3})", c.R, c.G, c.B, c.A))
                    .Case<CmykColor>(
                    c => string.Format(
                        CultureInfo.CurrentCulture, "cmyk({0}, {1}, {2}, {3}, {4})", c.C, c.M, c.Y, c.K, c.A))
                     .Switch(color);
        }

        public static string ToFormatString(this AdvancedDrawing.TextAlignment alignment)
        {
            // Justify values map to names that describe how the last line is aligned.
            if (alignment == AdvancedDrawing.TextAlignment.JustifyCenter)
                    return "justification-last-center";
            if (alignment == AdvancedDrawing.TextAlignment.JustifyLeft)
                return "justification-last-left";
            if (alignment == AdvancedDrawing.TextAlignment.JustifyRight)
                return "justification-last-right";

            // Other values fall back to the lowercased enum name, so a member named Left yields
            // "left".
            return alignment.ToString().ToLower();
        }
    }
}
