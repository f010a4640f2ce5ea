/*
 * Builds an Autofac dependency container for the design-atoms services and the Web API
 * controllers. A static table maps each service type to a registration action. Setup runs either
 * that table or a caller-supplied replacement against a ContainerBuilder, registers API
 * controllers from the chosen assemblies, and then runs any extra registrations. Because Autofac
 * resolves a service to its last registration, those extra registrations override earlier ones for
 * the same service. Create wraps Setup with a fresh builder and returns the built container, so
 * one call yields a ready-to-use container.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using Dalrivex.DesignAtoms;
using Dalrivex.DesignAtoms.Canvas;
using Dalrivex.DesignAtoms.Canvas.ItemHandlers;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.Common.Caching;
using Dalrivex.DesignAtoms.Common.Colors;
using Dalrivex.DesignAtoms.Common.Interfaces;
using Dalrivex.DesignAtoms.Controllers;
using Dalrivex.DesignAtoms.Convert;
using Dalrivex.DesignAtoms.Convert.Pdf;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Model.Utils;
using Dalrivex.DesignAtoms.Rendering;
using Dalrivex.DesignAtoms.Services;
using Dalrivex.DesignAtoms.Serialization;
using Dalrivex.DesignAtoms.Serialization.Json;
using Dalrivex.DesignAtoms.Serialization.Json.Product;
using Dalrivex.DesignAtoms.Services.Fonts;
using Dalrivex.DesignAtoms.Services.Logger;
using Dalrivex.DesignAtoms.Services.RemoteImageLoader;
using Dalrivex.DesignAtoms.Storage;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.DesignAtoms.Storage.FileStorage;
using Dalrivex.DesignAtoms.Storage.StaticStorage;
using Dalrivex.DesignAtoms.Validators;
using Dalrivex.DesignAtoms.ColorManagement;
using Dalrivex.DesignAtoms.ColorManagement.Storage;
using Dalrivex.DesignAtoms.VDP;
using Dalrivex.DesignAtoms.Convert.TemplateStorage;
using Autofac;
using Autofac.Integration.WebApi;
using Newtonsoft.Json;
using IColorManagement = Dalrivex.DesignAtoms.ColorManagement.IColorManagement;
using IGmColorConverter = Dalrivex.DesignAtoms.ColorManagement.IGmColorConverter;
using GmColorConverter = Dalrivex.DesignAtoms.ColorManagement.GmColorConverter;

namespace Dalrivex.DesignAtoms.Configuration
{
    /// <summary>
    /// Holds no state beyond the static default table, so every call to Setup or Create reads the
    /// same shared default registrations.
    /// </summary>
    public static class DefaultInjectorFactory
    {
        /// <summary>
        /// Each key is the service type and each value is an action that registers it on a builder.
        /// Entries with SingleInstance share one object per container. The others get Autofac's
        /// default lifetime, a new instance per resolve. Several entries expose one component under
        /// more than one service. FileCache serves both IFileCache and ISerializableStorage.
        /// RenderingColorSettingsFactory is keyed by its concrete type but serves two factory
        /// interfaces, so one singleton answers both. The color profile storage resolves
        /// IConfiguration when it is first activated, so some binding set must register
        /// IConfiguration. TemplateConverter receives null for its designImagesPath constructor
        /// parameter.
        /// </summary>
        private static readonly TypeRegistrationOrderedDict _defaultBindings = new TypeRegistrationOrderedDict
        {
            {typeof(HttpClient), builder => builder.RegisterType<HttpClient>().AsSelf().SingleInstance()},
            {typeof(IMd5Util), builder => builder.RegisterType<Md5Utils>().AsSelf().As<IMd5Util>().SingleInstance()},
            {typeof(IMemoryCachingService), builder => builder.RegisterType<MemoryCachingService>().As<IMemoryCachingService>().SingleInstance()},
            {typeof(IMergeUtil), builder => builder.RegisterType<MergeUtil>().AsSelf().As<IMergeUtil>().SingleInstance()},
            {typeof(IFontInfoProvider), builder => builder.RegisterType<FontInfoProvider>().As<IFontInfoProvider>().SingleInstance()},
            {typeof(IFontStorage), builder => builder.RegisterType<LocalFontStorage>().As<IFontStorage>().SingleInstance()},
            {typeof(ITemplateStorage), builder => builder.RegisterType<LocalTemplateStorage>().As<ITemplateStorage>().SingleInstance()},
            {typeof(IFontService), builder => builder.RegisterType<FontService>().As<IFontService>().SingleInstance()},
            {typeof(IUnsupportedGlyphService), builder => builder
                .RegisterType<UnsupportedGlyphService>().AsSelf().As<IUnsupportedGlyphService>().SingleInstance()},
            {typeof(IApplicationEnvironment), builder => builder.RegisterType<DefaultApplicationEnvironment>().As<IApplicationEnvironment>()},
            {typeof(IConfiguration), builder => builder.RegisterType<Configuration>().As<IConfiguration>()},
            {typeof(IFontSubstitutionService), builder => builder.RegisterType<FontSubstitutionService>().As<IFontSubstitutionService>()},
            {typeof(IFileStorage), builder => builder.RegisterType<FileStorage>().As<IFileStorage>().SingleInstance()},
            {typeof(IFileCache), builder => builder.RegisterType<FileCache>().As<IFileCache>().As<ISerializableStorage>().SingleInstance()},
            {typeof(IFileCacheConfiguration), builder => builder.RegisterType<FileCacheConfiguration>().As<IFileCacheConfiguration>().SingleInstance()},
            {typeof(IRemoteImageLoader), builder =>
                {
                    // AsSelf together with the interface means resolving RemoteImageLoader
                    // directly or through IRemoteImageLoader returns the same single instance.
                    builder.RegisterType<RemoteImageLoader>().AsSelf().As<IRemoteImageLoader>().SingleInstance();
                }
            },
            {typeof(IImageLoader), builder => builder.RegisterType<ImageLoader>().AsSelf().As<IImageLoader>()},
            {typeof(IItemHandlerFactory), builder => builder.RegisterType<ItemHandlerFactory>().As<IItemHandlerFactory>()},
            {typeof(IStaticStorage), builder => builder.RegisterType<StaticStorage>().As<IStaticStorage>().SingleInstance()},
            {typeof(IWatermarkItemsBuilder), builder => builder.RegisterType<WatermarkItemsBuilder>().AsSelf().As<IWatermarkItemsBuilder>()},
            {typeof(ICanvasBuilder), builder => builder.RegisterType<CanvasBuilder>().AsSelf().As<ICanvasBuilder>()},
            {typeof(ITextRenderer), builder => builder.RegisterType<TextRenderer>().AsSelf().As<ITextRenderer>()},
            {typeof(IProductSerializer), builder => builder.RegisterType<ProductSerializer>().AsSelf().As<IProductSerializer>()},
            {typeof(IProductRenderer), builder => builder.RegisterType<ProductRenderer>().As<IProductRenderer>()},
            {typeof(IStateFileSerializer), builder => builder.RegisterType<StateFileSerializer>().As<IStateFileSerializer>()},
            {typeof(IColorSerializer), builder => builder.RegisterType<ColorSerializer>().As<IColorSerializer>()},
            {typeof(IGmColorSerializer), builder => builder.RegisterType<GmColorSerializer>().As<IGmColorSerializer>()},
            {typeof(JsonColorConverter), builder => builder.RegisterType<JsonColorConverter>().As<JsonColorConverter>()},
            {typeof(ProductJsonConverter), builder => builder.RegisterType<ProductJsonConverter>().As<ProductJsonConverter>()},
            {typeof(IItemsDataValidator), builder => builder.RegisterType<ItemsDataValidator>().As<IItemsDataValidator>().SingleInstance()},
            {typeof(ILogger), builder => builder.RegisterInstance<ILogger>(DotNetDebugLogger.Instance).As<ILogger>()},
            {typeof(IProductHandler), builder => builder.RegisterType<ProductHandler>().AsSelf().As<IProductHandler>() },
            {typeof(ITemplateConverter), builder => builder
                .RegisterType<TemplateConverter>().WithParameter("designImagesPath", null).As<ITemplateConverter>()},
            {typeof(IFrameConfigHandlerFactory), builder => builder
                .RegisterType<FrameConfigHandlerFactory>().As<IFrameConfigHandlerFactory>()},
            {typeof(IBarcodeGenerator), builder => builder.RegisterType<BarcodeGenerator>().AsSelf().As<IBarcodeGenerator>().SingleInstance()},
            {typeof(IBarcodeService), builder => builder.RegisterType<BarcodeService>().AsSelf().As<IBarcodeService>()},
            {typeof(IColorManagement), builder => builder.RegisterType<ColorManagement.ColorManagement>().AsSelf().As<IColorManagement>().SingleInstance()},
            {typeof(ITemplateConfigShortcutsService), builder => builder.RegisterType<EmptyTemplateConfigShortcutsService>().As<ITemplateConfigShortcutsService>().SingleInstance()},
            {typeof(ITemplateParser), builder => builder.RegisterType<TemplateParser>().AsSelf().As<ITemplateParser>().SingleInstance()},
            {typeof(VDP.IVdpProductBuilder), builder => builder.RegisterType<VDP.VdpProductBuilder>().As<VDP.IVdpProductBuilder>()},
            {typeof(IVdpDataSerializer), builder => builder.RegisterType<VdpDataSerializer>().As<IVdpDataSerializer>()},
            {typeof(VDP.IVdpService), builder => builder.RegisterType<VDP.VdpService>().As<VDP.IVdpService>()},
            {typeof(JsonSerializerSettings), builder => builder.Register(WebApiConfig.CreateJsonSerializerSettings).As<JsonSerializerSettings>().SingleInstance()},
            {typeof(ISurfaceHandler), builder => builder.RegisterType<SurfaceHandler>().As<ISurfaceHandler>()},
            {typeof(IVdpRenderer), builder => builder.RegisterType<VdpRenderer>().As<IVdpRenderer>()},
            {typeof(ISourceImageParamsReader), builder => builder.RegisterType<SourceImageParamsReader>().As<ISourceImageParamsReader>()},
            {typeof(IFileCacheImageParamsReader), builder => builder.RegisterType<FileCacheImageParamsReader>().As<IFileCacheImageParamsReader>().SingleInstance()},
            {typeof(ISvgReaderFactory), builder => builder.RegisterType<SvgReaderFactory>().As<ISvgReaderFactory>().SingleInstance()},
            {typeof(IGmColorConverter), builder => builder.RegisterType<GmColorConverter>().As<IGmColorConverter>().SingleInstance()},
            {typeof(IColorPreviewService), builder => builder.RegisterType<ColorPreviewService>().As<IColorPreviewService>().SingleInstance()},
            {typeof(IPdfParser), builder => builder.Register(DefaultPdfParserFactory.Create).As<IPdfParser>().SingleInstance()},
            {typeof(IFileRepairer), builder => builder.RegisterType<ImageColorProfileRepairer>().As<IFileRepairer>().SingleInstance()},
            {typeof(IColorPreviewCache), builder => builder.RegisterType<ColorPreviewCache>().As<IColorPreviewCache>().SingleInstance()},
            {typeof(IColorProfileStorage), builder => builder.Register(context => new LocalColorProfileStorage(context.Resolve<IConfiguration>().ColorProfilesDirectory)).As<IColorProfileStorage>().SingleInstance()},
            {typeof(RenderingColorSettingsFactory), builder => builder.RegisterType<RenderingColorSettingsFactory>().As<IRenderingColorSettingsFactory>().As<IPreviewColorSettingsFactory>().SingleInstance()},
            {typeof(IColorProfileManager), builder => builder.RegisterType<ColorProfileManager>().As<IColorProfileManager>().SingleInstance()},
            {typeof(ItemDataHandler), builder => builder.RegisterType<ItemDataHandler>().As<ItemDataHandler>()},
            {typeof(IPublicImagesProvider), builder => builder.RegisterType<LocalPublicImagesProvider>().As<IPublicImagesProvider>()},
            {typeof(IUserImagesProvider), builder => builder.RegisterType<LocalUserImagesProvider>().As<IUserImagesProvider>()},
            {typeof(IMetadataService), builder => builder.RegisterType<MetadataService>().As<IMetadataService>()},
            {typeof(ItemDataValidator), builder => builder.RegisterType<ItemDataValidator>()},
        };

        /// <summary>
        /// Only registers components on the builder and never builds it, so callers can add their
        /// own registrations before calling Build. Order matters: the main bindings run first, then
        /// controller registration, then additionalBindings. Autofac resolves a service to its last
        /// registration, so additionalBindings override both of the earlier steps.
        /// </summary>
        public static void Setup(
            ContainerBuilder builder,
            TypeRegistrationOrderedDict bindings = null,
            IEnumerable<Assembly> controllerAssemblies = null,
            TypeRegistrationOrderedDict additionalBindings = null,
            bool registerViewerControler = true)
        {
            // A non-null bindings argument replaces the defaults entirely rather than merging with
            // them. A caller passing a custom table must therefore include every service the
            // resolved components depend on, or resolution fails at runtime.
            bindings = bindings ?? _defaultBindings;

            // Only the actions are used. The type keys serve just to identify entries in the
            // table, and the actions run in the table's enumeration order.
            foreach (var register in bindings.Select(p => p.Value))
                register(builder);

            // Collects the assemblies to scan for API controllers. It may stay empty if the viewer
            // assembly is excluded and no controller assemblies are given.
            var assemblies = new List<Assembly>();

            // Defaults to true, so callers opt out of the library's own controllers rather than
            // opting in.
            if (registerViewerControler)
            {
                // Adds the whole assembly containing ViewerController, so every controller type in
                // that assembly is registered, not just this one.
                assemblies.Add(Assembly.GetAssembly(typeof(ViewerController)));
            }

            // A null controller list is treated the same as an empty one and only skips this step.
            if (controllerAssemblies != null)
            {
                // If a passed assembly is also the viewer's assembly, it appears twice in the list
                // handed to the scanner.
                assemblies.AddRange(controllerAssemblies);
            }

            // The Web API integration scans these assemblies and registers their controller types
            // so the dependency resolver can construct them with injected services.
            builder.RegisterApiControllers(assemblies.ToArray());

            // Runs last so its entries take precedence over defaults or custom bindings that
            // register the same service.
            if (additionalBindings != null)
            {
                // Like the main bindings, only the registration actions run; the keys are ignored
                // here.
                foreach (var register in additionalBindings.Select(p => p.Value))
                    register(builder);
            }
        }

        /// <summary>
        /// Convenience entry point that always includes the viewer controller assembly, because
        /// registerViewerControler is left at its default. Callers that need to exclude it must
        /// call Setup on their own builder.
        /// </summary>
        public static IContainer Create(
            TypeRegistrationOrderedDict bindings = null,
            IEnumerable<Assembly> controllerAssemblies = null,
            TypeRegistrationOrderedDict additionalBindings = null)
        {
            // Each call starts a separate builder, so each returned container has its own
            // singleton instances.
            var builder = new ContainerBuilder();
            // Passes the three optional arguments through unchanged, so null means defaults or
            // nothing extra, exactly as in Setup.
            Setup(builder, bindings, controllerAssemblies, additionalBindings);
            // After Build the registrations are fixed, so any further registrations must go in
            // through the binding tables passed to this method.
            return builder.Build();
        }
    }
}
