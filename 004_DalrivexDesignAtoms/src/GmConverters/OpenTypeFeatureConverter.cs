/*
 * Converts OpenType feature tags and features between the model and the library's advanced-drawing
 * types. Tags are converted by a plain numeric enum cast, which assumes both enums number each tag
 * alike. Features are rebuilt from their converted tag and their unchanged value.
 */
using Dalrivex.DesignAtoms.Model.Items;

namespace Dalrivex.DesignAtoms.GmConverters
{
    public static class OpenTypeFeatureConverter
    {
        public static Dalrivex.GraphicsMill.AdvancedDrawing.OpenTypeFeatureTag ToGm(this OpenTypeFeatureTag source)
        {
            // A cast checks nothing: a number with no named member passes through unchanged rather
            // than throwing.
            return (Dalrivex.GraphicsMill.AdvancedDrawing.OpenTypeFeatureTag)source;
        }

        public static OpenTypeFeatureTag ToModel(this Dalrivex.GraphicsMill.AdvancedDrawing.OpenTypeFeatureTag source)
        {
            return (OpenTypeFeatureTag)source;
        }

        public static Dalrivex.GraphicsMill.AdvancedDrawing.OpenTypeFeature ToGm(this OpenTypeFeature source)
        {
            return new Dalrivex.GraphicsMill.AdvancedDrawing.OpenTypeFeature(
                source.Tag.ToGm(),
                source.Value);
        }

        public static OpenTypeFeature ToModel(this Dalrivex.GraphicsMill.AdvancedDrawing.OpenTypeFeature source)
        {
            return new OpenTypeFeature(source.Tag.ToModel(), source.Value);
        }
    }
}
