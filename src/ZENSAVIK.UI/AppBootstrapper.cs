namespace ZENSAVIK.UI
{
    using ZENSAVIK.Common;
    using ZENSAVIK.Common.Services;
    using ZENSAVIK.Common.Services.AsyncProxies;
    using ZENSAVIK.Common.Services.Implementations;
    using ZENSAVIK.Common.SystemWrapper;
    using ZENSAVIK.Common.Win32;
    using ZENSAVIK.UI.Controls;
    using ZENSAVIK.UI.ViewModels;
    using ZENSAVIK.UI.ViewModels.Behaviors;
    using Caliburn.Micro;
    using Ninject;
    using Ninject.Activation;
    using NLog;
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Windows;

    /// <summary>
    /// Front-end root ioc container.
    /// </summary>
    public sealed class AppBootstrapper : Bootstrapper
    {
        /// <summary>
        /// The logger instance.
        /// </summary>
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The localization test form
        /// </summary>
        private LocalizationTestForm _localizationTestForm;

        /// <summary>
        /// Ninject ioc kernel instance;
        /// </summary>
        private IKernel _kernel;

        /// <summary>
        /// Mutex object to keep track
        /// of single instance of the application.
        /// </summary>
        private Mutex _singleInstanceMutex;

        public AppBootstrapper()
            : base(true)
        {
        }

        /// <summary>
        /// Configures binding between application services and their implemented types.
        ///
        /// <remarks>
        /// Communication between services and GUI has to be done throught the thread safe proxies,
        /// since some of services (external libs) in gerenal are not thread safe (service on one thread and
        /// gui on other).
        /// </remarks>
        /// </summary>
        protected override void Configure()
        {
            Logger.Trace("Configuring Ninject kernel...");

            // SystemWrapperModule is loaded first so ITaskSchedulerWrapper, which the service
            // factories below resolve, is already bound.
            _kernel = new StandardKernel(new SystemWrapperModule());

            // One shared AsyncWorker serves both async proxies, so their calls into the wrapped
            // services run on the same worker.
            _kernel.Bind<AsyncWorker>().ToSelf().InSingletonScope();

            _kernel.Bind<IUsbBlockerService>()
                   .To<UsbBlockerService>()
                   .InSingletonScope();

            _kernel.Bind<IPCHealthCenterService>()
                    .ToMethod(CreatePCHealthCenter)
                    .InSingletonScope();

            _kernel.Bind<MainViewModel>()
                   .ToSelf()
                   .InSingletonScope();

            _kernel.Bind<IWindowManager>()
                    .To<LANLETRAWindowManager>()
                    .InSingletonScope();

            // Left without a scope, so the factory runs on each resolve; in localization test mode
            // the cached _localizationTestForm still makes every resolve return the same form.
            _kernel.Bind<IWindowsUpdateService>()
                    .ToMethod(CreateWindowsUpdateService);

            // Shares the single LocalizationTestForm with the update binding in test mode, so one
            // form stands in for both services.
            _kernel.Bind<IBackupRecoverService>()
                    .ToMethod(CreateBackupRecoverService);

            _kernel.Bind<IEnergySaverService>()
                   .ToMethod(CreateEnergySaver)
                   .InSingletonScope();

            _kernel.Bind<WindowsSpecificBehavior>()
                   .ToMethod(CreateWindowsSpecificBehavior)
                   .InSingletonScope();

            // Binding the bootstrapper as a constant lets other components ask for it, for example
            // to call Release.
            _kernel.Bind<AppBootstrapper>().ToConstant(this);

            Logger.Trace("Ninject kernel configured.");
        }

        private IWindowsUpdateService CreateWindowsUpdateService(IContext arg)
        {
            // In test mode LocalizationTestForm is created lazily on first request and reused after
            // that; otherwise the concrete WindowsUpdateService comes from the container.
            return IsLocalizationTestMode()
                ? _localizationTestForm ?? (_localizationTestForm = new LocalizationTestForm())
                : IoC.Get<WindowsUpdateService>();
        }

        private IBackupRecoverService CreateBackupRecoverService(IContext arg)
        {
            return IsLocalizationTestMode()
                ? _localizationTestForm ?? (_localizationTestForm = new LocalizationTestForm())
                : IoC.Get<WindowsBackupService>();
        }

        private static bool IsLocalizationTestMode()
        {
            return SystemUtils.IsArgumentSpecified("localization_test");
        }

        private IPCHealthCenterService CreatePCHealthCenter(IContext arg)
        {
            // The service takes the update service as resolved through the kernel, so in test mode
            // it gets LocalizationTestForm.
            var service = new PcHealthCenterService(
                    arg.Kernel.Get<ITaskSchedulerWrapper>(),
                    arg.Kernel.Get<IWindowsUpdateService>());

            // The GUI only ever sees the proxy, so work on the service is routed through the
            // shared AsyncWorker.
            return new PCHealthCenterAsyncProxy(
                    service,
                    arg.Kernel.Get<AsyncWorker>());
        }

        private IEnergySaverService CreateEnergySaver(IContext arg)
        {
            var service = new EnergySaverService(arg.Kernel.Get<ITaskSchedulerWrapper>());

            return new EnergySaverAsyncProxy(
                    service,
                    arg.Kernel.Get<AsyncWorker>());
        }

        private WindowsSpecificBehavior CreateWindowsSpecificBehavior(IContext arg)
        {
            Logger.Trace("Resolving Windows Behavior");

            WindowsSpecificBehavior behavior = null;

            // Get currently launched windows OS
            var os = SystemUtils.GetWindowVersion();

            Logger.Trace("Detected OS: {0}", os);

            // In test mode the screens follow the WindowsBehavior setting, not the detected OS, so
            // any layout can be checked on any machine; a null setting becomes empty and falls to
            // the default.
            if (IsLocalizationTestMode())
            {
                // For testing, UI need to be displayed on top of any OS
                var behaviorValue = AppSettings.Default.WindowsBehavior ?? string.Empty;

                switch (behaviorValue)
                {
                    case "Win 7":
                        behavior = new Windows7Behavior();
                        break;

                    case "Win 8":
                        behavior = new Windows80Behavior();
                        break;

                    case "Win 8.1":
                    // Unknown or missing setting values fall back to the Windows 8.1 behavior.
                    default:
                        behavior = new Windows81Behavior();
                        break;
                }
            }
            else
            {
                // For real user usage, setup proper behavior
                switch (os)
                {
                    case WindowsVersion.Win7:
                    // Win2008 is given the Windows 7 screens.
                    case WindowsVersion.Win2008:
                        behavior = new Windows7Behavior();
                        break;

                    case WindowsVersion.Win8:
                        behavior = new Windows80Behavior();
                        break;

                    case WindowsVersion.Win8_1:
                    case WindowsVersion.Win10:
                    // Win10 and any unlisted version use the Windows 8.1 behavior, so behavior is
                    // never null when it is logged.
                    default:
                        behavior = new Windows81Behavior();
                        break;
                }
            }

            Logger.Trace("Using behavior of type: {0}", behavior.GetType().FullName);

            return behavior;
        }

        /// <summary>
        /// Disposes Ninject's kernel and calls dispose on
        /// Bootstrapper.
        /// </summary>
        /// <param name="sender">
        /// Object from which event is called.
        /// </param>
        /// <param name="e">
        /// Event arguments.
        /// </param>
        protected override void OnExit(object sender, EventArgs e)
        {
            Logger.Trace("Disposing Ninject kernel...");

            // The kernel is disposed before base.OnExit and set to null; GetInstance,
            // GetAllInstances and BuildUp after this point would hit a null kernel.
            _kernel.Dispose();
            _kernel = null;

            Logger.Trace("Ninject kernel disposed.");

            base.OnExit(sender, e);
        }

        /// <summary>
        /// Override to tell the framework how to get instances.
        /// </summary>
        protected override object GetInstance(Type service, string key)
        {
            Validator.NotNull(service, "service");

            Logger.Trace(string.Format("AppBoostrapper.GetInstance('{0}', '{1}')", service.FullName, key));

            // TryGet returns null instead of throwing for unbound types, so the base resolver can
            // be tried next.
            var instance = _kernel.TryGet(service);

            if (instance == null)
            {
                Logger.Warn("Ninject kernel did not resolve type. Sending request to base type.");

                // Fallback to Caliburn's default resolution; null may still be returned and is
                // passed to the caller.
                instance = base.GetInstance(service, key);

                if (instance == null)
                {
                    Logger.Warn("Service was not resolved via base type.");
                }
            }

            if (instance != null)
            {
                Logger.Trace("Resolved to type '{0}'", instance.GetType().FullName);
            }

            return instance;
        }

        /// <summary>
        /// Override to tell the framework how to get
        /// all instances of a type.
        /// </summary>
        protected override IEnumerable<object> GetAllInstances(Type service)
        {
            return _kernel.GetAll(service);
        }

        /// <summary>
        /// Override to tell the framework how to
        /// build up an instance.
        /// </summary>
        protected override void BuildUp(object instance)
        {
            _kernel.Inject(instance);
        }

        /// <summary>
        /// Writes to log application startup information.
        /// </summary>
        /// <param name="sender">
        /// Object from which event is called.
        /// </param>
        /// <param name="e">
        /// Arguments for startup event.
        /// </param>
        protected override void OnStartup(object sender, StartupEventArgs e)
        {
            Logger.Trace("Starting up app.");

            bool isNewInstance;

            string mutexName = "ZENSAVIK.UI.8ED99162-11BF-4FCA-8B43-82BDCB4A2304";

            // Passing true requests initial ownership; isNewInstance is false when another process
            // already created the named mutex.
            _singleInstanceMutex = new Mutex(true, mutexName, out isNewInstance);

            // The mutex name must stay identical across builds, or a second copy will not detect
            // the first.
            if (!isNewInstance)
            {
                // Mutex is already there, another instance is running
                Logger.Warn("Mutex has been found. Close this instance of app and redirect focus to already launched app.");

                // Close this instance, do not allow another to start.
                Application.Current.Shutdown();

                // Sent a message to all windows in system
                // about showing the application
                NativeMethods.PostMessage(
                    (IntPtr)0xFFFF,
                    NativeMethods.WM_SHOWME,
                    IntPtr.Zero,
                    IntPtr.Zero);
                // Returning here keeps the root view from being shown by the duplicate instance.
                return;
            }

            // Validate current user privileges to launch application
            if (!SystemUtils.IsUserAdministrator())
            {
                Logger.Warn("Application does not have elevated access and will be closed.");

                LANLETRAMessageBox.Error(ZENSAVIK.Common.Resources.Strings.Text.DoesNotHaveEnoughRights);
                // Shutdown only ends the app once the dispatcher processes it, so returning here
                // keeps the root view from being shown.
                Application.Shutdown();
                return;
            }

            if (IsLocalizationTestMode())
                Logger.Trace("Localization test mode.");

            // Begin execution of UI binding.
            DisplayRootViewFor(typeof(MainViewModel));

            Logger.Trace("App started.");
        }

        public void Release()
        {
            // Null when OnStartup has not yet run; ReleaseMutex may only be called by the owning
            // thread.
            if (_singleInstanceMutex != null)
            {
                _singleInstanceMutex.ReleaseMutex();
            }
        }
    }
}
