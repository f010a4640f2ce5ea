/*
 * Builds an EditorInitController by hand instead of through the container, so that a caller-chosen
 * template storage is used. Most dependencies come from the given lifetime scope. The template
 * converter and the surface validator are constructed here with templateStorage. A
 * ProductCachingService is also built here and wired to that same validator. The one validator
 * instance is then shared by the caching service and the controller, so both check templates
 * against the same storage. The scope itself is passed to the controller too, which lets it
 * resolve further services from that scope.
 */
using Dalrivex.DesignEditor.Code;
using Dalrivex.DesignEditor.Code.Configuration;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignEditor.Code.Controllers;
using Dalrivex.DesignEditor.Code.StateManagement;
using Dalrivex.DesignEditor.Code.Services;
using Autofac;
using Dalrivex.DesignAtoms.Canvas;
using Dalrivex.DesignAtoms.Canvas.ItemHandlers;
using Dalrivex.DesignAtoms.Convert;
using Dalrivex.DesignAtoms.Convert.TemplateStorage;
using Dalrivex.DesignEditor.Code.Convert;
using Dalrivex.DesignEditor.Code.ProductCachingService;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.Common.Caching;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Rendering;
using Dalrivex.DesignAtoms.Serialization;
using Dalrivex.DesignAtoms.Serialization.Json;
using Dalrivex.DesignAtoms.Services;
using Dalrivex.DesignAtoms.Services.Logger;
using Dalrivex.DesignAtoms.Services.Statistics;
using Dalrivex.DesignAtoms.Storage.FileCache;

namespace Dalrivex.DesignEditor.ServiceFactory
{
    public static class EditorInitControllerFactory
    {
        public static EditorInitController Create(ILifetimeScope scope, ITemplateStorage templateStorage)
        {
            // Every converter dependency comes from the scope except templateStorage. This makes
            // template conversion read from the storage given to Create rather than from any
            // registered one.
            var surfaceTemplateConverter = new TemplateConverter(scope.Resolve<IFontSubstitutionService>(),
                scope.Resolve<IFontService>(), scope.Resolve<IConfiguration>(), scope.Resolve<IFileCache>(),
                scope.Resolve<Dalrivex.DesignAtoms.ColorManagement.IColorManagement>(), scope.Resolve<IMergeUtil>(),
                scope.Resolve<IImageLoader>(), scope.Resolve<IFrameConfigHandlerFactory>(),
                scope.Resolve<IItemHandlerFactory>(), scope.Resolve<Dalrivex.DesignAtoms.Serialization.Json.Product.JsonColorConverter>(), templateStorage,
                scope.Resolve<ISourceImageParamsReader>(), scope.Resolve<IFileCacheImageParamsReader>(),
                scope.Resolve<Dalrivex.DesignAtoms.ColorManagement.IGmColorConverter>(), scope.Resolve<Dalrivex.DesignAtoms.Convert.Pdf.IPdfParser>());

            // A single validator is built here and passed twice below: once into
            // ProductCachingService and once to the controller.
            var surfaceValidator = new SurfaceTemplateValidator(templateStorage, scope.Resolve<IStateStorageFactory>(),
                scope.Resolve<IExternalStateStorage>(), scope.Resolve<ISpConfiguration>());

            // Arguments are positional and many share the same interface types, so any change to
            // the EditorInitController constructor must keep this order. Several services, such as
            // IFontService, IConfiguration and IFileCache, are resolved more than once. Whether
            // those calls return the same instance depends on how each one is registered.
            return new EditorInitController(
                new Code.ProductCachingService.ProductCachingService(scope.Resolve<ProductJsonConverter>(),
                    scope.Resolve<ITemplateConfigShortcutsService>(), scope.Resolve<IFileCache>(),
                    scope.Resolve<IConfiguration>(), scope.Resolve<ISpConfiguration>(),
                    scope.Resolve<IFontService>(), surfaceValidator),
                scope.Resolve<IFontService>(),
                scope.Resolve<IClientConfigJsonService>(),
                scope.Resolve<IStatesService>(),
                scope.Resolve<ProductJsonConverter>(),
                scope.Resolve<IFontSubstitutionService>(),
                scope.Resolve<ITokenService>(),
                scope.Resolve<ISpConfiguration>(),
                scope.Resolve<IConfiguration>(),
                scope.Resolve<Dalrivex.DesignAtoms.ColorManagement.IColorManagement>(),
                scope.Resolve<ILogger>(),
                scope.Resolve<IMergeUtil>(),
                scope,
                scope.Resolve<IProductHandler>(),
                scope.Resolve<IProductRenderer>(),
                scope.Resolve<IItemHandlerFactory>(),
                scope.Resolve<ColorConverter>(),
                scope.Resolve<IImageLoader>(),
                scope.Resolve<UserInfoService>(),
                scope.Resolve<WebApiExceptionHandler>(),
                scope.Resolve<IFileCache>(),
                surfaceTemplateConverter,
                surfaceValidator,
                scope.Resolve<IRequestCounterService>(),
                scope.Resolve<IMemoryCachingService>());
        }
    }
}
