/*
 * Carries extracted shapes plus a warning flag. The constructor stores a Clone of each given
 * entry, or none for a null list, so the result owns copies that its Dispose releases
 * independently of the source list.
 */
using System;
using System.Collections.Generic;

namespace Dalrivex.DesignAtoms.ImageProcessing.GraphicsContainerProcessing
{
    public class ShapeExtractResult : IDisposable
    {
        public ShapeExtractResult(List<ShapeData> shapeData, bool hasWarnings)
        {
            ShapeData = new List<ShapeData>();

            if (shapeData != null)
                foreach (var data in shapeData)
                    ShapeData.Add(data.Clone());

            HasWarnings = hasWarnings;
        }
        public List<ShapeData> ShapeData { get; set; }
        public bool HasWarnings { get; set; }

        public void Dispose()
        {
            if (ShapeData != null)
                foreach (var data in ShapeData)
                    data.Dispose();
        }
    }
}
