/*
 * Builds the rendering settings for one surface. It starts from the global defaults, gives each of
 * the surface's print areas the default hi-res rendering, then passes the result and any
 * per-surface partial config found by surface name to IMergeUtil.Merge. The two
 * GetHiResOutputRendering overloads rebuild that surface config on every call and pick one print
 * area's entry by name; nothing is cached.
 */
using System.Collections.Generic;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Services;

namespace Dalrivex.DesignAtoms.Configuration.RenderingConfig
{
    public static class RenderingConfigExtensions
    {
        public static RenderingConfig.SurfaceRendering GetSurfaceConfig(
            this RenderingConfig renderingConfig, IMergeUtil mergeUtil, Surface surface)
        {
            var config = new RenderingConfig.SurfaceRendering
            {
                HiResOutputToSeparateFiles = renderingConfig.HiResOutputToSeparateFiles,
                ProofImage = renderingConfig.DefaultProofRendering,
                HiResOutput = new Dictionary<string, RenderingConfig.HiResOutputRendering>()
            };

            foreach (var pa in surface.PrintAreas)
            {
                // Indexer assignment, not Add, so two print areas with the same name leave one
                // entry rather than throwing.
                config.HiResOutput[pa.Name] = renderingConfig.DefaultHiResOutputRendering;
            }

            // A surface without an entry in PerSurfacePartialConfigs passes null to Merge.
            var partialConfig = renderingConfig.PerSurfacePartialConfigs.ContainsKey(surface.Name)
                ? renderingConfig.PerSurfacePartialConfigs[surface.Name]
                : null;

            return mergeUtil.Merge(config, partialConfig);
        }

        public static RenderingConfig.HiResOutputRendering GetHiResOutputRendering(
            this RenderingConfig renderingConfig, IMergeUtil mergeUtil, PrintArea printArea)
        {
            // Takes the surface from the print area's ParentSurface, so the lookup succeeds only
            // if the merged HiResOutput has an entry under that print area's name.
            return renderingConfig.GetSurfaceConfig(mergeUtil, printArea.ParentSurface).HiResOutput[printArea.Name];
        }

        public static RenderingConfig.HiResOutputRendering GetHiResOutputRendering(
            this RenderingConfig renderingConfig, IMergeUtil mergeUtil, Surface surface, PrintArea printArea)
        {
            // The surface is supplied by the caller and is not checked against the print area; the
            // print area's name must still be a key in that surface's merged HiResOutput.
            return renderingConfig.GetSurfaceConfig(mergeUtil, surface).HiResOutput[printArea.Name];
        }
    }
}
