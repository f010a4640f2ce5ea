namespace Dalrivex.DesignAtoms.Rendering
{
    using System;
    using System.Collections.Generic;

    using Dalrivex.DesignAtoms.Canvas;
    using Dalrivex.DesignAtoms.Configuration;
    using Dalrivex.DesignAtoms.Model;
    using Dalrivex.DesignAtoms.Model.Items;

    /// <summary>
    /// Models a surface renderer.
    /// </summary>
    public interface ICanvasBuilder
    {
        /// <summary>
        /// Creates a canvas for specified surface using specified <see cref="SurfaceContainer"/>s.
        /// </summary>
        /// <param name="surface">The surface which <see cref="ICanvas"/> is supposed to be built on.</param>
        /// <param name="printArea">Defines what part of the surface should be rendered.</param>
        /// <param name="watermarkConfig">Specifies what watermark (if any) should be imposed on top of the canvas.</param>
        /// <param name="settings">
        /// Allows setting <see cref="CanvasType">various parameters</see> including stating what container exaclty
        /// should act as a proxy for specific <see cref="ContainerData"/>.
        /// </param>
        /// <param name="renderedContainer">
        /// When specified, the set of primitives created is supposed to contain a corresponding element.
        /// This is used when changing only some <see cref="Surface.Containers" /> of the state.
        /// </param>
        /// <param name="getRendererFactoryMethod">
        /// Allows creation of context-dependent renderers e.g. server- or client-side vector graphics renderers that
        /// need to use alternative versions of rendering code.
        /// </param>
        ICanvas BuildCanvas(
            Surface surface,
            PrintArea printArea,
            WatermarkConfig watermarkConfig,
            CanvasBuilderSettings settings = null,
            SurfaceContainer renderedContainer = null,
            Func<ICanvasRenderer> getRendererFactoryMethod = null);

        /// <summary>
        /// Creates a canvas for specified surface using specified <see cref="SurfaceContainer"/>s.
        /// </summary>
        /// <param name="surface">The surface which <see cref="ICanvas"/> is supposed to be built on.</param>
        /// <param name="printArea">Defines what part of the surface should be rendered.</param>
        /// <param name="watermarkConfig">Specifies what watermark (if any) should be imposed on top of the canvas.</param>
        /// <param name="settings">
        /// Allows setting <see cref="CanvasType">various parameters</see> including stating what container exaclty
        /// should act as a proxy for specific <see cref="ContainerData"/>.
        /// </param>
        /// <param name="renderedContainers">
        /// When specified, the set of primitives created is supposed to contain some corresponding elements.
        /// The primitives for rest of <see cref="Surface.Containers"/> will be generated as normal.
        /// This is used when changing only some <see cref="Surface.Containers" /> of the state.
        /// This enumeration must contain background and foreground containers of the surface, in case the surface containes them.
        /// </param>
        /// <param name="getRendererFactoryMethod">
        /// Allows creation of context-dependent renderers e.g. server- or client-side vector graphics renderers that
        /// need to use alternative versions of rendering code.
        /// </param>
        ICanvas BuildCanvas(
            Surface surface,
            PrintArea printArea,
            WatermarkConfig watermarkConfig,
            CanvasBuilderSettings settings,
            IEnumerable<SurfaceContainer> renderedContainers,
            Func<ICanvasRenderer> getRendererFactoryMethod = null);
    }
}
