using System;
using Dalrivex.DesignAtoms.Model.Math;
using Dalrivex.DesignAtoms.Model.Utils;
using Dalrivex.DesignAtoms.Model.Color;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Dalrivex.DesignAtoms.Model.Items
{
    using Color = Dalrivex.DesignAtoms.Model.Color.Color;
    /// <summary>
    /// Colour overlay settings. Every member is optional, and an instance with all three null
    /// counts as empty.
    /// </summary>
    public class OverlayEffect
    {
        /// <summary>
        /// Gets or sets the color of overlay.
        /// </summary>
        /// <value>The color of overlay.</value>
        public Color Color { get; set; }

        /// <summary>
        /// Gets or sets the blend mode of overlay.
        /// </summary>
        /// <value>The blend mode.</value>
        [JsonConverter(typeof(StringEnumConverter))]
        public BlendMode? BlendMode { get; set; }

        /// <summary>
        /// Gets or sets the opacity of overlay.
        /// </summary>
        /// <value>The opacity.</value>
        public float? Opacity { get; set; }

        /// <summary>
        /// Creates new instance of OverlayEffect and copies all params of it to this instance.
        /// </summary>
        /// <param name="overlayEffect">Source OverlayEffect</param>
        public OverlayEffect(OverlayEffect overlayEffect = null)
        {
            // A null source leaves all members null, which produces an empty effect.
            if (overlayEffect != null)
            {
                Color = overlayEffect.Color;

                BlendMode = overlayEffect.BlendMode;

                Opacity = overlayEffect.Opacity;
            }
        }

        /// <summary>
        /// Determines whether OverlayEffect is empty.
        /// </summary>
        public bool IsEmpty()
        {
            return Color == null && BlendMode == null && Opacity == null;
        }

        /// <summary>
        /// Indicates whether the specified object equals to current object.
        /// </summary>
        /// <param name="obj">An object for comparison</param>
        /// <returns><c>true</c> if two objects are equal; otherwise, <c>false</c></returns>
        public override bool Equals(object obj)
        {
            var overlayEffect = obj as OverlayEffect;
            if (overlayEffect == null)
            {
                return false;
            }
            // Opacity values within 0.0001 are equal, for example 0.5 and 0.50005. BlendMode is
            // compared exactly, and two nulls are equal.
            return Model.Utils.ColorUtils.EqualsOfColor(Color, overlayEffect.Color) &&
                   BlendMode == overlayEffect.BlendMode &&
                   Math.Utils.EqualsOfNullableFloats(Opacity, overlayEffect.Opacity, Math.Utils.DefaultTolerance);
        }

        /// <summary>
        /// Serves as HashFunction
        /// </summary>
        public override int GetHashCode()
        {
            // Only the first non-null member is hashed, in the order Color, BlendMode, Opacity.
            if (Color != null)
            {
                return Color.GetHashCode();
            }
            if (BlendMode.HasValue)
            {
                return BlendMode.GetValueOrDefault().GetHashCode();
            }
            return Opacity.HasValue ? Opacity.GetValueOrDefault().GetHashCode() : 0;
        }

        /// <summary>
        /// Clones this OverlayEffect
        /// </summary>
        public OverlayEffect Clone()
        {
            // Color is assigned, not cloned, so the copy holds the same Color instance.
            return new OverlayEffect
            {
                Color = Color,
                BlendMode = BlendMode,
                Opacity = Opacity
            };
        }

        /// <summary>
        /// Determines whether left OverlayEffect equals right OverlayEffect.
        /// </summary>
        /// <param name="a">Left OverlayEffect</param>
        /// <param name="b">Right OverlayEffect</param>
        public static bool Equals(OverlayEffect a, OverlayEffect b)
        {
            // Two nulls are equal. A single null never equals an instance.
            if (a == null && b == null)
            {
                return true;
            }

            return a != null && a.Equals(b);
        }
    }
}
