/*
 * Translates colors in both directions between the DesignAtoms color model and the GraphicsMill
 * color types, covering RGB, CMYK, grayscale, Lab and spot colors. FromGmColor and ToGmColor
 * dispatch on the exact runtime type to one typed method per model, so a subclass of a listed type
 * is not matched and ends in NotSupportedException. Going out, a profile is reduced to its
 * description string. Coming back, that string is looked up through the supplied profiles
 * provider, so a round trip keeps a profile only when the provider knows it by that description.
 * Spot colors recurse through their ink's alternative color.
 */
using Dalrivex.DesignAtoms.Model.Color;

using System;

using GmColor = Dalrivex.GraphicsMill.Color;
using GmRgbColor = Dalrivex.GraphicsMill.RgbColor;
using GmCmykColor = Dalrivex.GraphicsMill.CmykColor;
using GmGrayscaleColor = Dalrivex.GraphicsMill.GrayscaleColor;
using GmLabColor = Dalrivex.GraphicsMill.LabColor;
using GmSpotColor = Dalrivex.GraphicsMill.SpotColor;
using GmInk = Dalrivex.GraphicsMill.Ink;

namespace Dalrivex.DesignAtoms.ColorManagement
{
    public class GmColorConverter : IGmColorConverter
    {
        /// <summary>
        /// Null in gives null out, which also lets a spot ink with no alternative color convert
        /// without error. Dispatch compares GetType() for equality rather than using is, so only
        /// the five exact GraphicsMill types are accepted.
        /// </summary>
        public Color FromGmColor(GmColor color)
        {
            if (color == null)
            {
                return null;
            }

            var colorType = color.GetType();

            if (colorType == typeof(GmRgbColor))
            {
                return FromGmRgbColor((GmRgbColor)color);
            }
            if (colorType == typeof(GmCmykColor))
            {
                return FromGmCmykColor((GmCmykColor)color);
            }
            if (colorType == typeof(GmGrayscaleColor))
            {
                return FromGmGrayscaleColor((GmGrayscaleColor)color);
            }
            if (colorType == typeof(GmLabColor))
            {
                return FromGmLabColor((GmLabColor)color);
            }
            if (colorType == typeof(GmSpotColor))
            {
                return FromGmSpotColor((GmSpotColor)color);
            }

            throw new NotSupportedException("Color " + colorType.Name + " is not supproted");
        }

        /// <summary>
        /// Works the same way as FromGmColor: null yields null and unknown exact types throw. The
        /// profiles provider is passed through to every typed method and is consulted only when a
        /// color carries a non-empty profile name.
        /// </summary>
        public GmColor ToGmColor(Color color, IColorProfilesProvider profilesProvider)
        {
            if (color == null)
            {
                return null;
            }

            var colorType = color.GetType();

            if (colorType == typeof(RgbColor))
            {
                return ToGmRgbColor((RgbColor)color, profilesProvider);
            }
            if (colorType == typeof(CmykColor))
            {
                return ToGmCmykColor((CmykColor)color, profilesProvider);
            }
            if (colorType == typeof(GrayscaleColor))
            {
                return ToGmGrayscaleColor((GrayscaleColor)color, profilesProvider);
            }
            if (colorType == typeof(LabColor))
            {
                return ToGmLabColor((LabColor)color, profilesProvider);
            }
            if (colorType == typeof(SpotColor))
            {
                return ToGmSpotColor((SpotColor)color, profilesProvider);
            }

            throw new NotSupportedException("Color " + colorType.Name + " is not supproted");
        }

        public RgbColor FromGmRgbColor(GmRgbColor rgb)
        {
            // The profile is carried only as its Description, and a color with no profile gets a
            // null name.
            return new RgbColor(rgb.R, rgb.G, rgb.B, rgb.A, rgb.Profile?.Description);
        }

        public CmykColor FromGmCmykColor(GmCmykColor cmyk)
        {
            return new CmykColor(cmyk.C, cmyk.M, cmyk.Y, cmyk.K, cmyk.A, cmyk.Profile?.Description);
        }

        public LabColor FromGmLabColor(GmLabColor lab)
        {
            return new LabColor(lab.L, (sbyte)(lab.A - 128), lab.B, lab.Alpha, lab.Profile?.Description);
        }

        public GrayscaleColor FromGmGrayscaleColor(GmGrayscaleColor grayscale)
        {
            return new GrayscaleColor(grayscale.L, grayscale.A, grayscale.Profile?.Description);
        }

        /// <summary>
        /// The ink goes through FromGmInk, which in turn calls FromGmColor on the ink's alternative
        /// color.
        /// </summary>
        public SpotColor FromGmSpotColor(GmSpotColor spot)
        {
            return new SpotColor(FromGmInk(spot.Ink), spot.Tint, spot.Alpha);
        }

        public GmRgbColor ToGmRgbColor(RgbColor rgb, IColorProfilesProvider profilesProvider)
        {
            // A null or empty profile name leaves Profile null without asking the provider. Any
            // other name is resolved by the provider through GetColorProfileOrDefault.
            return new GmRgbColor(rgb.R, rgb.G, rgb.B, rgb.Alpha)
            {
                Profile = string.IsNullOrEmpty(rgb.Profile) ? null : profilesProvider.GetColorProfileOrDefault(rgb.Profile)
            };
        }

        public GmCmykColor ToGmCmykColor(CmykColor cmyk, IColorProfilesProvider profilesProvider)
        {
            return new GmCmykColor(cmyk.C, cmyk.M, cmyk.Y, cmyk.K, cmyk.Alpha)
            {
                Profile = string.IsNullOrEmpty(cmyk.Profile) ? null : profilesProvider.GetColorProfileOrDefault(cmyk.Profile)
            };
        }

        public GmGrayscaleColor ToGmGrayscaleColor(GrayscaleColor grayscale, IColorProfilesProvider profilesProvider)
        {
            return new GmGrayscaleColor(grayscale.L, grayscale.Alpha)
            {
                Profile = string.IsNullOrEmpty(grayscale.Profile) ? null : profilesProvider.GetColorProfileOrDefault(grayscale.Profile)
            };
        }

        public GmLabColor ToGmLabColor(LabColor lab, IColorProfilesProvider profilesProvider)
        {
            return new GmLabColor(lab.L, lab.A, lab.B, lab.Alpha)
            {
                Profile = string.IsNullOrEmpty(lab.Profile) ? null : profilesProvider.GetColorProfileOrDefault(lab.Profile)
            };
        }

        public GmSpotColor ToGmSpotColor(SpotColor spot, IColorProfilesProvider profilesProvider)
        {
            // The ink, including its alternative color, is rebuilt with the same profiles
            // provider.
            return new GmSpotColor(ToGmInk(spot.Ink, profilesProvider), spot.Tint, spot.Alpha);
        }

        private Ink FromGmInk(GmInk ink)
        {
            return new Ink(ink.Name, FromGmColor(ink.AlternativeColor), ink.Solidity);
        }

        private GmInk ToGmInk(Ink ink, IColorProfilesProvider profilesProvider)
        {
            // Solidity is assigned after construction because the GmInk constructor used here
            // takes only the name and the alternative color.
            return new GmInk(ink.Name, ToGmColor(ink.AlternativeColor, profilesProvider))
            {
                Solidity = ink.Solidity
            };
        }
    }
}
