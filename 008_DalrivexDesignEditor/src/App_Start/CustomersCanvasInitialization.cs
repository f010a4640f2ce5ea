using System;
using System.Linq;
using System.Web.Http;
using System.Web.Routing;
using Autofac;
using Autofac.Integration.WebApi;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Convert.TemplateStorage;
using Dalrivex.DesignAtoms.Data;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.Services;
using Dalrivex.DesignEditor.App_Start;
using Dalrivex.DesignEditor.Code;
using Dalrivex.DesignEditor.Code.Configuration;
using Dalrivex.DesignEditor.Code.Services;
using Dalrivex.DesignEditor.ServiceFactory;
using NLog;

namespace Dalrivex.DesignEditor
{
    /// <summary>
    /// Starts the editor: builds the container from the design core's default bindings and the
    /// editor's own (Global.DefaultDependecies, which win), registers the Web API controllers (the
    /// init controller through its factory), the container action filters and the message bus, then configures Web API, maps the editor
    /// page's routes and starts the background services.
    /// </summary>
    public static class CustomersCanvasInitialization
    {
        private static readonly NLog.Logger _logger = LogManager.GetLogger("Startup");

        /// <summary>
        /// Called first by Application_Start; returns the container it built and made current.
        /// </summary>
        public static IContainer Load()
        {
            _logger.InfoExt($"{nameof(CustomersCanvasInitialization)}.{nameof(Load)} start");

            var container = BuildContainer(GlobalConfiguration.Configuration, new SpConfiguration("~/Resources"));
            Injector.CurrentFactory = () => container;

            GlobalConfiguration.Configure(WebApiConfig.GetRegisterAction(container));
            RegisterPageRoutes(RouteTable.Routes);
            StartServices(container);

            _logger.InfoExt($"{nameof(CustomersCanvasInitialization)}.{nameof(Load)} end");
            return container;
        }

        /// <summary>
        /// The editor's container: the core's defaults, the editor's registrations over them, the
        /// configuration, the controllers of this assembly and the filter provider for the given
        /// Web API configuration, and the message bus when it is configured.
        /// </summary>
        public static IContainer BuildContainer(HttpConfiguration httpConfiguration, ISpConfiguration spConfiguration)
        {
            var builder = new ContainerBuilder();

            var editorBindings = new TypeRegistrationOrderedDict();
            foreach (var binding in Global.DefaultDependecies)
            {
                editorBindings[binding.Key] = binding.Value;
            }
            editorBindings[typeof(ISpConfiguration)] = b => b.RegisterInstance(spConfiguration).As<ISpConfiguration>();

            DefaultInjectorFactory.Setup(builder, null, new[] { typeof(CustomersCanvasInitialization).Assembly }, editorBindings);
            // The init controller is also a service of singletons (rendering, product definitions),
            // so it is built by its factory for each dependency rather than once per request.
            builder.Register(c => EditorInitControllerFactory.Create(c.Resolve<ILifetimeScope>(), c.Resolve<ITemplateStorage>()))
                .AsSelf();
            builder.RegisterWebApiFilterProvider(httpConfiguration);
            MassTransitConfig.ConfigureMessageBus(builder, spConfiguration, _logger);

            return builder.Build();
        }

        /// <summary>
        /// The editor page: the site root shows the standalone editor, Pages/{pageName} one of the
        /// editor's pages (iframe, parameterizediframe, standalone) and Examples/{exampleName} an
        /// example.
        /// </summary>
        public static void RegisterPageRoutes(RouteCollection routes)
        {
            const string editorPage = "~/Resources/SPEditor/Pages/EditorPage.aspx";
            routes.MapPageRoute("EditorPage", "", editorPage, false, new RouteValueDictionary { { "pageName", "standalone" } });
            routes.MapPageRoute("EditorPages", "Pages/{pageName}", editorPage);
            routes.MapPageRoute("EditorExamples", "Examples/{exampleName}", editorPage);
        }

        /// <summary>
        /// Starts the font loading that AwaitInitializationActionFilter waits for, creates or upgrades
        /// the token database before the token service is first used, then starts the token database
        /// update, the log clean-up and the licence check.
        /// </summary>
        private static void StartServices(IContainer container)
        {
            var fontService = container.Resolve<IFontService>();
            fontService.InitializeAsync().ContinueWith(
                t => _logger.ErrorExt(t.Exception, "Font service initialization failed"),
                System.Threading.Tasks.TaskContinuationOptions.OnlyOnFaulted);

            CcDbContext.Initialize();
            container.Resolve<UpdateAuthDbService>().Init();
            container.Resolve<CleanUpLogsService>().Init();
            container.Resolve<LicenseService>().Init();
        }
    }
}
