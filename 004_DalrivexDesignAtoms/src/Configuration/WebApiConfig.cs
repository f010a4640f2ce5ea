/*
 * Wires ASP.NET Web API to an Autofac container. Register swaps in a custom body model validator,
 * optionally maps attribute routes, adds two conventional routes, installs JSON settings built
 * from the container and sets Autofac as the dependency resolver. CreateJsonSerializerSettings
 * resolves the services that GetConverters needs and assembles the shared converter list. The
 * container must already hold registrations for every service resolved here, or Register fails
 * while building the serializer settings.
 */
using System;
using System.Web.Http;
using System.Web.Http.Validation;
using Dalrivex.DesignAtoms.Serialization;
using Dalrivex.DesignAtoms.Serialization.Json;
using Autofac;
using Newtonsoft.Json;
using Dalrivex.DesignAtoms.Model;
using Newtonsoft.Json.Converters;
using Dalrivex.DesignAtoms.Canvas;
using Dalrivex.DesignAtoms.Common.Interfaces;
using Dalrivex.DesignAtoms.Storage;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.DesignAtoms.Serialization.Json.Product;
using Dalrivex.DesignAtoms.Services;
using Autofac.Integration.WebApi;
using Dalrivex.DesignAtoms.ColorManagement;
using System.Net.Http.Formatting;

namespace Dalrivex.DesignAtoms.Configuration
{
	public class WebApiConfig
	{
		public static void Register(HttpConfiguration config, IContainer injector, bool enableMappingAttributeRoutes = true)
		{
			// After this replacement, request bodies bound by Web API are validated by
			// CustomBodyModelValidator instead of the default validator.
			config.Services.Replace(typeof(IBodyModelValidator), new CustomBodyModelValidator());

			if (enableMappingAttributeRoutes)
				config.MapHttpAttributeRoutes();

			ConfigureControllersRouting(config);

			config.Formatters.JsonFormatter.SerializerSettings = CreateJsonSerializerSettings(injector);
			// Controllers are then created from the same container that supplied the serializer
			// settings.
			config.DependencyResolver = new AutofacWebApiDependencyResolver(injector);
		}
        
		public static JsonSerializerSettings CreateJsonSerializerSettings(IComponentContext context)
		{
			return new JsonSerializerSettings
			{
				//By default we do not want to fail on circular references, because in some cases it is impossible to 
				//restore proper order and to resolve references.
				ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
				ContractResolver = new CcCamelCaseNamesContractResolver(context as IContainer),
				Converters = GetConverters(
					context.Resolve<IConfiguration>(),
					context.Resolve<IFileCache>(),
					context.Resolve<IImageLoader>(),
					context.Resolve<IFontService>(),
					context.Resolve<IColorManagement>(),
					context.Resolve<ILifetimeScope>())
			};
		}

		public static void ConfigureControllersRouting(HttpConfiguration config)
		{
			// Example: "api/rendering/Render" reaches action Render on the Rendering controller,
			// and because {action} has no default, a bare "api/ccviewer" does not match.
			config.Routes.MapHttpRoute("Canvas Viewer API", "api/ccviewer/{action}", new { controller = "Viewer" });
			config.Routes.MapHttpRoute("Canvas Rendering API", "api/rendering/{action}", new { controller = "Rendering" });
		}

		public static JsonConverter[] GetConverters(IConfiguration configuration, IFileCache fileCache, IImageLoader imageLoader, IFontService fontService, IColorManagement colorManagement, ILifetimeScope scope)
		{
			// The SVG reader factory is resolved from the scope instead of being passed in, and
			// among these converters only ImageSourceConverter receives it.
			var svgReaderFactory = scope.Resolve<Common.Interfaces.ISvgReaderFactory>();
			// Both storages stay null and are passed to every converter that takes one, and
			// ImageSourceConverter also receives false for its last argument.
			ISerializableStorage signatureStorage = null;
			ISerializableStorage cmykStorage = null;
			// Json.NET checks these converters in list order and uses the first whose CanConvert
			// accepts the type, so moving an entry can change which converter handles a type.
			return new JsonConverter[]
			{
				new EdgeSizeConverter(),
				new EffectConverter(configuration.SepiaAlgorithm),
				new RectangleFConverter(),
				new PathConverter(),
				new MatrixConverter(),
				new ImageSourceConverter(fileCache, imageLoader, fontService, svgReaderFactory, signatureStorage, cmykStorage, false),
				new PlaceholderItemConverter(),
				new ShapeItemConverter(scope, signatureStorage, cmykStorage),
				new ItemConverter(scope),
				new SurfaceConverter(),
				new PrintAreaUpgradeConverter(),
				new ProofImageRenderingConverter(scope),
				new JsonColorConverter(new ColorSerializer(), new GmColorSerializer(fileCache, colorManagement, signatureStorage, cmykStorage)),
				new Serialization.Json.ColorConverter(fileCache, colorManagement),
				new MarginConverter(),
				new SafetyLineUpgradeConverter(),
				new BasePermissionsConverter(),
				new GroupItemsConverter(),
				new ClipartItemsConverter(),
				new LayoutItemConverter(),
				new ViolationSettingsConverter(),
				new ParagraphSettingsConverter(),
				new OpenTypeFeatureConverter()
			};
		}
	}
}
