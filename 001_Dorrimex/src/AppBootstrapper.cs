/*
 * Starts the WPF application through Caliburn.Micro and wires every service into one Simple
 * Injector container. The constructor builds a Serilog file logger whose level is held in a shared
 * switch, creates the container and calls Initialize, which leads Caliburn to call Configure to
 * register services. OnStartup then runs a fixed sequence: log startup facts, handle the dalnonex
 * argument, parse arguments, pick the culture, apply the saved log level, handle updates and admin
 * rights, start background reporting and update checks, offer activation to the free edition and
 * finally show the shell. The GetInstance, GetAllInstances and BuildUp overrides send every
 * Caliburn lookup to the container, and OnExit and OnUnhandledException close the process.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Windows;
using Dorrimex.Core;
using Dorrimex.Core.FileSystem;
using Dorrimex.Core.FileTypes;
using Dorrimex.Framework;
using Dorrimex.Framework.Extensions;
using Dorrimex.Framework.Internal;
using Dorrimex.Framework.Licensing;
using Dorrimex.Framework.Logging;
using Dorrimex.Services;
using Dorrimex.Services.Implementations;
using Dorrimex.Services.Interfaces;
using Dorrimex.ViewModels;
using Dorrimex.ViewModels.Utilities;
using Caliburn.Micro;
using Calnovik.Client.Licensing;
using Calnovik.Client.Licensing.LicenseStores;
using Calnovik.Client.Licensing.MachineIdentifiers;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using Serilog.Sinks.File;
using SimpleInjector;
using SimpleInjector.Advanced;
using ILogger = Dorrimex.Framework.Logging.ILogger;

namespace Dorrimex
{
    internal class AppBootstrapper : BootstrapperBase
    {
        /// <summary>
        /// Registered in the container as an instance, so services share the logger that the
        /// bootstrapper itself writes to.
        /// </summary>
        private readonly ILogger _logger;
        /// <summary>
        /// Holds the same level switch that the logger was built with, so a level set through it
        /// changes what _logger writes after construction.
        /// </summary>
        private readonly ILoggerConfigurator _loggerConfigurator;

        private readonly Container _container;

        public AppBootstrapper()
        {
            // Starts at Debug, so Verbose events are dropped until SetMinimumLogLevel in OnStartup
            // applies the level from settings.
            var levelSwitch = new LoggingLevelSwitch(LogEventLevel.Debug);

            // The sink accepts Verbose, so only the switch filters events. Files roll daily, each
            // is capped at 1073741824 bytes (1 GiB), 31 are kept, and shared: true lets several
            // processes write the same file.
            var log = new LoggerConfiguration().MinimumLevel.ControlledBy(levelSwitch).WriteTo
                .File($@"{Global.AppDataFolderPath}\Logs\log.txt", LogEventLevel.Verbose,
                    "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}",
                    fileSizeLimitBytes: 1073741824, shared: true, rollingInterval: RollingInterval.Day,
                    retainedFileCountLimit: 31).CreateLogger();

            _logger = new SerilogAdapter(log);
            _loggerConfigurator = new SerilogConfigurator(levelSwitch);

            // Simple Injector by default needs a single public constructor per type;
            // BiggestConstructorBehavior lets types with several be resolved through their longest
            // one.
            _container = new Container
            {
                Options = { ConstructorResolutionBehavior = new BiggestConstructorBehavior() }
            };

            // Must run after the logger and container exist, because Caliburn calls Configure from
            // here and Configure registers both of them.
            Initialize();
        }

        protected override void Configure()
        {
            _container.RegisterInstance(_logger);
            _container.RegisterInstance(_loggerConfigurator);

            // Enables TLS 1.0, 1.1 and 1.2 for ServicePointManager only on OS version 6.1; other
            // versions keep the framework default.
            if (IsWindows7())
            {
                ServicePointManager.SecurityProtocol =
                    SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            }

            // Runs before any resolution, so the license manager factory below reads the machine
            // ID set here. If this fails, Global.MachineId keeps its earlier value.
            ConfigureMachineId();

            // Register is transient, so each resolution of IShell builds a new MainViewModel.
            _container.Register<IShell, MainViewModel>();
            _container.RegisterSingleton<IDownloader, Framework.Downloader>();

            // Two singletons of the same PersistentService type backed by different files.
            // CreateRegistration lets each be attached to IPersistentService under its own
            // condition.
            var configStore =
                Lifestyle.Singleton.CreateRegistration(() => new PersistentService(_logger, Global.ConfigFilePath),
                    _container);
            var filtersStore =
                Lifestyle.Singleton.CreateRegistration(() => new PersistentService(_logger, Global.FiltersFilePath),
                    _container);

            // The two predicates are complementary: FilterService gets the filters file, and every
            // other consumer, including a direct resolution with no consumer such as the one in
            // OnStartup, gets the config file.
            _container.RegisterConditional(typeof(IPersistentService), configStore,
                context => context.Consumer == null ||
                           context.Consumer.ImplementationType != typeof(FilterService));
            _container.RegisterConditional(typeof(IPersistentService), filtersStore,
                context => context.Consumer != null &&
                           context.Consumer.ImplementationType == typeof(FilterService));

            _container.RegisterSingleton<IStartupArgs, StartupArgs>();
            _container.RegisterSingleton<ISettingsService, SettingsService>();
            _container.RegisterSingleton<ICultureService, CultureService>();
            _container.RegisterSingleton<IFilterService, FilterService>();
            _container.RegisterSingleton<IUpdateService, UpdateService>();
            _container.RegisterSingleton<IProxyService, ProxyService>();
            _container.RegisterSingleton<IIntegrationService, IntegrationService>();
            _container.RegisterSingleton<INotificationService, NotificationService>();
            _container.RegisterSingleton<IEventAggregator, EventAggregator>();
            _container.RegisterSingleton<IWindowManager, WindowManagerEx>();
            _container.RegisterSingleton<ITaskbarService, TaskbarService>();
            _container.RegisterSingleton<IAppService, AppService>();

            // These three are transient; each resolution of IFileSystemSnapshot creates a new
            // CsvFileSystemSnapshot over the snapshot folder.
            _container.Register<IFsLayerFactory, FsLayerFactory>();
            _container.Register<IFileSystemSnapshot>(() => new CsvFileSystemSnapshot(_logger, Global.SnapshotFolderPath));
            _container.Register<ICollector, Collector>();

            // The lambda runs at first resolution and reads Global.MachineId then, after
            // ConfigureMachineId has run.
            _container.RegisterSingleton(() =>
                new ProductLicenseManager(Global.PublicKey, Global.MachineId, new FileLicenseStore()) as
                    IProductLicenseManager);
            _container.RegisterSingleton<ILicense, Framework.Licensing.License>();

            // Resolves ISettingsService inside the factory, so the settings singleton is created
            // first and its user file types and exclusion lists are passed once, when the manager
            // is built.
            _container.RegisterSingleton<IFileTypeManager>(() =>
            {
                var settingsService = _container.GetInstance<ISettingsService>();

                return new FileTypeManager("", settingsService.ColUserFileTypes,
                    settingsService.ColExcludedFiles, settingsService.ColExcludedFolders);
            });
        }

        protected override void OnStartup(object sender, StartupEventArgs e)
        {
            // The argument list is written joined by spaces and wrapped in quotes, so an empty
            // list shows as "".
            _logger.Info($"Launch Dorrimex {Global.FriendlyVersion}. FileVersion: {Global.FileVersion.FileVersion}. Args: \"{string.Join(" ", e.Args)}\"");
            _logger.Info($"OS version: {AppHelper.GetOsVersionEx()}. OS culture: \"{System.Globalization.CultureInfo.InstalledUICulture.Name}\"");
            _logger.Info($"Machine ID: {Global.MachineId.ToString().ToUpper()}");

            // Stops dialogs shown before the main window (dalnonex, activation) from ending the
            // application when they close. It is reset to OnMainWindowClose just before the shell
            // is displayed.
            Application.ShutdownMode = ShutdownMode.OnExplicitShutdown;

            // Registered early so that a crash in the steps that follow can still trigger a
            // restart.
            RegisterForApplicationRecovery();

            // Dalnonex
            if (e.Args.Contains("dalnonex"))
            {
                // Shows the dialog modally and then ends the process with exit code 0, so none of
                // the later startup steps run for this argument.
                _container.GetInstance<IWindowManager>().ShowDialog(_container.GetInstance<DalnonexViewModel>());
                System.Environment.Exit(0);
            }
            // ~Dalnonex

            // Parse args
            _container.GetInstance<IStartupArgs>().Init(e.Args);

            // Culture
            var cultureService = _container.GetInstance<ICultureService>();

            // Takes the argument after the first one equal to "c", ignoring case. Example: args "c
            // de-DE" give "de-DE"; args ending in "c" give null, and the culture comes from
            // settings.
            var cultureArgIndex = System.Array.FindIndex(e.Args, s => s.ToLowerInvariant() == "c");
            var culture = cultureArgIndex >= 0 && e.Args.Length > cultureArgIndex + 1
                ? e.Args[cultureArgIndex + 1]
                : null;

            if (string.IsNullOrEmpty(culture))
            {
                cultureService.SetCultureFromSettings();
            }
            else
            {
                // An explicit culture argument takes precedence over the saved setting.
                cultureService.UseSpecifiedCultureOnly(culture);
            }

            // Configure logging
            var settingsService = _container.GetInstance<ISettingsService>();
            var startupArgs = _container.GetInstance<IStartupArgs>();
            var updateService = _container.GetInstance<IUpdateService>();

            // Applies the saved level to the shared switch; everything logged before this point
            // used the Debug level.
            _loggerConfigurator.SetMinimumLogLevel(settingsService.MinimumLogLevel);

            // Update?
            if (startupArgs.Update || settingsService.UpdateAutomatically)
            {
                // Runs when the update argument was given or automatic updates are enabled in
                // settings.
                updateService.RunUpdateInstaller();
            }

            // Start with admin rights?
            _container.GetInstance<IIntegrationService>().EnsureAdminRight(e.Args);

            // Skip Uac
            Global.SkipUacAvailable = e.Args.Contains("uac");

            // Trigger proxy service
            _container.GetInstance<IProxyService>();

            // Start / Reporting / Updates / License
            _container.GetInstance<IAppService>().GetReportingStatusAsync().Forget();
            // Both calls are fire-and-forget, so the UI opens without waiting for reporting or
            // update checks.
            updateService.CheckForUpdatesAsync().Forget();

            // Activation
            if (_container.GetInstance<ILicense>().ProductEdition == ProductEdition.Free)
            {
                // Resolved with no consumer, so the conditional registration supplies the
                // config-file store.
                var lowLevelConfigurationService = _container.GetInstance<IPersistentService>();

                // The activation dialog is skipped when the store is null or the stored
                // startup.hideActivationWindow value is true.
                if (lowLevelConfigurationService != null && !lowLevelConfigurationService.GetValue<bool>("startup.hideActivationWindow").Value)
                {
                    var upgradeViewModel = _container.GetInstance<UpgradeViewModel>();
                    // Tells the upgrade view model that it is being shown at launch rather than
                    // opened by the user.
                    upgradeViewModel.IsStartup = true;

                    _container.GetInstance<IWindowManager>().ShowDialog(upgradeViewModel);
                }
            }

            // Start Dorrimex UI
            Application.ShutdownMode = ShutdownMode.OnMainWindowClose;
            // Shutdown mode was just switched to OnMainWindowClose, so closing this shell ends the
            // application.
            DisplayRootViewFor<IShell>();
        }

        protected override void OnExit(object sender, System.EventArgs e)
        {
            // Blocks exit until metrics sending finishes.
            _container.GetInstance<IAppService>().SendMetricsAsync().Wait();
        }

        protected override void OnUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // Marking the exception handled stops WPF's default crash handling, so the error
            // dialog can be shown before TerminateApplication ends the process with code 1.
            e.Handled = true;

            _logger.Fatal(e.Exception, "Application unhandled exception.");
            _container.GetInstance<IWindowManager>().ShowDialog(new ErrorViewModel(_logger, e.Exception));

            AppHelper.TerminateApplication(1);
        }

        /// <summary>
        /// The key is ignored; lookups go by service type only.
        /// </summary>
        protected override object GetInstance(System.Type service, string key)
        {
            // Can not return null as it is the only way for Caliburn to figure out if the container has the service registered
            var instance = _container.GetInstance(service);
            if (instance != null)
            {
                return instance;
            }

            throw new System.InvalidOperationException("Could not locate any instances.");
        }

        protected override IEnumerable<object> GetAllInstances(System.Type service)
        {
            // Asks for IEnumerable of the service through IServiceProvider, which Simple Injector
            // answers from collection registrations; a null answer becomes an empty sequence.
            return (IEnumerable<object>)((System.IServiceProvider)_container).GetService(typeof(IEnumerable<>).MakeGenericType(service)) ?? Enumerable.Empty<object>();
        }

        protected override void BuildUp(object instance)
        {
            // Looks up by the instance's runtime type; with no registration the instance is left
            // unchanged, otherwise the registration's initializers are applied to it.
            var registration = _container.GetRegistration(instance.GetType());
            registration?.Registration.InitializeInstance(instance);
        }

        protected override IEnumerable<Assembly> SelectAssemblies()
        {
            // Caliburn searches only this executable's assembly when locating views for view
            // models.
            return new[]
            {
                Assembly.GetExecutingAssembly()
            };
        }

        private static bool IsWindows7()
        {
            var version = System.Environment.OSVersion.Version;
            // Matches OS version 6.1 exactly.
            return version.Major == 6 && version.Minor == 1;
        }

        private void RegisterForApplicationRecovery()
        {
            try
            {
                // Passes a null command line and no restrictions; a non-zero result and any
                // exception are only logged as warnings, so startup carries on.
                var result = NativeMethods.RegisterApplicationRestart(null, NativeMethods.RestartRestrictions.None);

                if (result != 0)
                {
                    _logger.Warn(string.Format("Unable to set up application restart. Error code: {0}.", result));
                }
            }
            catch (System.Exception ex)
            {
                _logger.Warn(ex, "Unable to set up application restart.");
            }
        }

        private void ConfigureMachineId()
        {
            try
            {
                // The machine ID is built from CPU, UUID and motherboard identifiers together.
                var machineIdProvider = new MachineIdentifierProvider(new IMachineIdentifier[] { new CpuIdentifier(), new UuidIdentifier(), new MotherboardIdentifier() });
                Global.MachineId = machineIdProvider.GetMachineId();
            }
            catch (System.Exception ex)
            {
                _logger.Error(ex, "Unable to get machine ID.");
            }
        }

        public class BiggestConstructorBehavior : IConstructorResolutionBehavior
        {
            /// <summary>
            /// Return the ConstructorInfo that is the biggest of all constructors of the given implementationType.
            /// </summary>
            /// <param name="implementationType">The type to investigate.</param>
            /// <returns>The preferred ConstructorInfo.</returns>
            public ConstructorInfo GetConstructor(System.Type implementationType)
            {
                // OrderByDescending is stable, so among constructors with equal parameter counts
                // the first returned by GetConstructors wins. A type with no public constructor
                // makes First throw InvalidOperationException.
                return
                    implementationType.GetConstructors()
                        .OrderByDescending(ctor => ctor.GetParameters().Length)
                        .First();
            }
        }
    }
}
