/*
 * Converts colors in both directions between the graphics library's color classes and the model
 * color classes, with one method per color kind. The two public entry points pick a converter by
 * exact runtime type: a null input gives null, and any other type, including a subclass of a
 * listed one, throws NotSupportedException. Profiles cross over as text only, since the model side
 * stores the library profile's description and the way back loads a profile from that string
 * through the injected color management. Spot colors recurse, because an ink's alternative color
 * goes back through the same entry points.
 */
using System;
using Rgb = Dalrivex.DesignAtoms.Model.Color.RgbColor;
using Dalrivex.GraphicsMill;

namespace Dalrivex.DesignAtoms.Common
{
    public class GmColorConverter : IGmColorConverter
    {
        private readonly IColorManagement _colorManagement;

        public GmColorConverter(IColorManagement colorManagement)
        {
            _colorManagement = colorManagement;
        }

        public Model.Color.Color FromGmColor(Color color) 
        {
            if (color == null)
            {
                return null;
            }

            // Exact type equality rather than "is" ties each branch to one concrete class, so a
            // derived color falls through to the throw below.
            Type colorType = color.GetType();
            if (colorType == typeof(RgbColor))
            {
                return FromGmRgbColor((RgbColor)color);
            }
            if (colorType == typeof(CmykColor))
            {
                return FromGmCmykColor((CmykColor)color);
            }
            if (colorType == typeof(GrayscaleColor))
            {
                return FromGmGrayscaleColor((GrayscaleColor)color);
            }
            if (colorType == typeof(LabColor))
            {
                return FromGmLabColor((LabColor)color);
            }
            if (colorType == typeof(SpotColor))
            {
                return FromGmSpotColor((SpotColor)color);
            }

            throw new NotSupportedException("Color " + colorType.Name + " is not supproted");
        }

        public Color ToGmColor(Model.Color.Color color)
        {
            if (color == null)
            {
                return null;
            }

            Type colorType = color.GetType();
            if (colorType == typeof(Rgb))
            {
                return ToGmRgbColor((Rgb)color);
            }
            if (colorType == typeof(Model.Color.CmykColor))
            {
                return ToGmCmykColor((Model.Color.CmykColor)color);
            }
            if (colorType == typeof(Model.Color.GrayscaleColor))
            {
                return ToGmGrayscaleColor((Model.Color.GrayscaleColor)color);
            }
            if (colorType == typeof(Model.Color.LabColor))
            {
                return ToGmLabColor((Model.Color.LabColor)color);
            }
            if (colorType == typeof(Model.Color.SpotColor))
            {
                return ToGmSpotColor((Model.Color.SpotColor)color);
            }

            throw new NotSupportedException("Color " + colorType.Name + " is not supproted");
        }

        #region FromGm

        public Rgb FromGmRgbColor(RgbColor rgb)
        {
            // Only the profile's description is kept; a color without a profile gives a null
            // profile string.
            return new Rgb(rgb.R, rgb.G, rgb.B, rgb.A, rgb.Profile?.Description);
        }

        public Model.Color.CmykColor FromGmCmykColor(CmykColor cmyk)
        {
            return new Model.Color.CmykColor(cmyk.C, cmyk.M, cmyk.Y, cmyk.K, cmyk.A, cmyk.Profile?.Description);
        }

        public Model.Color.LabColor FromGmLabColor(LabColor lab)
        {
            return new Model.Color.LabColor(lab.L, (sbyte)(lab.A - 128), lab.B, lab.Alpha, lab.Profile?.Description);
        }

        public Model.Color.GrayscaleColor FromGmGrayscaleColor(GrayscaleColor grayscale)
        {
            return new Model.Color.GrayscaleColor(grayscale.L, grayscale.A, grayscale.Profile?.Description);
        }

        public Model.Color.SpotColor FromGmSpotColor(SpotColor spot)
        {
            // The ink is converted first, which sends its alternative color through FromGmColor
            // and may recurse again if that color is itself a spot color.
            return new Model.Color.SpotColor(FromGmInk(spot.Ink), spot.Tint, spot.Alpha);
        }
        #endregion

        #region ToGm
        public RgbColor ToGmRgbColor(Rgb rgb)
        {
            // A null or empty profile string leaves Profile null; any other string goes to
            // LoadColorProfile, and whatever that call does with an unknown name surfaces here.
            // The CMYK, grayscale and Lab methods below follow the same rule.
            return new RgbColor(rgb.R, rgb.G, rgb.B, rgb.Alpha) { Profile = string.IsNullOrEmpty(rgb.Profile) ? null : _colorManagement.LoadColorProfile(rgb.Profile) };
        }

        public CmykColor ToGmCmykColor(Model.Color.CmykColor cmyk)
        {
            return new CmykColor(cmyk.C, cmyk.M, cmyk.Y, cmyk.K, cmyk.Alpha) { Profile = string.IsNullOrEmpty(cmyk.Profile) ? null : _colorManagement.LoadColorProfile(cmyk.Profile) };
        }

        public GrayscaleColor ToGmGrayscaleColor(Model.Color.GrayscaleColor grayscale)
        {
            return new GrayscaleColor(grayscale.L, grayscale.Alpha) { Profile = string.IsNullOrEmpty(grayscale.Profile) ? null : _colorManagement.LoadColorProfile(grayscale.Profile) };
        }

        public LabColor ToGmLabColor(Model.Color.LabColor lab)
        {
            return new LabColor(lab.L, lab.A, lab.B, lab.Alpha) { Profile = string.IsNullOrEmpty(lab.Profile) ? null : _colorManagement.LoadColorProfile(lab.Profile) };
        }

        public SpotColor ToGmSpotColor(Model.Color.SpotColor spot)
        {
            // Mirrors the FromGm path: the ink and its alternative color are rebuilt through
            // ToGmColor, so the alternative color's profile is loaded again too.
            return new SpotColor(ToGmInk(spot.Ink), spot.Tint, spot.Alpha);
        }
        #endregion

        #region Additional
        private Model.Color.Ink FromGmInk(Ink ink)
        {
            // A null alternative color stays null, because FromGmColor returns null for null.
            return new Model.Color.Ink(ink.Name, FromGmColor(ink.AlternativeColor), ink.Solidity);
        }

        private Ink ToGmInk(Model.Color.Ink ink)
        {
            // Solidity is copied separately from the name and alternative color, so it survives
            // the round trip.
            return new Ink(ink.Name, ToGmColor(ink.AlternativeColor))
            {
                Solidity = ink.Solidity
            };
        }
        #endregion
    }
}
