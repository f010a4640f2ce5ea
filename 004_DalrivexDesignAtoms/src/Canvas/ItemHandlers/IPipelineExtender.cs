/*
 * Internal contract for extending a GraphicsMill Pipeline using destination image parameters,
 * color settings, scale, offset and preview flags. ExtendPipeline hands back IDisposable
 * dependencies through its deps out parameter.
 */
using System;
using System.Collections.Generic;
using Dalrivex.DesignAtoms.Model.Math;
using Dalrivex.DesignAtoms.ColorManagement;
using Dalrivex.GraphicsMill;
using PointF = Dalrivex.DesignAtoms.Model.Math.PointF;

namespace Dalrivex.DesignAtoms.Canvas.ItemHandlers
{
    internal interface IPipelineExtender
    {
        bool CanExtendPipeline { get; }
        void ExtendPipeline(Pipeline pipeline, IImageParams destImageParams, IRenderingColorSettings colorSettings, IColorProfilesProvider profilesProvider, float scale, out IEnumerable<IDisposable> deps, PointF offset, bool isPreview, bool isSingleColorContainer);
    }
}
