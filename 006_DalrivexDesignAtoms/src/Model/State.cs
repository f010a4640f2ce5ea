/*
 * Holds a product with its rendering and UI settings, and builds one combined state from several.
 * Merge flattens every input surface together with the rendering override stored under its
 * original name, renames template-like names and then duplicate names, gives each surface
 * component a new id, and adds the surfaces to a new product with overrides keyed by the final
 * names. Surface objects are changed in place rather than copied, so the input states also see the
 * new names and ids.
 */
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Configuration.RenderingConfig;
using Dalrivex.DesignAtoms.Model.CustomData;
using Dalrivex.DesignAtoms.Model.Math;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dalrivex.DesignAtoms.Model
{
    public class State
    {
        public State()
        {
        }

        /// <summary>
        /// Fills rendering settings with defaults and creates a new UI config; the parameterless
        /// constructor leaves both null.
        /// </summary>
        public State(Product product)
        {
            Product = product;
            RenderingConfig = RenderingConfig.GetDefault();
            UiConfig = new UiConfig();
        }

        public Product Product { get; set; }

        public StateCustomData CustomData { get; set; } = new StateCustomData();

        public RenderingConfig RenderingConfig { get; set; }

        public UiConfig UiConfig { get; set; }

        public static string GenerateId()
        {
            return Guid.NewGuid().ToString();
        }

        public static TState Merge<TState>(params TState[] states) where TState : State, new()
        {
            return Merge(states.AsEnumerable());
        }

        /// <summary>
        /// Throws on an empty sequence through First. The default renderings and the UI config come
        /// from the first state only, and custom data is not carried over, so the result keeps its
        /// fresh default. Every state needs a non-null Product and RenderingConfig.
        /// </summary>
        public static TState Merge<TState>(IEnumerable<TState> states) where TState : State, new()
        {
            var product = new Product(null, string.Empty, null);

            var first = states.First();
            var state = new TState
            {
                UiConfig = first.UiConfig,
                Product = product,
                RenderingConfig = new RenderingConfig
                {
                    DefaultProofRendering = first.RenderingConfig.DefaultProofRendering,
                    DefaultHiResOutputRendering = first.RenderingConfig.DefaultHiResOutputRendering,
                    PerSurfacePartialConfigs = new Dictionary<string, RenderingConfig.SurfaceRendering>()
                }
            };

            var surfaceTuples = GetSurfaceTuples(states);
            // Overrides are looked up before any renaming, because the template rename builds its
            // array from the lazy tuples before it changes a name; each override then moves to its
            // surface's final name below.
            surfaceTuples = NormalizeSurfaceNames(surfaceTuples);

            foreach (var (surface, renderingConfig) in surfaceTuples)
            {
                var surfaceToInsert = RegenIds(surface);

                product.Surfaces.Add(surfaceToInsert);

                if (renderingConfig != null)
                {
                    state.RenderingConfig.PerSurfacePartialConfigs[surfaceToInsert.Name] = renderingConfig;
                }
            }

            return state;
        }

        /// <summary>
        /// Visits the surface, its mockup, print areas, surface and mockup containers and every
        /// item from GetAllItems with default options, and gives each a new GUID string id in
        /// place.
        /// </summary>
        private static Surface RegenIds(Surface surface)
        {
            var components = new ModelComponent[] {surface, surface.Mockup}
                .Concat(surface.PrintAreas)
                .Concat(surface.Containers)
                .Concat(surface.Mockup.UnderContainers.Concat(surface.Mockup.OverContainers))
                .Concat(surface.GetAllItems());
            foreach (var component in components)
            {
                component.Id = Guid.NewGuid().ToString();
            }

            return surface;
        }

        private static IEnumerable<Tuple<Surface, RenderingConfig.SurfaceRendering>> GetSurfaceTuples<TState>(IEnumerable<TState> states) where TState : State
        {
            return states
                .SelectMany(state =>
                {
                    var perSurfaceConfigs = state.RenderingConfig.PerSurfacePartialConfigs ??
                                            new Dictionary<string, RenderingConfig.SurfaceRendering>();

                    return state.Product.Surfaces.Select(surf => new Tuple<Surface, RenderingConfig.SurfaceRendering>(
                        surf, perSurfaceConfigs.ContainsKey(surf.Name) ? perSurfaceConfigs[surf.Name] : null));
                });
        }

        /// <summary>
        /// Matches names that end in surface_ followed by digits; there is no start anchor, so
        /// front_surface_2 matches too.
        /// </summary>
        private static readonly System.Text.RegularExpressions.Regex _surfaceTemplateNameRegex = new System.Text.RegularExpressions.Regex("surface_\\d+$", System.Text.RegularExpressions.RegexOptions.Compiled);

        private static IEnumerable<Tuple<Surface, RenderingConfig.SurfaceRendering>> NormalizeSurfaceNames(IEnumerable<Tuple<Surface, RenderingConfig.SurfaceRendering>> surfaces)
        {
            surfaces = RenameSurfacesWithTemplateNames(surfaces);
            surfaces = RenameSurfacesWithSameNames(surfaces);

            return surfaces;
        }

        private static IEnumerable<Tuple<Surface, RenderingConfig.SurfaceRendering>> RenameSurfacesWithTemplateNames(
            IEnumerable<Tuple<Surface, RenderingConfig.SurfaceRendering>> surfaces)
        {
            // Index i counts across all merged states, so two inputs that each hold surface_0
            // yield surface_0 and surface_1.
            var result = surfaces.ToArray();

            for (var i = 0; i < result.Length; i++)
            {
                var surface = result[i].Item1;

                if (_surfaceTemplateNameRegex.IsMatch(surface.Name))
                {
                    surface.Name = $"surface_{i}";
                }
            }

            return result;
        }

        private static IEnumerable<Tuple<Surface, RenderingConfig.SurfaceRendering>> RenameSurfacesWithSameNames(
            IEnumerable<Tuple<Surface, RenderingConfig.SurfaceRendering>> surfaceTuples)
        {
            var jsonSurfaces = surfaceTuples.Select(t => t.Item1).ToList();
            var jsonSurfacesNames = jsonSurfaces.Select(s => s.Name).ToList();
            foreach (var surface in jsonSurfaces)
            {
                // Counts use the names captured before this loop, so every member of a duplicate
                // group is renamed, the first one included: two surfaces named Front both get an
                // underscore plus the first eight characters of a new GUID.
                if (jsonSurfacesNames.Count(n => n == surface.Name) > 1)
                {
                    surface.Name = surface.Name + "_" + Guid.NewGuid().ToString().Substring(0, 8);
                }
            }

            // The tuples hold the same Surface objects that were just renamed, so returning the
            // input carries the new names.
            return surfaceTuples;
        }
    }
}
