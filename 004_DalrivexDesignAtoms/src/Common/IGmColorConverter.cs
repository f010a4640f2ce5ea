/*
 * Maps colours both ways between the model's Color and RgbColor types and their GraphicsMill
 * counterparts.
 */
using Dalrivex.DesignAtoms.Model.Color;

namespace Dalrivex.DesignAtoms.Common
{
    public interface IGmColorConverter
    {
        Color FromGmColor(GraphicsMill.Color color);
        GraphicsMill.Color ToGmColor(Color color);
        RgbColor FromGmRgbColor(GraphicsMill.RgbColor rgb);
        GraphicsMill.RgbColor ToGmRgbColor(RgbColor rgb);
    }
}
