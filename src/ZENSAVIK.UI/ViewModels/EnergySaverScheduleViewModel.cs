/*
 * View model for one day's energy-saver schedule, wrapping an EnergySaverSchedule model for
 * editing. Wake-up and shutdown times and their enabled flags read and write straight through to
 * the model, raising change notifications only when the value differs. Date is held here rather
 * than in the model, and the day name is derived from it using the current UI culture. Validation
 * through IDataErrorInfo never reports an error; instead it corrects a wake-up and shutdown that
 * fall at the same time.
 */
using System;
using System.ComponentModel;
using System.Threading;
using ZENSAVIK.Common;
using ZENSAVIK.Common.Extensions;
using ZENSAVIK.Common.Resources.Strings;
using ZENSAVIK.Common.Services;
using Caliburn.Micro;
using Microsoft.Win32.TaskScheduler;

namespace ZENSAVIK.UI.ViewModels
{
    public sealed class EnergySaverScheduleViewModel : EditableViewModel<EnergySaverSchedule>, IDataErrorInfo
    {
        private readonly IWindowManager _windowManager;
        private DateTime _date;

        /// <summary>
        /// Takes the window manager from the parent energy-saver view model, which it uses for the
        /// warning dialog shown during validation.
        /// </summary>
        public EnergySaverScheduleViewModel(EnergySaverSchedule model, EnergySaverViewModel energySaver)
            : this(model, energySaver != null ? energySaver.WindowManager : null)
        {
            Validator.NotNull(energySaver, "energySaver");
        }

        public EnergySaverScheduleViewModel(EnergySaverSchedule model, IWindowManager windowManager)
            : base(model)
        {
            Validator.NotNull(windowManager, "windowManager");
            _windowManager = windowManager;
            ShowDayName = true;
        }

        public DateTime WakeUpTime
        {
            get { return Model.WakeUpTime; }
            set
            {
                if (value.Equals(WakeUpTime)) return;
                Model.WakeUpTime = value;
                NotifyOfPropertyChange(() => WakeUpTime);
            }
        }

        public DateTime ShutDownTime
        {
            get { return Model.ShutDownTime; }
            set
            {
                if (value.Equals(Model.ShutDownTime)) return;
                Model.ShutDownTime = value;
                NotifyOfPropertyChange(() => ShutDownTime);
            }
        }

        public bool WakeUpEnabled
        {
            get { return Model.WakeUpEnabled; }
            set
            {
                if (value.Equals(Model.WakeUpEnabled)) return;
                Model.WakeUpEnabled = value;
                NotifyOfPropertyChange(() => WakeUpEnabled);
            }
        }

        public bool ShutDownEnabled
        {
            get { return Model.ShutDownEnabled; }
            set
            {
                if (value.Equals(Model.ShutDownEnabled)) return;
                Model.ShutDownEnabled = value;
                NotifyOfPropertyChange(() => ShutDownEnabled);
            }
        }

        /// <summary>
        /// Setting Date also notifies DayName, because DayName is computed from Date.
        /// </summary>
        public DateTime Date
        {
            get { return _date; }
            set
            {
                if (value.Equals(_date)) return;
                _date = value;
                NotifyOfPropertyChange(() => Date);
                NotifyOfPropertyChange(() => DayName);
            }
        }

        public int Day
        {
            get { return Date.Day; }
        }

        public string DayName
        {
            get
            {
                // Uses the UI culture of the calling thread, so the name follows language changes
                // once UpdateLocalizedFields re-raises it.
                return Thread.CurrentThread.CurrentUICulture.DateTimeFormat.GetDayName(Date.DayOfWeek).Capitalize();
            }
        }

        public DaysOfTheWeek DayOfWeek
        {
            get { return Model.DayOfWeek; }
        }

        public bool ShowDayName { get; set; }

        public string Error
        {
            // Returns null, so no object-level error is ever reported.
            get { return null; }
        }

        public string this[string columnName]
        {
            get
            {
                // The first two conditions together mean both wake-up and shutdown are enabled;
                // ChangeDate(DateTime.Now) is applied to both times before they are compared.
                if (WakeUpEnabled && (WakeUpEnabled == ShutDownEnabled) && WakeUpTime.ChangeDate(DateTime.Now) == ShutDownTime.ChangeDate(DateTime.Now))
                {
                    // Deferred through the dispatcher, so the dialog and the ShutDownTime change
                    // run after this getter returns rather than inside the validation call.
                    System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(new System.Action(() =>
                    {
                        _windowManager.ShowDialog(new WarningViewModel
                        {
                            Message = Text.WakeupAndShutdownCannotBeSameSleep,
                            ShowCancelButton = false
                        });
                        // Moves shutdown to 15 minutes before ToQuarterMinutes of the wake-up
                        // time, so the two times no longer match.
                        ShutDownTime = WakeUpTime.ToQuarterMinutes().AddMinutes(-15);
                    }));
                }

                // Always null: this check corrects the schedule instead of reporting an error.
                return null;
            }
        }

        public override string ToString()
        {
            // The placeholders are out of argument order: the wake-up time ({2}) is paired with
            // WakeUpEnabled ({4}), and the shutdown time ({3}) with ShutDownEnabled ({5}).
            return string.Format("{0}, {1}| up {2} ({4}), down: {3} ({5})",
                Date.Day, DayName, WakeUpTime.ToShortTimeString(), ShutDownTime.ToShortTimeString(), WakeUpEnabled, ShutDownEnabled);
        }

        public void UpdateLocalizedFields()
        {
            // Re-raises only DayName, the one property here whose text depends on the UI culture.
            NotifyNonDataChanged(() => DayName);
        }
    }
}
