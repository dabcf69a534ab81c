/*
 * Drives the sleep-countdown dialog. Once the view loads, a 20-second dispatcher timer counts
 * Seconds down and raises Progress toward 1. At zero it puts the computer to sleep, or shows an
 * error if the energy saver service reports sleep unavailable. The user can instead postpone
 * (setting IsPostponed and leaving SelectedInterval for the caller), sleep at once, or open the
 * settings application; each action then calls TryClose.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Threading;
using ZENSAVIK.Common;
using Strings = ZENSAVIK.Common.Resources.Strings;
using ZENSAVIK.Common.Services;
using ZENSAVIK.Common.Win32;
using Caliburn.Micro;
using NLog;

namespace ZENSAVIK.Notifier.ViewModels
{
    public sealed class NotificationViewModel : Screen
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly IEnergySaverService _energySaverService;
        /// <summary>
        /// Countdown length in seconds, and also the divisor for Progress.
        /// </summary>
        private const int TotalSeconds = 20;
        private double _progress;

        private int _seconds;
        private DispatcherTimer _timer;
        private Dictionary<string, TimeSpan> _intervals;
        private TimeSpan _selectedInterval;

        /// <summary>
        /// Settings are reloaded and the language reapplied before the labels are read. The labels
        /// become dictionary keys through Add, so two labels with the same text would throw.
        /// </summary>
        public NotificationViewModel(IEnergySaverService energySaverService)
        {
            AppSettings.Default.Reload();
            CultureUtils.SetCulture(AppSettings.Default.CurrentLanguage);
            _energySaverService = energySaverService;
                       
            Intervals =
                new Dictionary<string, TimeSpan>
                {
                    {Strings.Text.Notifier15minutes, TimeSpan.FromMinutes(15)},
                    {Strings.Text.Notifier30minutes, TimeSpan.FromMinutes(30)},
                    {Strings.Text.Notifier1hour, TimeSpan.FromHours(1)},
                    {Strings.Text.Notifier2hour, TimeSpan.FromHours(2)},
                    {Strings.Text.Notifier4hours, TimeSpan.FromHours(4)},
                };

            // Defaults to the first enumerated value, which Postpone uses if the user picks
            // nothing else.
            SelectedInterval = Intervals.Values.First();
            IsPostponed = false;
        }

        /// <summary>
        /// Set only by Postpone; the bootstrapper reads it after the dialog closes to decide
        /// whether to prompt again.
        /// </summary>
        public bool IsPostponed { get; private set; }

        public string Header
        {
            get { return Strings.Text.NotifierSleepTime; }
        }

        public int Seconds
        {
            get { return _seconds; }
            set
            {
                if (value == _seconds)
                    return;

                _seconds = value;
                NotifyOfPropertyChange(() => Seconds);
            }
        }

        public double Progress
        {
            get { return _progress; }
            set
            {
                if (value.Equals(_progress))
                    return;

                _progress = value;
                NotifyOfPropertyChange(() => Progress);
            }
        }

        public Dictionary<string, TimeSpan> Intervals
        {
            get { return _intervals; }
            set
            {
                // A Dictionary compares by reference here, so only a different instance raises the
                // notification.
                if (Equals(value, _intervals))
                    return;

                _intervals = value;
                NotifyOfPropertyChange(() => Intervals);
            }
        }

        public TimeSpan SelectedInterval
        {
            get { return _selectedInterval; }
            set
            {
                if (value.Equals(_selectedInterval))
                    return;

                _selectedInterval = value;
                NotifyOfPropertyChange(() => SelectedInterval);
            }
        }
        
        protected override void OnInitialize()
        {
            base.DisplayName = "LANLETRA Pro Control Center Notifier";
            base.OnInitialize();
        }

        protected override void OnViewLoaded(object view)
        {
            Progress = 0;
            Seconds = TotalSeconds;
            base.OnViewLoaded(view);

            // Ticks once a second on the view's dispatcher, so property changes happen on the UI
            // thread. Example: after 5 ticks, Seconds is 15 and Progress is (20 - 15) / 20 = 0.25.
            // At the 20th tick, Progress reaches 1 and the timer stops before OnTimerOver runs.
            _timer = new DispatcherTimer(
                TimeSpan.FromSeconds(1), DispatcherPriority.Normal,
                (s, e) =>
                {
                    Seconds -= 1;
                    Progress = (TotalSeconds - Seconds) / (double)TotalSeconds;
                    if (Seconds == 0)
                    {
                        ((DispatcherTimer)s).Stop();
                        OnTimerOver();
                    }
                }, ((FrameworkElement)view).Dispatcher);

            _timer.Start();
        }

        /// <summary>
        /// However the dialog closes, the countdown ends with it, so it can't put the computer to
        /// sleep afterwards.
        /// </summary>
        protected override void OnDeactivate(bool close)
        {
            if (close)
            {
                _timer.Stop();
            }
            base.OnDeactivate(close);
        }
        

        /// <summary>
        /// The postponement uses whatever is already in SelectedInterval. Stopping the timer first
        /// means no sleep request can follow.
        /// </summary>
        public void Postpone()
        {
            Logger.Trace("Postpone SleepMode");
            _timer.Stop();
            IsPostponed = true;
            TryClose();
        }

        public void RunNow()
        {
            Logger.Trace("RunNow SleepMode");
            // Stopped first, so the countdown can't reach zero and run it a second time.
            _timer.Stop();
            OnTimerOver();
        }

        /// <summary>
        /// Shared by the end of the countdown and by RunNow. It closes the dialog whether or not
        /// the suspend worked, with IsPostponed still false, so the bootstrapper ends its loop.
        /// </summary>
        private void OnTimerOver()
        {
            if (_energySaverService.SleepEnabled)
            {
                const bool force = true;
                var hibernate = false;

                // hibernate false requests sleep; force suspends at once, and wake events stay
                // enabled so that the wake-up tasks can wake the computer.
                var result = NativeMethods.SetSuspendState(hibernate, force, false);
                // The return value tells whether the suspend failed; the last error then says why.
                if (!result)
                {
                    Logger.Error("Cannot put computer into sleep. Error: {0}.", Marshal.GetLastWin32Error());
                }
                else
                {
                    Logger.Trace("Putting system into sleep. SetSuspendState returned: {0}", result);
                }
            }
            else
            {
                LANLETRAMessageBox.Error(Strings.Text.SleepModeNotSupport);
            }
            TryClose();
        }

        /// <summary>
        /// Starts the settings application by a relative file name, then closes without postponing,
        /// so the prompt loop ends.
        /// </summary>
        public void EditSettings()
        {
            Logger.Trace("Opening application");
            var startInfo = new ProcessStartInfo("ZENSAVIK.UI.exe")
            {
                Arguments = "energySaver"
            };
            Process.Start(startInfo);

            TryClose();
        }
    }
}
