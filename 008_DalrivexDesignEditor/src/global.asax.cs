/*
 * Runs the ASP.NET application's startup and lifetime hooks and keeps an ordered table of
 * dependency-injection registrations. The static constructor fills DefaultDependecies, a
 * TypeRegistrationOrderedDict whose entries each map a service type to an action that registers an
 * implementation on an Autofac ContainerBuilder, and then gets the startup logger.
 * Application_Start obtains the built container from the Load call, writes a startup entry to the
 * Windows event log when it can, adds a telemetry initializer, and only then publishes the
 * container through the static provider that Autofac's web integration reads via
 * IContainerProviderAccessor. Per-request and per-session hooks switch listed API routes to
 * required session state and delete demo-mode user directories when a session ends.
 * Application_End flushes the request counter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Web;
using System.Web.Http;
using System.Net.Http;
using Dalrivex.DesignAtoms;
using Dalrivex.DesignAtoms.Canvas;
using Dalrivex.DesignAtoms.Canvas.ItemHandlers;
using Dalrivex.DesignAtoms.Common;
using Dalrivex.DesignAtoms.Common.Caching;
using Dalrivex.DesignAtoms.Common.Interfaces;
using Dalrivex.DesignAtoms.Common.Threading;
using Dalrivex.DesignAtoms.Configuration;
using Dalrivex.DesignAtoms.Convert;
using Dalrivex.DesignAtoms.Convert.TemplateStorage;
using Dalrivex.DesignAtoms.Data;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignAtoms.Model;
using Dalrivex.DesignAtoms.Model.Utils;
using Dalrivex.DesignAtoms.Rendering;
using Dalrivex.DesignAtoms.Serialization;
using Dalrivex.DesignAtoms.Serialization.Json;
using Dalrivex.DesignAtoms.Services;
using Dalrivex.DesignAtoms.Services.Logger;
using Dalrivex.DesignAtoms.Services.RemoteImageLoader;
using Dalrivex.DesignAtoms.Services.Statistics;
using Dalrivex.DesignAtoms.StorageServices.AssetStorage.Interfaces;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.DesignAtoms.Storage.FileStorage;
using Dalrivex.DesignAtoms.Storage.StaticStorage;
using Dalrivex.DesignAtoms.Validators;
using Dalrivex.DesignAtoms.VDP;
using Dalrivex.DesignEditor.App_Start.ServiceFactory;
using Dalrivex.DesignEditor.Code;
using Dalrivex.DesignEditor.Code.Configuration;
using Dalrivex.DesignEditor.Code.Configuration.Environment;
using Dalrivex.DesignEditor.Code.Controllers;
using Dalrivex.DesignEditor.Code.Convert;
using Dalrivex.DesignEditor.Code.Filters;
using Dalrivex.DesignEditor.Code.ImagePicker;
using Dalrivex.DesignEditor.Code.Logger;
using Dalrivex.DesignEditor.Code.Serialization;
using Dalrivex.DesignEditor.Code.Services;
using Dalrivex.DesignEditor.Code.Services.PublicGallery;
using Dalrivex.DesignEditor.Code.StateManagement;
using Dalrivex.DesignEditor.Code.StateManagement.Operation;
using static Dalrivex.DesignEditor.Code.StateManagement.TempStateStorage;
using Dalrivex.DesignEditor.ServiceFactory;
using Dalrivex.DesignEditor.Services.LocalGallery;
using Autofac;
using Autofac.Integration.WebApi;
using Autofac.Integration.Web;
using Dalrivex.DesignAtoms.StorageServices.Notification;
using Newtonsoft.Json;
using Dalrivex.GraphicsMill;
using CustomInitializer.Telemetry;
using Microsoft.ApplicationInsights.Extensibility;
using IColorManagement = Dalrivex.DesignAtoms.ColorManagement.IColorManagement;
using IVdpService = Dalrivex.DesignAtoms.VDP.IVdpService;
using IVdpProductBuilder = Dalrivex.DesignAtoms.VDP.IVdpProductBuilder;
using VdpService = Dalrivex.DesignAtoms.VDP.VdpService;
using VdpProductBuilder = Dalrivex.DesignAtoms.VDP.VdpProductBuilder;

namespace Dalrivex.DesignEditor
{
    /// <summary>
    /// Implements IContainerProviderAccessor so Autofac's ASP.NET integration can ask the
    /// application object for the container provider. The ContainerProvider property at the bottom
    /// hands out the static field that Application_Start sets.
    /// </summary>
    public class Global : System.Web.HttpApplication, IContainerProviderAccessor
    {
        /// <summary>
        /// Static because ASP.NET creates a pool of HttpApplication instances while
        /// Application_Start runs only once per application domain; an instance field would be set
        /// on just one of them. It stays null until Application_Start has finished every step
        /// before its last line.
        /// </summary>
        private static IContainerProvider _containerProvider;

        /// <summary>
        /// Maps a service type to its registration action and remembers insertion order, which
        /// Dictionary&lt;,&gt; does not promise. Enumeration yields entries in the order they were
        /// added, so actions replayed from it reach the ContainerBuilder in a predictable order.
        /// Keys are unique: the pair or key/value Add throws on an existing key, while the indexer
        /// setter and Merge replace an entry, in place and at the end respectively.
        /// </summary>
        public class TypeRegistrationOrderedDict : IDictionary<Type, Action<ContainerBuilder>>
        {
            /// <summary>
            /// Non-generic store that holds the Type keys and Action&lt;ContainerBuilder&gt; values
            /// as object. The typed Add overloads and the indexer setter are the only ways in, so
            /// the casts every reading member performs on the way out match what was stored.
            /// </summary>
            private readonly System.Collections.Specialized.OrderedDictionary _internalDict
                = new System.Collections.Specialized.OrderedDictionary();

            #region EnumeratorWrapper class

            /// <summary>
            /// Adapts the non-generic enumerator of OrderedDictionary, which yields DictionaryEntry
            /// values, to the generic KeyValuePair form that IDictionary&lt;,&gt; requires. It
            /// forwards MoveNext and Reset unchanged and only converts the current entry when it is
            /// read.
            /// </summary>
            private class EnumeratorWrapper : IEnumerator<KeyValuePair<Type, Action<ContainerBuilder>>>
            {
                private readonly System.Collections.IDictionaryEnumerator _internalEnumerator;

                public EnumeratorWrapper(System.Collections.IDictionaryEnumerator internalEnumerator)
                {
                    _internalEnumerator = internalEnumerator;
                }

                /// <summary>
                /// IDictionaryEnumerator does not extend IDisposable, so there is nothing to pass
                /// this call on to.
                /// </summary>
                public void Dispose()
                {
                }

                public bool MoveNext()
                {
                    return _internalEnumerator.MoveNext();
                }

                public void Reset()
                {
                    // Forwards to the wrapped enumerator, so after Reset the next MoveNext starts
                    // again at the first inserted entry.
                    _internalEnumerator.Reset();
                }

                public KeyValuePair<Type, Action<ContainerBuilder>> Current
                {
                    get
                    {
                        // Builds a fresh pair on every read by casting the entry's key and value.
                        // Both casts succeed because only Type keys and Action<ContainerBuilder>
                        // values, or null values, are ever stored; casting a null value gives a
                        // null action.
                        return new KeyValuePair<Type, Action<ContainerBuilder>>((Type)_internalEnumerator.Key, (Action<ContainerBuilder>)_internalEnumerator.Value);
                    }
                }

                /// <summary>
                /// The non-generic view returns the boxed KeyValuePair rather than a
                /// DictionaryEntry, so code enumerating through plain IEnumerable sees the same
                /// shape as generic callers.
                /// </summary>
                object System.Collections.IEnumerator.Current
                {
                    get
                    {
                        return this.Current;
                    }
                }
            }

            #endregion

            #region IEnumerable<KeyValuePair<Type,Action<ContainerBuilder>>> Members

            public IEnumerator<KeyValuePair<Type, Action<ContainerBuilder>>> GetEnumerator()
            {
                // Creates a new wrapped enumerator over the ordered store on each call, so entries
                // come back in insertion order; CopyTo and Merge both depend on that order.
                return new EnumeratorWrapper(_internalDict.GetEnumerator());
            }

            #endregion

            #region IEnumerable Members

            IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                // The non-generic enumeration shares the generic one, so both follow insertion
                // order and yield KeyValuePair items.
                return this.GetEnumerator();
            }
            #endregion

            #region ICollection<KeyValuePair<Type,Action<ContainerBuilder>>> Members

            public void Add(KeyValuePair<Type, Action<ContainerBuilder>> item)
            {
                // Appends the pair at the end of the order. OrderedDictionary raises
                // ArgumentException when the key is already present, so this Add never overwrites
                // an existing registration.
                _internalDict.Add(item.Key, item.Value);
            }

            public void Clear()
            {
                _internalDict.Clear();
            }

            public bool Contains(KeyValuePair<Type, Action<ContainerBuilder>> item)
            {
                // A pair counts only when its key exists and the stored delegate equals the given
                // one. Delegates are equal when they have the same target and method list, so a
                // separately created lambda with the same body is not guaranteed to match.
                return _internalDict.Contains(item.Key) && Equals(_internalDict[item.Key], item.Value);
            }

            public void CopyTo(KeyValuePair<Type, Action<ContainerBuilder>>[] array, int arrayIndex)
            {
                // Writes pairs in insertion order from arrayIndex with no size check beforehand:
                // an array too short for Count items raises IndexOutOfRangeException after the
                // earlier slots were already filled. An empty dictionary writes nothing, so then
                // even a null array is left untouched.
                foreach (var item in this)
                {
                    array[arrayIndex++] = item;
                }
            }

            public bool Remove(KeyValuePair<Type, Action<ContainerBuilder>> item)
            {
                // Removes only when both the key and the delegate match through Contains; a key
                // that exists with a different action is left in place and false is returned.
                if (!Contains(item))
                {
                    return false;
                }
                _internalDict.Remove(item.Key);
                return true;
            }

            public int Count
            {
                get { return _internalDict.Count; }
            }

            public bool IsReadOnly
            {
                // Mirrors the inner OrderedDictionary, which is created writable here and never
                // wrapped, so this reports false.
                get { return _internalDict.IsReadOnly; }
            }

            #endregion

            #region IDictionary<Type,Action<ContainerBuilder>> Members

            public bool ContainsKey(Type key)
            {
                // OrderedDictionary.Contains checks keys only, so the stored action plays no part
                // here, unlike the pair-wise Contains above.
                return _internalDict.Contains(key);
            }

            public void Add(Type key, Action<ContainerBuilder> value)
            {
                // Appends at the end of the order; a duplicate key raises ArgumentException, which
                // is why Merge removes an existing key before adding it again.
                _internalDict.Add(key, value);
            }

            public bool Remove(Type key)
            {
                _internalDict.Remove(key);
                return true;
            }

            public bool TryGetValue(Type key, out Action<ContainerBuilder> value)
            {
                // Checks for the key first and reads it only on a hit; on a miss the out value is
                // null and the result is false, matching the usual TryGetValue contract.
                if (_internalDict.Contains(key))
                {
                    value = (Action<ContainerBuilder>)_internalDict[key];
                    return true;
                }
                value = null;
                return false;
            }

            public Action<ContainerBuilder> this[Type key]
            {
                get
                {
                    // Unlike Dictionary<,>, the OrderedDictionary getter returns null for a
                    // missing key instead of throwing, so looking up an unregistered type yields a
                    // null action rather than KeyNotFoundException.
                    return (Action<ContainerBuilder>)_internalDict[key];
                }
                set
                {
                    // Setting an existing key replaces its action and keeps its position; setting
                    // a new key appends it at the end. Merge instead moves a replaced key to the
                    // end of the order.
                    _internalDict[key] = value;
                }
            }

            public ICollection<Type> Keys
            {
                // Copies the keys into a new list in insertion order. The list is a snapshot:
                // editing it leaves the dictionary unchanged, and later changes to the dictionary
                // do not show in it.
                get { return _internalDict.Keys.Cast<Type>().ToList(); }
            }

            public ICollection<Action<ContainerBuilder>> Values
            {
                // Same snapshot behaviour as Keys; the actions come back in insertion order,
                // position for position with the keys.
                get { return _internalDict.Values.Cast<Action<ContainerBuilder>>().ToList(); }
            }

            #endregion

            /// <summary>
            /// Merge dictionaries. Remove dublicate keys.
            /// </summary>
            public TypeRegistrationOrderedDict Merge(TypeRegistrationOrderedDict other)
            {
                // Builds a new dictionary and only reads both inputs, so neither is changed.
                // Entries of this come first, then those of other; on a repeated key the earlier
                // entry is dropped and the later one appended, so other's action wins and takes
                // the later position. Example: this = {A, B}, other = {B, C} gives A, B with
                // other's action, C; this = {A, B, C}, other = {A} gives B, C, A.
                var left = new TypeRegistrationOrderedDict();
                // Concat keeps both sequences in their insertion order, and it raises
                // ArgumentNullException when other is null.
                foreach (var item in this.Concat(other))
                {
                    // Removing first avoids the ArgumentException that Add raises on a duplicate
                    // key, and it is what moves the surviving entry to the end instead of keeping
                    // the old position.
                    if (left.ContainsKey(item.Key))
                    {
                        left.Remove(item.Key);
                    }
                    left.Add(item);
                }
                return left;
            }
        }

        /// <summary>
        /// Built once by the static constructor. It is public and assignable, so code elsewhere can
        /// read, extend, replace or Merge it before the actions are applied. Each action performs
        /// its registration only when given a ContainerBuilder. Where an entry chains AsSelf with
        /// an interface, as for ImageLoader, ProductHandler or ProtectableFileStorage, both service
        /// types resolve to the same single instance. LongRequestActionFilter is attached through
        /// Autofac's Web API integration to actions of every controller derived from ApiController.
        /// </summary>
        public static TypeRegistrationOrderedDict DefaultDependecies;

        /// <summary>
        /// Static readonly, so it can be assigned only in the static constructor, which does so
        /// after NlogConfig.ForceLogging has run for the same "Startup" name.
        /// </summary>
        private static readonly NLog.Logger _logger;

        /// <summary>
        /// Runs once per application domain, before any member of Global is first used, so the
        /// table and the logger exist before Application_Start runs. An exception thrown here
        /// surfaces as TypeInitializationException on every later use of Global.
        /// </summary>
        static Global()
        {
            // Each action only records a registration; nothing is constructed until the container
            // resolves it, so an entry may depend on services listed further down, as IFontService
            // does on the design IConfiguration. Entries ending in SingleInstance share one
            // instance per container; the rest use Autofac's default of a new instance per
            // resolve, as with ITemplateConverter, the VDP services and the state serializers.
            // Each new TemplateConverter resolves its fifteen services again, receiving the shared
            // singletons but its own IFontSubstitutionService. The two IConfiguration interfaces
            // come from different namespaces, so they are separate keys and both are registered.
            DefaultDependecies = new TypeRegistrationOrderedDict
                                                      {
                                                          {
                                                              typeof (IMd5Util),
                                                              builder => builder.RegisterType<Md5Utils>().As<IMd5Util>().SingleInstance()
                                                          },
                                                          {
                                                              typeof (IEnvironment),
                                                              builder => builder.RegisterType<Code.Configuration.Environment.Environment>().As<IEnvironment>().SingleInstance()
                                                          },
                                                          {
                                                              typeof (ILogger),
                                                              builder => builder.RegisterType<CcLogger>().As<ILogger>().SingleInstance()
                                                          },
                                                          {
                                                              typeof (IPersistentTokenStorage),
                                                              builder => builder.RegisterType<DbPersistentTokenStorage>().As<IPersistentTokenStorage>().SingleInstance()
                                                          },
                                                          {
                                                              typeof (ITokenService),
                                                              builder => builder.Register<ITokenService>((cfx) => 
                                                                {
                                                                    // Creates a database context only to inspect the
                                                                    // type of its connection. Because ITokenService is
                                                                    // SingleInstance, this check runs once, on first
                                                                    // resolution, and its outcome holds for the lifetime
                                                                    // of the container.
                                                                    var cfg = new CcDbContext().Database.Connection;
                                                                    // A SQLite connection selects MemoryTokenService,
                                                                    // which is given the resolved
                                                                    // IPersistentTokenStorage (the single
                                                                    // DbPersistentTokenStorage registered above); any
                                                                    // other connection type selects DbTokenService,
                                                                    // built here with no arguments.
                                                                    return (cfg is System.Data.SQLite.SQLiteConnection) ? (ITokenService) new MemoryTokenService(cfx.Resolve<IPersistentTokenStorage>()) : (ITokenService) new DbTokenService();
                                                                })
                                                                .As<ITokenService>().SingleInstance()
                                                          },
                                                          {
                                                              typeof (IImageLoader),
                                                              builder => builder.RegisterType<ImageLoader>().AsSelf().As<IImageLoader>().SingleInstance()
                                                          },
                                                          {
                                                              typeof (IMemoryCachingService),
                                                              builder => builder.RegisterType<MemoryCachingService>().As<IMemoryCachingService>().SingleInstance()
                                                          },
                                                          {
                                                              typeof(IFileCache),
                                                              builder => builder.RegisterType<FileCache>().As<IFileCache>().SingleInstance()
                                                          },
                                                          {
                                                              typeof(ProtectableFileStorage),
                                                              builder => builder.Register(ctx =>
                                                              {
                                                                  // The storage is a single instance, so this factory
                                                                  // runs once and resolves IApplicationEnvironment,
                                                                  // itself registered without SingleInstance, only at
                                                                  // that moment.
                                                                  var applicationEnvironment =
                                                                      ctx.Resolve<IApplicationEnvironment>();

                                                                  // The one object created here answers both the
                                                                  // ProtectableFileStorage and IFileStorage service
                                                                  // types, because the factory is registered AsSelf
                                                                  // and As<IFileStorage> together under
                                                                  // SingleInstance.
                                                                  return new ProtectableFileStorage(null, applicationEnvironment, true);
                                                              })
                                                              .AsSelf()
                                                              .As<IFileStorage>()
                                                              .SingleInstance()
                                                          },
                                                          {
                                                              typeof (Code.ProductCachingService.IProductCachingService),
                                                              builder => builder.RegisterType<Code.ProductCachingService.ProductCachingService>().As<Code.ProductCachingService.IProductCachingService>().SingleInstance()
                                                          },
                                                          {
                                                              typeof (Dalrivex.DesignAtoms.StorageServices.Configuration.IConfiguration),
                                                              builder => builder.RegisterType<Dalrivex.DesignAtoms.StorageServices.Configuration.AppSettingsConfiguration>().As<Dalrivex.DesignAtoms.StorageServices.Configuration.IConfiguration>().SingleInstance()
                                                          },
                                                          {
                                                              typeof (IAssetStorageService),
                                                              builder => builder.Register<IAssetStorageService>(AssetStorageServiceFactory.Create).As<IAssetStorageService>().SingleInstance()
                                                          },
                                                          {
                                                              typeof (INotificationService),
                                                              builder => builder.Register<INotificationService>(NotificationServiceFactory.Create).As<INotificationService>().SingleInstance()
                                                          },
                                                          {
                                                              typeof (IFontStorage),
                                                              builder => builder.Register<IFontStorage>(FontStorageFactory.Create).As<IFontStorage>().SingleInstance()
                                                          },
                                                          {
                                                              typeof (IFontService),
                                                              builder => builder.Register(ctx =>
                                                                                          {
                                                                                              // Resolves the design IConfiguration, whose entry
                                                                                              // comes further down; resolution happens at run
                                                                                              // time, so the order of entries does not matter for
                                                                                              // this dependency.
                                                                                              var configuration = ctx.Resolve<Dalrivex.DesignAtoms.Configuration.IConfiguration>();
                                                                                              var fontStorage = ctx.Resolve<IFontStorage>();
                                                                                              // IFontService is SingleInstance, so this factory
                                                                                              // runs once and the FontService it builds keeps the
                                                                                              // configuration and font storage resolved here, both
                                                                                              // of which are single instances too.
                                                                                              return new FontService(configuration, fontStorage);
                                                                                          })
                                                                                .As<IFontService>()
                                                                                .SingleInstance()
                                                          },
                                                          {
                                                              typeof (ITemplateStorage),
                                                              builder => builder.Register(TemplateStorageFactory.Create)
                                                                                .As<ITemplateStorage>()
                                                                                .SingleInstance()
                                                          },
                                                          {
                                                              typeof (IUserImagesProvider),
                                                              builder => builder.Register(UserImagesProviderFactory.Create)
                                                                                .As<IUserImagesProvider>()
                                                                                .SingleInstance()
                                                          },
                                                          {
                                                              typeof (ISurfaceTemplateValidator),
                                                              builder => builder.RegisterType<SurfaceTemplateValidator>().As<ISurfaceTemplateValidator>().SingleInstance() },
                                                          {
                                                              typeof (IMetaDataCache),
                                                              builder =>
                                                              {
                                                                  // Cache is the IMetaDataCache implementation;
                                                                  // Session_End resolves this service type to delete
                                                                  // demo user directories, and the ICategoriesManager
                                                                  // factory passes it to CategoriesManager.
                                                                  builder.RegisterType<Cache>().As<IMetaDataCache>().SingleInstance();
                                                              }
                                                          },
                                                          {
                                                              typeof (IClientConfigJsonService),
                                                              builder =>
                                                              {
                                                                  builder.RegisterType<ClientConfigJsonService>().As<IClientConfigJsonService>().SingleInstance();
                                                              }
                                                          },
                                                          {
                                                              typeof (ITempStateStorage),
                                                              builder =>
                                                              {
                                                                  builder.RegisterType<TempStateStorage>().As<ITempStateStorage>().SingleInstance();
                                                              }
                                                          },
                                                          {
                                                              typeof (ITemplateConfigShortcutsService),
                                                              builder => builder.RegisterType<TemplateConfigShortcutsService>().As<ITemplateConfigShortcutsService>().SingleInstance()
                                                          },
                                                          {
                                                              typeof (IBackupStateStorage),
                                                              builder => builder.RegisterType<BackupStateStorage>().As<IBackupStateStorage>().SingleInstance()
                                                          },
                                                          {
                                                              typeof (IBackupStatePathResolver),
                                                              builder =>
                                                              {
                                                                  builder.RegisterType<BackupStatePathResolver>().AsSelf();
                                                              }
                                                          },
                                                          {
                                                              typeof (ILockerProvider),
                                                              builder =>
                                                              {
                                                                  builder.RegisterType<LockerProvider>().As<ILockerProvider>().SingleInstance();
                                                              }
                                                          },
                                                          {
                                                              typeof (IStateStorageFactory),
                                                              builder =>
                                                              {
                                                                  builder.RegisterType<StateStorageFactory>().As<IStateStorageFactory>().SingleInstance();
                                                              }
                                                          },
                                                          {
                                                              typeof (IStatesService),
                                                              builder =>
                                                              {
                                                                  builder.RegisterType<StatesService>().As<IStatesService>().SingleInstance();
                                                              }
                                                          },
                                                          {
                                                              typeof (IStatesInfoService),
                                                              builder =>
                                                              {
                                                                  builder.RegisterType<StatesInfoService>().As<IStatesInfoService>().SingleInstance();
                                                              }
                                                          },
                                                          {
                                                              typeof (CleanUpLogsService),
                                                              builder => builder.RegisterType<CleanUpLogsService>().SingleInstance()
                                                          },
                                                          {
                                                              typeof (UpdateAuthDbService),
                                                              builder => builder.RegisterType<UpdateAuthDbService>().SingleInstance()
                                                          },
                                                          {
                                                              typeof (IApplicationEnvironment),
                                                              builder => builder.RegisterType<DefaultApplicationEnvironment>().As<IApplicationEnvironment>()
                                                          },
                                                          {
                                                              typeof (Dalrivex.DesignAtoms.Configuration.IConfiguration),
                                                              builder => builder.Register(ctx =>
                                                              {
                                                                  // The five settings below are read from
                                                                  // ISpConfiguration once, while this single instance
                                                                  // is first built; this registration does not read
                                                                  // them again afterwards.
                                                                  var spConfiguration = ctx.Resolve<ISpConfiguration>();

                                                                  // The configuration is constructed around the
                                                                  // resolved IApplicationEnvironment, and the object
                                                                  // initializer assigns the five settings after the
                                                                  // constructor has finished.
                                                                  return new Dalrivex.DesignAtoms.Configuration.Configuration(ctx.Resolve<IApplicationEnvironment>())
                                                                  {
                                                                      FontSubstitutionEnabled = spConfiguration.FontSubstitutionEnabled,
                                                                      SubstitutionFontPostScriptName = spConfiguration.SubstitutionFontPostScriptName,
                                                                      LoadFontListAsPostScriptNames = spConfiguration.LoadFontListAsPostScriptNames,
                                                                      DefaultPlaceholderCoverModeEnabled = spConfiguration.DefaultPlaceholderCoverModeEnabled,
                                                                      RasterizeVectorInSmartFrame = spConfiguration.RasterizeVectorInSmartFrame
                                                                  };
                                                              })
                                                              .As<Dalrivex.DesignAtoms.Configuration.IConfiguration>()
                                                              .SingleInstance()
                                                          },
                                                          {
                                                              typeof(IRemoteSourceConfigurationService),
                                                              builder => builder.RegisterType<RemoteSourceConfigurationService>().As<IRemoteSourceConfigurationService>().SingleInstance()
                                                          },
                                                          {
                                                              typeof(IProductArtifactsHelper),
                                                              builder => builder.RegisterType<ProductArtifactsHelper>().As<IProductArtifactsHelper>().SingleInstance()
                                                          },
                                                          {
                                                              typeof(ProductJsonConverter),
                                                              builder => builder.RegisterType<SpProductJsonConverter>().As<ProductJsonConverter>()
                                                          },
                                                          {
                                                              typeof(StateFileSerializer),
                                                              builder => builder.RegisterType<SpStateFileSerializer>().As<StateFileSerializer>().As<IStateFileSerializer>()
                                                          },
                                                          {
                                                              typeof(BaseStateDataConverter),
                                                              builder => builder.RegisterType<BaseStateDataConverter>().AsSelf().SingleInstance()
                                                          },
                                                          {
                                                              typeof(StateSerializer),
                                                              builder => builder.RegisterType<StateSerializer>().AsSelf()
                                                          },
                                                          {
                                                              typeof(FileCacheStateSerializer),
                                                              builder => builder.RegisterType<FileCacheStateSerializer>().AsSelf()
                                                          },
                                                          {
                                                              typeof(ISourceImageParamsReader),
                                                              builder => builder.RegisterType<SourceImageParamsReader>().As<ISourceImageParamsReader>()
                                                          },
                                                          {
                                                              typeof(IFileCacheImageParamsReader),
                                                              builder => builder.RegisterType<FileCacheImageParamsReader>().As<IFileCacheImageParamsReader>().SingleInstance()
                                                          },
                                                          {
                                                              typeof(ITemplateConverter),
                                                              builder =>
                                                                  builder.Register(
                                                                      ctx => new TemplateConverter(
                                                                          ctx.Resolve<IFontSubstitutionService>(),
                                                                          ctx.Resolve<IFontService>(),
                                                                          ctx.Resolve<Dalrivex.DesignAtoms.Configuration.IConfiguration>(),
                                                                          ctx.Resolve<IFileCache>(),
                                                                          ctx.Resolve<IColorManagement>(),
                                                                          ctx.Resolve<IMergeUtil>(),
                                                                          ctx.Resolve<IImageLoader>(),
                                                                          ctx.Resolve<IFrameConfigHandlerFactory>(),
                                                                          ctx.Resolve<IItemHandlerFactory>(),
                                                                          ctx.Resolve<Dalrivex.DesignAtoms.Serialization.Json.Product.JsonColorConverter>(),
                                                                          ctx.Resolve<ITemplateStorage>(),
                                                                          ctx.Resolve<ISourceImageParamsReader>(),
                                                                          ctx.Resolve<IFileCacheImageParamsReader>(),
                                                                          ctx.Resolve<Dalrivex.DesignAtoms.ColorManagement.IGmColorConverter>(),
                                                                          ctx.Resolve<Dalrivex.DesignAtoms.Convert.Pdf.IPdfParser>(),
                                                                          false
                                                                      )
                                                                  ).As<ITemplateConverter>()
                                                          },
                                                          {
                                                              typeof(IColorManagement),
                                                              builder => builder.RegisterType<DesignAtoms.ColorManagement.ColorManagement>().As<IColorManagement>().SingleInstance()
                                                          },
                                                          {
                                                              typeof(ColorConverter),
                                                              builder => builder.RegisterType<ColorConverter>().AsSelf().SingleInstance()
                                                          },
                                                          {
                                                              typeof(IRequestCounterService),
                                                              builder => builder.RegisterType<RequestCounterService>().As<IRequestCounterService>().SingleInstance()
                                                          },
                                                          {
                                                              typeof(LongRequestActionFilter),
                                                              builder => builder.RegisterType<LongRequestActionFilter>().AsWebApiActionFilterFor<ApiController>()
                                                          },
                                                          {
                                                              typeof(ICategoriesManager),
                                                              builder => builder.Register(cfx => new CategoriesManager(
                                                                  "thumb",
                                                                  cfx.Resolve<IMetaDataCache>(),
                                                                  cfx.Resolve<ISpConfiguration>()
                                                              )).As<ICategoriesManager>().SingleInstance()
                                                          },
                                                          {
                                                              typeof(IFontSubstitutionService),
                                                              builder => builder.RegisterType<FontSubstitutionService>().As<IFontSubstitutionService>()
                                                          },
                                                          {
                                                              typeof(IFrameConfigHandler),
                                                              builder => builder.RegisterType<FrameConfigHandler>().As<IFrameConfigHandler>()
                                                          },
                                                          {
                                                              typeof(IFrameConfigHandlerFactory),
                                                              builder => builder.RegisterType<FrameConfigHandlerFactory>().As<IFrameConfigHandlerFactory>()
                                                          },
                                                          {
                                                              typeof(Dalrivex.DesignAtoms.ColorManagement.IGmColorConverter),
                                                              builder => builder.RegisterType<Dalrivex.DesignAtoms.ColorManagement.GmColorConverter>().As<Dalrivex.DesignAtoms.ColorManagement.IGmColorConverter>().SingleInstance()
                                                          },
                                                          {
                                                              typeof(Dalrivex.DesignAtoms.Convert.Pdf.IPdfParser),
                                                              builder => builder.Register(Dalrivex.DesignAtoms.Convert.Pdf.DefaultPdfParserFactory.Create).As<Dalrivex.DesignAtoms.Convert.Pdf.IPdfParser>().SingleInstance()
                                                          },
                                                          {
                                                              typeof(IBarcodeGenerator),
                                                              builder => builder.RegisterType<BarcodeGenerator>().As<IBarcodeGenerator>().SingleInstance()
                                                          },
                                                          {
                                                              typeof(BarcodeController),
                                                              builder => builder.RegisterType<BarcodeController>().AsSelf()
                                                          },
                                                          {
                                                              typeof(CKEditorFontsService),
                                                              builder => builder.RegisterType<CKEditorFontsService>().AsSelf().SingleInstance()
                                                          },
                                                          {
                                                              typeof(IUserGalleryFilesService),
                                                              builder => builder.RegisterType<UserGalleryFilesService>().As<IUserGalleryFilesService>()
                                                          },
                                                          {
                                                              typeof(IProductHandler),
                                                              builder => builder.RegisterType<ProductHandler>().AsSelf().As<IProductHandler>().SingleInstance()
                                                          },
                                                          {
                                                              typeof(ISurfaceHandler),
                                                              builder => builder.RegisterType<SurfaceHandler>().AsSelf().As<ISurfaceHandler>().SingleInstance()
                                                          },
                                                          {
                                                              typeof(IMergeUtil),
                                                              builder => builder.RegisterType<MergeUtil>().AsSelf().As<IMergeUtil>().SingleInstance()
                                                          },
                                                          {
                                                              typeof(IRemoteImageLoader),
                                                              builder => builder.RegisterType<RemoteImageLoader>().AsSelf().As<IRemoteImageLoader>().SingleInstance()
                                                          },
                                                          {
                                                              typeof(IStaticStorage),
                                                              builder => builder.RegisterType<StaticStorage>().As<IStaticStorage>().SingleInstance()
                                                          },
                                                          {
                                                              typeof(IUnsupportedGlyphService),
                                                              builder => builder.RegisterType<UnsupportedGlyphService>().AsSelf().As<IUnsupportedGlyphService>().SingleInstance()
                                                          },
                                                          {
                                                              typeof(IItemHandlerFactory),
                                                              builder => builder.RegisterType<ItemHandlerFactory>().As<IItemHandlerFactory>().SingleInstance()
                                                          },
                                                          {
                                                              typeof(IWatermarkItemsBuilder),
                                                              builder => builder.RegisterType<WatermarkItemsBuilder>().AsSelf().As<IWatermarkItemsBuilder>().SingleInstance()
                                                          },
                                                          {
                                                              typeof(ICanvasBuilder),
                                                              builder => builder.RegisterType<CanvasBuilder>().AsSelf().As<ICanvasBuilder>().SingleInstance()
                                                          },
                                                          {
                                                              typeof(IProductRenderer),
                                                              builder => builder.RegisterType<ProductRenderer>().As<IProductRenderer>().SingleInstance()
                                                          },
                                                          {
                                                              typeof(IFontPreviewService),
                                                              builder => builder.RegisterType<FontPreviewService>().As<IFontPreviewService>().SingleInstance()
                                                          },
                                                          {
                                                              typeof(ITextRenderer),
                                                              builder => builder.RegisterType<TextRenderer>().AsSelf().As<ITextRenderer>().SingleInstance()
                                                          },
                                                          {
                                                              typeof(IBarcodeService),
                                                              builder => builder.RegisterType<BarcodeService>().As<IBarcodeService>()
                                                          },
                                                          {
                                                              typeof(UserInfoService),
                                                              builder => builder.RegisterType<UserInfoService>().AsSelf()
                                                          },
                                                          {
                                                              typeof(ICcFileReader),
                                                              builder => builder.RegisterType<CcFileReader>().As<ICcFileReader>()
                                                          },
                                                          {
                                                              typeof(WebApiExceptionHandler),
                                                              builder => builder.RegisterType<WebApiExceptionHandler>().AsSelf()
                                                          },
                                                          {
                                                              typeof(IUserDataPathResolver),
                                                              builder => builder.RegisterType<UserDataPathResolver>().As<IUserDataPathResolver>()
                                                          },
                                                          {
                                                              typeof(UserDataTempStatePathResolver),
                                                              builder => builder.RegisterType<UserDataTempStatePathResolver>().AsSelf()
                                                          },
                                                          {
                                                              typeof(IExternalStateStorage),
                                                              builder => builder.RegisterType<ExternalStateStorage>().As<IExternalStateStorage>()
                                                          },

                                                          {
                                                              typeof(IVdpProductBuilder),
                                                              builder => builder.RegisterType<VdpProductBuilder>().As<IVdpProductBuilder>()
                                                          },
                                                          {
                                                              typeof(IItemsDataValidator),
                                                              builder => builder.RegisterType<ItemsDataValidator>().As<IItemsDataValidator>().SingleInstance()
                                                          },
                                                          {
                                                              typeof(IVdpService),
                                                              builder => builder.RegisterType<VdpService>().As<IVdpService>()
                                                          },
                                                          {
                                                              typeof(IVdpDataSerializer),
                                                              builder => builder.RegisterType<VdpDataSerializer>().As<IVdpDataSerializer>()
                                                          },
                                                          {
                                                              typeof(IVdpStatesService),
                                                              builder => builder.RegisterType<VdpStatesService>().As<IVdpStatesService>()
                                                          },
                                                          {
                                                              typeof(PatchVdpDataCommand),
                                                              builder => builder.RegisterType<PatchVdpDataCommand>().AsSelf()
                                                          },
                                                          {
                                                              typeof(ProductDefinitionsService),
                                                              builder => builder.RegisterType<ProductDefinitionsService>().As<ProductDefinitionsService>()
                                                          },
                                                          {
                                                              typeof(LicenseService),
                                                              builder =>
                                                                  builder.RegisterType<LicenseService>().SingleInstance()
                                                          },
                                                          {
                                                              typeof(HttpClient),
                                                              builder => builder.RegisterType<HttpClient>().SingleInstance()
                                                          },
                                                          {
                                                              typeof(ITaskFactoryProvider),
                                                              builder => builder.RegisterType<TaskFactoryProvider>().As<ITaskFactoryProvider>().SingleInstance()
                                                          },
                                                          {
                                                              typeof(IPublicGalleryService),
                                                              builder => builder.Register<IPublicGalleryService>(PublicGalleryServiceFactory.Create)
                                                                  .As<IPublicGalleryService>().SingleInstance()
                                                          },
                                                          {
                                                              typeof(PrivateGalleryServiceFactory),
                                                              builder => builder.RegisterType<PrivateGalleryServiceFactory>()
                                                                  .AsSelf().SingleInstance()
                                                          },
                                                          {
                                                              typeof(IRenderingService),
                                                              builder => builder.RegisterType<RenderingService>()
                                                                  .As<IRenderingService>().SingleInstance()
                                                          },
                                                          {
                                                              typeof(JsonSerializerSettings),
                                                              builder => builder.Register<JsonSerializerSettings>(
                                                                  JsonSerializerSettingsFactory.Create
                                                              ).As<JsonSerializerSettings>().SingleInstance()
                                                          },
                                                          {
                                                              typeof(IFinishProductDesignNotificationService),
                                                              builder => builder.RegisterType<FinishProductDesignNotificationService>().As<IFinishProductDesignNotificationService>().SingleInstance()
                                                          },
                                                          {
                                                              typeof(Code.Services.VariableItemsHandler),
                                                              builder => builder.RegisterType<Code.Services.VariableItemsHandler>().As<Code.Services.VariableItemsHandler>().SingleInstance()
                                                          },
                                                          {
                                                              typeof(ISvgReaderFactory),
                                                              builder => builder.RegisterType<SvgReaderFactory>().As<ISvgReaderFactory>().SingleInstance()
                                                          },
                                                          {
                                                              typeof(IStateOperationFactory),
                                                              builder => builder.RegisterType<StateOperationFactory>().As<IStateOperationFactory>().SingleInstance()
                                                          },
                                                          {
                                                              typeof(IRenderingNotifier),
                                                              builder => builder.RegisterType<RenderingNotifier>().As<IRenderingNotifier>().SingleInstance()
                                                          },
                                                
                                                      };

            // Comes after the registration table is built and before GetLogger for the same
            // "Startup" name, so _logger is fetched only once this call has run.
            NlogConfig.ForceLogging("Startup");
            _logger = NLog.LogManager.GetLogger("Startup");
        }


        /// <summary>
        /// ASP.NET calls this once per application domain. No services are registered here; the
        /// container comes back already built from Load. The static provider is assigned last, so
        /// until every step above it finishes ContainerProvider returns null, and an exception from
        /// Load, from the event-log write (other than the SecurityException it catches) or from the
        /// telemetry setup leaves it unset.
        /// </summary>
        protected void Application_Start(object sender, EventArgs e)
        {
            
            // Paired with the end message below, the two entries bracket the time taken by
            // container loading, the event-log write and the telemetry setup.
            _logger.InfoExt($"Application_Start start");
            
            // Load returns the finished Autofac container; every registration has to be in place
            // by the time it returns, since nothing later in this method adds any.
            var container = CustomersCanvasInitialization.Load();
            // Runs before the provider is published; WriteStartupEvent handles only
            // SecurityException itself, so other failures stop Application_Start here.
            WriteStartupEvent();
            // Adds the initializer to the shared active telemetry configuration; because
            // Application_Start runs once per domain, it is added once.
            TelemetryConfiguration.Active.TelemetryInitializers.Add(new CcTelemetryInitializer());
            _logger.InfoExt($"Application_Start end");

            // Autofac's ContainerProvider wraps the application container and is what the web
            // integration uses to create the per-request lifetime scope.
            _containerProvider = new ContainerProvider(container);
        }

        /// <summary>
        /// Writes one informational entry only when the event source is already registered; it
        /// never creates the source, so on a machine without it the method does nothing.
        /// </summary>
        private void WriteStartupEvent()
        {
            // The whole write sits inside the try so that a SecurityException from either
            // SourceExists or WriteEntry ends as a warning instead of failing startup.
            try
            {
                // SourceExists searches the event logs and raises SecurityException when the
                // process may not read some of them, which the catch below turns into a warning.
                if (EventLog.SourceExists("Dalrivex.DesignEditor"))
                {
                    // Read from the process environment only; if the variable is unset the value
                    // is null and the entry shows an empty app pool.
                    string appPoolId = System.Environment.GetEnvironmentVariable("APP_POOL_ID", EnvironmentVariableTarget.Process);
                    // Physical folder that the application root "~/" maps to on disk.
                    string hostingPath = System.Web.Hosting.HostingEnvironment.MapPath("~/");
                    // Fetched once so the decimal and hex forms below show the same id.
                    int processId = System.Diagnostics.Process.GetCurrentProcess().Id;
                    // The editor's own version, written next to the graphics library version so
                    // one entry identifies both.
                    string deVersion = AssemblyUtils.GetVersion();
                    // Version of the assembly that contains Bitmap from the Dalrivex.GraphicsMill
                    // namespace.
                    string gmVersion = AssemblyUtils.GetVersion(typeof(Bitmap).Assembly);
                    // Holds the line separator, so each bracketed field in the entry starts on its
                    // own line.
                    string message = System.Environment.NewLine;

                    // The X format prints the id in upper-case hex: id 4660 shows as "[Process Id
                    // (10): 4660]" and "[Process Id (16): 1234]". The entry goes to the
                    // Application log under the existing source.
                    EventLog.WriteEntry("Dalrivex.DesignEditor",
                        "Dalrivex.DesignEditor instance started" +
                        $"{message}[Process Id (10): {processId}]" +
                        $"{message}[Process Id (16): {processId:X}]" +
                        $"{message}[app pool: {appPoolId}]" +
                        $"{message}[path: {hostingPath}]" +
                        $"{message}DesignEditor version: {deVersion} GM version: {gmVersion}"
                        );
                }
            }
            catch (System.Security.SecurityException exception)
            {
                // Only SecurityException is caught, so startup goes on with a warning when the
                // event log is off-limits; any other exception propagates out of
                // Application_Start.
                _logger.WarnExt($"Unable to write startup event to EventLog. Security exception: {exception.Message}");
            }
        }

        protected void Session_Start(object sender, EventArgs e)
        {
            // Writes the new session's id to the process's standard output.
            System.Console.WriteLine(Session.SessionID);
        }

        protected void Application_BeginRequest(object sender, EventArgs e)
        {
        }

        protected void Application_AuthenticateRequest(object sender, EventArgs e)
        {
        }

        protected void Application_Error(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Runs when ASP.NET ends a session, which happens only with in-process session state. No
        /// HTTP request is in progress then, so services come from Injector.Instance rather than
        /// from a request scope.
        /// </summary>
        protected void Session_End(object sender, EventArgs e)
        {
            var spConfiguration =
                Injector.Instance.Resolve<ISpConfiguration>();
            if (spConfiguration.DemoModeEnabled)
            {
                // Only in demo mode: the name passed is "demo_" followed by the session id, so
                // session id "abc123" deletes the directory for "demo_abc123".
                Injector.Instance.Resolve<IMetaDataCache>().DeleteUserDirectory("demo_" + Session.SessionID);
            }
        }

        /// <summary>
        /// Runs after authorization and before session state is acquired, the last point where
        /// SetSessionStateBehavior can still change how this request uses session. Listed API
        /// routes get read/write session; every other request keeps the behaviour chosen by its
        /// handler.
        /// </summary>
        protected void Application_PostAuthorizeRequest()
        {
            // Any link in the chain may be null, for example when no request is current; then
            // there is nothing to decide and the request is left as it is.
            var appRelPath = HttpContext.Current?.Request?.AppRelativeCurrentExecutionFilePath;
            if (appRelPath == null) return;
            // A case-insensitive prefix test on the application-relative path:
            // "~/API/editorinit/load" matches the EditorInit entry, and so does any longer route
            // that shares the prefix. Only the GetGalleryPreview entry ends with a slash, so it
            // matches only when a further segment follows.
            if (appRelPath.StartsWith("~/api/GetItemFromFileApi/GetItemFromFile", StringComparison.InvariantCultureIgnoreCase)
                || appRelPath.StartsWith("~/api/Rendering/GetPsdThumbnails", StringComparison.InvariantCultureIgnoreCase)
                || appRelPath.StartsWith("~/api/ProductTemplates/Designs", StringComparison.InvariantCultureIgnoreCase)
                || appRelPath.StartsWith("~/api/ProductTemplates/Mockups", StringComparison.InvariantCultureIgnoreCase)
                || appRelPath.StartsWith("~/api/EditorInit", StringComparison.InvariantCultureIgnoreCase)
                || appRelPath.StartsWith("~/api/GalleryDialog/GetGalleryPreview/", StringComparison.InvariantCultureIgnoreCase)
                || appRelPath.StartsWith("~/api/Preview/GeneratePreview", StringComparison.InvariantCultureIgnoreCase)
                || appRelPath.StartsWith("~/api/HiRes/GenerateHiRes", StringComparison.InvariantCultureIgnoreCase)
            )
            {
                // Required gives the request full read/write session access; ASP.NET then holds
                // the session lock for the whole request, so concurrent requests from one session
                // to these routes run one after another.
                HttpContext.Current.SetSessionStateBehavior(System.Web.SessionState.SessionStateBehavior.Required);
            }
        }

        /// <summary>
        /// Runs once when the application domain shuts down, logging before and after the request
        /// counter's flush.
        /// </summary>
        protected void Application_End(object sender, EventArgs e)
        {
            _logger.InfoExt($"Application_End start");
            // The flush is given null as its argument and is the only shutdown work done between
            // the two log lines.
            Injector.Instance.Resolve<IRequestCounterService>().Flush(null);
            _logger.InfoExt($"Application_End end");
        }

        /// <summary>
        /// Required by IContainerProviderAccessor; Autofac's web modules read it to reach the
        /// container, and it returns the static provider, which is null until Application_Start
        /// completes.
        /// </summary>
        public IContainerProvider ContainerProvider
        {
            get
            {
                return _containerProvider;
            }
        }
    }
}
