using Autofac;
using Newtonsoft.Json;

namespace Dalrivex.DesignEditor.App_Start.ServiceFactory
{
    public class JsonSerializerSettingsFactory
    {
        /// <summary>
        ///  Creates serialization setting for (de)serializing any JSON output where there is a need for specific serialization settings
        ///  serialization settings are completely identical to the ones used in the Web API endpoint controllers
        /// </summary>
        public static JsonSerializerSettings Create(IComponentContext context)
        {
            // The converters depend on configuration, file cache, color management, image loader,
            // font service and the lifetime scope, so all of them must be registered in the
            // container before this factory runs.
            var configuration = context.Resolve<DesignAtoms.Configuration.IConfiguration>();
            var fileCache = context.Resolve<DesignAtoms.Storage.FileCache.IFileCache>();
            var colorManagement = context.Resolve<DesignAtoms.ColorManagement.IColorManagement>();
            var imageLoader = context.Resolve<DesignAtoms.Canvas.IImageLoader>();
            var lifetimeScope = context.Resolve<ILifetimeScope>();
            var fontService = context.Resolve<DesignAtoms.Services.IFontService>();
            var converters = DesignAtoms.Configuration.WebApiConfig.GetConverters(configuration, fileCache, imageLoader, fontService, colorManagement, lifetimeScope);
            // Ignoring reference loops keeps cyclic object graphs from failing serialization; the
            // camel case resolver keeps property names matching what the Web API controllers emit.
            var settings = new JsonSerializerSettings
            {
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                ContractResolver = new DesignAtoms.Serialization.Json.CcCamelCaseNamesContractResolver(context as IContainer),
                Converters = converters
            };

            return settings;
        }
    }
}
