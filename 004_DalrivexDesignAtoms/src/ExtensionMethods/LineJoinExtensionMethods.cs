/*
 * Converts line join styles (Miter, Round, Bevel) between the model enum and the drawing library's
 * LineJoin in both directions. Both switches cover the same three values, so a round trip
 * preserves the style. Any other value throws NotImplementedException, which also catches an
 * integer cast to the enum that matches no member.
 */
using Dalrivex.GraphicsMill.AdvancedDrawing;
using Model = Dalrivex.DesignAtoms.Model;
using System;

namespace Dalrivex.DesignAtoms.ExtensionMethods
{
    public static class LineJoinExtensionMethods
    {
        public static LineJoin ToGm(this Model.LineJoin source)
        {
            switch (source)
            {
                case Model.LineJoin.Miter:
                    return LineJoin.Miter;
                case Model.LineJoin.Round:
                    return LineJoin.Round;
                case Model.LineJoin.Bevel:
                    return LineJoin.Bevel;
                default:
                    throw new NotImplementedException($"Not expected LineJoin: {source}");
            }
        }

        public static Model.LineJoin ToModel(this LineJoin source)
        {
            switch (source)
            {
                case LineJoin.Miter:
                    return Model.LineJoin.Miter;
                case LineJoin.Round:
                    return Model.LineJoin.Round;
                case LineJoin.Bevel:
                    return Model.LineJoin.Bevel;
                default:
                    throw new NotImplementedException($"Not expected LineJoin: {source}");
            }
        }
    }
}
