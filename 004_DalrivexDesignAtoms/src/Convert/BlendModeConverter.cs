/*
 * Maps a PSD codec blend mode to the Graphics Mill transform blend mode of the same name, one
 * switch case per supported mode. Only the twelve modes listed have a mapping.
 */
using System;
using PsdBlend = Dalrivex.GraphicsMill.Codecs.Psd.BlendMode;
using GmBlend = Dalrivex.GraphicsMill.Transforms.BlendMode;

namespace Dalrivex.DesignAtoms.Convert;

public static class BlendModeConverter
{
    public static GmBlend ConvertBlendMode(PsdBlend psdBlendMode)
    {
        switch (psdBlendMode)
        {
            case PsdBlend.Normal:
                return GmBlend.Normal;
            case PsdBlend.Darken:
                return GmBlend.Darken;
            case PsdBlend.Multiply:
                return GmBlend.Multiply;
            case PsdBlend.ColorBurn:
                return GmBlend.ColorBurn;
            case PsdBlend.Lighten:
                return GmBlend.Lighten;
            case PsdBlend.Screen:
                return GmBlend.Screen;
            case PsdBlend.ColorDodge:
                return GmBlend.ColorDodge;
            case PsdBlend.Overlay:
                return GmBlend.Overlay;
            case PsdBlend.SoftLight:
                return GmBlend.SoftLight;
            case PsdBlend.HardLight:
                return GmBlend.HardLight;
            case PsdBlend.Difference:
                return GmBlend.Difference;
            case PsdBlend.Exclusion:
                return GmBlend.Exclusion;
            // Any other PSD blend mode throws NotImplementedException, with the value in the
            // message, so callers converting layers have to handle unsupported modes themselves.
            default:
                throw new NotImplementedException($"Not expected Psd.BlendMode: {psdBlendMode}");
        }
    }
}
