/*
 * Copies transformation matrices element by element between the model's Matrix and the library's
 * Matrix, in both directions, through each type's Elements array.
 */
using System;

namespace Dalrivex.DesignAtoms.GmConverters
{
    public static class MatrixConverter
    {
        public static Dalrivex.GraphicsMill.Transforms.Matrix ToGm(this Dalrivex.DesignAtoms.Model.Math.Matrix source)
        {
            var graphicsMillMatrix = new Dalrivex.GraphicsMill.Transforms.Matrix();

            // The loop runs to the source's length and writes into the new matrix's own array, so
            // that array must hold at least as many elements or indexing throws.
            for (int i = 0; i < source.Elements.Length; i++)
            {
                graphicsMillMatrix.Elements[i] = source.Elements[i];
            }

            return graphicsMillMatrix;
        }

        public static Dalrivex.DesignAtoms.Model.Math.Matrix ToModel(this Dalrivex.GraphicsMill.Transforms.Matrix source)
        {
            var np = new Dalrivex.DesignAtoms.Model.Math.Matrix();

            // Same copy in the reverse direction, bounded by the library matrix's length.
            for (int i = 0; i < source.Elements.Length; i++)
            {
                np.Elements[i] = source.Elements[i];
            }

            return np;
        }
    }
}
