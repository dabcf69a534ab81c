/*
 * Boots the notifier as a single instance and runs one of two flows, chosen by command-line
 * argument. With "-sleep" it loops a modal sleep-countdown dialog. Postponing arms a one-shot
 * timer that sets the shared Waiter event after the chosen interval. Any other outcome, or a
 * signal on a named cross-process event, ends the loop and shuts the app down. With "-wakeup", a
 * hidden window's timers poll the System event log every 15 seconds and show a tray balloon when a
 * recent wake entry appears, or quit after one minute if none does.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using ZENSAVIK.Common;
using ZENSAVIK.Common.Extensions;
using ZENSAVIK.Common.Services;
using ZENSAVIK.Common.Services.Implementations;
using ZENSAVIK.Common.SystemWrapper;
using ZENSAVIK.Common.Win32;
using ZENSAVIK.Notifier.ViewModels;
using ZENSAVIK.Notifier.Views;
using Caliburn.Micro;
using Ninject;
using NLog;
using MessageBox = System.Windows.MessageBox;

namespace ZENSAVIK.Notifier
{
    public sealed class AppBootstrapper : Bootstrapper
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Named, so another process can open it and set it; the background thread in
        /// RunNotification waits on it to end the prompt loop.
        /// </summary>
        private readonly EventWaitHandle _namedMrse = new EventWaitHandle(false, EventResetMode.ManualReset, "9836b9ea-5356-4a61-b80b-73aacb660b4b");
        /// <summary>
        /// Auto-reset: each Set lets exactly one WaitOne through, whether it comes from
        /// PromptNotification, the postpone timer or the named-event thread.
        /// </summary>
        public static readonly AutoResetEvent Waiter = new AutoResetEvent(false);

        private static DispatcherTimer _wakeUpShutdownTimer;
        private static DispatcherTimer _checkEventLog;
        /// <summary>
        /// Keeps later polls that still find the same entry from showing the balloon again.
        /// </summary>
        private static bool _notificationShown;
        private IKernel _kernel;
        private Mutex _singleInstanceMutex;
        private Timer _timer;
        private Thread _waitableThread;
        /// <summary>
        /// A field initializer, so the hidden window and its wake-up timers exist before the
        /// constructor's body runs.
        /// </summary>
        private readonly Window _owner = CreateMainWindow();

        public AppBootstrapper()
            : base(true)
        {
            Logger.BeginSession();
            CultureUtils.SetCulture(AppSettings.Default.CurrentLanguage);
        }

        protected override void Configure()
        {
            _kernel = new StandardKernel(new SystemWrapperModule());
            _kernel.Bind<IWindowManager>().To<WindowManager>().InSingletonScope();
            _kernel.Bind<IEnergySaverService>().To<EnergySaverService>().InSingletonScope();
        }

        protected override void OnExit(object sender, EventArgs e)
        {
            Logger.Trace("Exiting application.");
            _kernel.Dispose();
            _kernel = null;

            base.OnExit(sender, e);
        }

        protected override object GetInstance(Type service, string key)
        {
            // Falls back to the base lookup only when Ninject returns null.
            return _kernel.TryGet(service) ?? base.GetInstance(service, key);
        }

        protected override IEnumerable<object> GetAllInstances(Type service)
        {
            return _kernel.GetAll(service);
        }

        protected override void BuildUp(object instance)
        {
            _kernel.Inject(instance);
        }

        protected override void OnStartup(object sender, StartupEventArgs e)
        {
            Logger.Trace("Start checking for single instance.");
            bool wasCreated;
            // Created already owned; wasCreated is false when a mutex with this name already
            // exists, meaning another instance is running.
            _singleInstanceMutex =
                new Mutex(true, "ZENSAVIK.Notifier.8ED99162-11BF-4FCA-8B43-82BDCB4A2304",
                    out wasCreated);

            if (!wasCreated)
            {
                Logger.Warn(@"Mutex has been found. Close this instance of app and redirect focus to already launched app.");
                Application.Current.Shutdown();
                return;
            }

            Logger.Trace("App started. The following arguments specified: '{0}'.", string.Join(",", e.Args));

            if (SystemUtils.IsArgumentSpecified("-sleep"))
            {
                RunNotification();
            }
            else
                if (IsWakeupMode())
                {
                    // Releases the mutex handle in wake-up mode, so a later launch can create the
                    // mutex again while this instance keeps waiting for the wake event.
                    _singleInstanceMutex.Close();
                }
        }

        private static bool IsWakeupMode()
        {
            return SystemUtils.IsArgumentSpecified("-wakeup");
        }        

        /// <summary>
        /// Blocks startup until the user is done. Each pass shows the dialog, then waits on Waiter
        /// in 5-second slices while DoEvents keeps messages flowing. Example: postponing by 30
        /// minutes returns false and arms a timer, so 30 minutes later the dialog appears again.
        /// </summary>
        private void RunNotification()
        {
            bool close = true;
            _waitableThread = new Thread(() =>
            {
                // Clears any earlier signal first; a manual-reset event left set would otherwise
                // release the wait at once.
                _namedMrse.Reset();
                _namedMrse.WaitOne();
                Application.Current.Dispatcher.BeginInvokeShutdown(DispatcherPriority.Send);
                // Writes the captured local, so once Waiter releases the loop, its condition sees
                // true and the loop exits.
                close = true;
                Waiter.Set();
            });

            _waitableThread.IsBackground = true;
            _waitableThread.Start();
            do
            {
                close = PromptNotification();
                while (!Waiter.WaitOne(TimeSpan.FromSeconds(5)))
                {
                    System.Windows.Forms.Application.DoEvents();
                }
            }
            while (!close);

            Logger.Trace("RunNotification -> exited loop. App gonna shutdown.");
            Exit();
        }

        private static void Exit()
        {
            if (Application.Current != null)
            {
                Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// Stops the one-minute auto-exit so the balloon can stay up; closing the balloon's window
        /// by any route ends the app.
        /// </summary>
        private static void ShowNotification()
        {
            Logger.Trace("Handled Wakeup. Showing baloon.");
            KillShutdownTimer();
            var view = IoC.Get<WakeUpNotificationView>();
            view.Closed += (sender, args) =>
            {
                Exit();
            };
            view.Show();
        }

        /// <summary>
        /// Looks for a System log entry from the Power-Troubleshooter source with InstanceId 1,
        /// written less than three minutes ago. An entry 2 minutes old matches; one 4 minutes old
        /// does not.
        /// </summary>
        private static void CheckForWakeUp()
        {
            var eventLog = new EventLog("System");
            var now = DateTime.Now;
            var wakeUpEvent = eventLog
                .Entries.Cast<EventLogEntry>().Where(entry => 
                    entry.Source == "Microsoft-Windows-Power-Troubleshooter" &&
                    entry.InstanceId == 1 &&
                    (now - entry.TimeWritten) < TimeSpan.FromMinutes(3)).FirstOrDefault();
            // The entry found is only tested for null, so the log's handle is released at once.
            eventLog.Dispose();

            if (wakeUpEvent != null)
            {
                KillShutdownTimer();
                if (!_notificationShown)
                {
                    ShowNotification();
                    _notificationShown = true;
                }
                
            }
        }

        /// <summary>
        /// Show followed by Hide creates the invisible, zero-size window's handle, which raises
        /// SourceInitialized, where wake-up mode starts its timers.
        /// </summary>
        private static Window CreateMainWindow()
        {
            Logger.Trace("Creating maing window.");

            var win = new Window {
                Title = "LANLETRA Notifier",   
                Opacity = 0,
                WindowStyle = WindowStyle.None,
                Width = 0,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Height = 0,
                ShowInTaskbar = false};

            win.SourceInitialized += (sender, e) =>
            {
                if (IsWakeupMode())
                {
                    KillShutdownTimer();
                    _wakeUpShutdownTimer = new DispatcherTimer { Interval = TimeSpan.FromMinutes(1) };
                    _wakeUpShutdownTimer.Tick += OnWakeupShutdownTimer;
                    _wakeUpShutdownTimer.Start();

                    if (_checkEventLog != null)
                    {
                        _checkEventLog.Stop();
                        _checkEventLog = null;
                    }

                    _checkEventLog = new DispatcherTimer {Interval = TimeSpan.FromSeconds(15)};
                    _checkEventLog.Tick += (o, args) =>
                    {
                        CheckForWakeUp();
                    };

                    _checkEventLog.Start();
                }
            };
            win.Show();
            win.Hide();

            return win;
        }

        private static void KillShutdownTimer()
        {
            if (_wakeUpShutdownTimer != null)
            {
                _wakeUpShutdownTimer.Stop();
                _wakeUpShutdownTimer = null;
            }
        }

        /// <summary>
        /// Fires a minute after the hidden window appears, unless a found wake entry has killed the
        /// timer first.
        /// </summary>
        private static void OnWakeupShutdownTimer(object state, EventArgs e)
        {
            Exit();
        }

        /// <summary>
        /// Shows the dialog modally. A postponement returns false without setting Waiter, so the
        /// loop waits for the timer; any other close sets Waiter at once and returns true.
        /// </summary>
        private bool PromptNotification()
        {
            Logger.Trace("PromptNotification({0})", "sleep");

            var viewModel = new NotificationViewModel(IoC.Get<IEnergySaverService>());

            IoC.Get<IWindowManager>().ShowDialog(viewModel);
           
            if (viewModel.IsPostponed)
            {
                Logger.Trace("Postponed.");

                var time = viewModel.SelectedInterval;
                // A zero period makes the timer fire once, after SelectedInterval. The field keeps
                // it referenced until then.
                _timer = new Timer(x =>
                {
                    Waiter.Set();
                }, null, time, TimeSpan.Zero);
                return false;
            }
            Waiter.Set();
            return true;
        }
    }
}
