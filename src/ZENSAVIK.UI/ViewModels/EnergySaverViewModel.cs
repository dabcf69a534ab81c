/*
 * Shows and edits a seven-day energy schedule, and reports which enabled PC health tasks would
 * fall into sleep time or lack enough free time under it. On activation the schedule is read from
 * the energy saver service and the health tasks from the PC health service. The schedule is
 * wrapped as one view model per day, starting at the first date of the current week. Validation
 * then fills Errors. Edits are tracked by the changeable collection, and saving sends only the
 * changed day models back to the service. Update rebuilds the days once the week containing Now
 * changes, and restoring defaults or changing culture also refreshes the view.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using ZENSAVIK.Common;
using ZENSAVIK.Common.Extensions;
using ZENSAVIK.Common.Resources.Strings;
using ZENSAVIK.Common.Services;
using ZENSAVIK.Common.Services.Implementations;
using ZENSAVIK.UI.Common;
using ZENSAVIK.UI.ViewModels.Behaviors;
using ZENSAVIK.UI.ViewModels.Validation;
using Caliburn.Micro;
using NLog;


namespace ZENSAVIK.UI.ViewModels
{
    /// <summary>
    /// Main ViewModel on EnergySaverView
    /// </summary>
    public class EnergySaverViewModel : AutoUpdateScreenViewModelBase
    {
        /// <summary>
        /// Loop count in DisplaySchedule: exactly one view model is built per day, whatever the
        /// service returns.
        /// </summary>
        private const int DaysInWeek = 7;

        private readonly IEnergySaverService _energySaverService;
        private readonly IPCHealthCenterService _pcHealthService;

        private readonly EnergySaverValidator _validator = new EnergySaverValidator();
        private readonly RestoreDefaultsViewModel _restoreDefaultsDialog;


        /// <summary>
        /// Exposes the day view models as Items and records which of them were edited;
        /// OnSaveChanges reads that record and then clears it.
        /// </summary>
        private readonly ChangeableCollection<EnergySaverScheduleViewModel, EnergySaverSchedule> _weeklyScheduleWrapper;


        private string _errors;
        private bool _quickScheduleVisible;


        private IList<PcHealthCenterTask> _tasks;

        /// <summary>
        /// Update compares the week of this value with the week of Now. It starts at the
        /// NotInitialized marker and is set to Now each time a different week is detected.
        /// </summary>
        private DateTime _lastTodayValue = DateTimeExtensions.NotInitialized;
        /// <summary>
        /// Virtual so a derived class can supply its own clock; both DisplaySchedule and Update
        /// take the current date from here.
        /// </summary>
        protected virtual DateTime Now
        {
            get { return DateTime.Now; }
        }

        /// <summary>
        /// Represents weekly schedule from Monday to Sunday
        /// </summary>
        public ObservableCollection<EnergySaverScheduleViewModel> WeeklySchedule
        {
            get { return _weeklyScheduleWrapper.Items; }
            set
            {
                if (Equals(value, _weeklyScheduleWrapper.Items)) return;
                _weeklyScheduleWrapper.Items = value;
                NotifyOfPropertyChange(() => WeeklySchedule);
            }
        }

        public bool QuickScheduleVisible
        {
            get { return _quickScheduleVisible; }
            set
            {
                if (value.Equals(_quickScheduleVisible)) return;
                _quickScheduleVisible = value;
                NotifyOfPropertyChange(() => QuickScheduleVisible);
                // QuickScheduleNotVisible is computed from this flag, so both bindings must be
                // told it changed.
                NotifyOfPropertyChange(() => QuickScheduleNotVisible);
            }
        }

        public string Errors
        {
            get { return _errors; }
            set
            {
                if (value == _errors) return;
                _errors = value;
                NotifyOfPropertyChange(() => Errors);
                // HasErrors is derived from Errors, so its binding is refreshed together with it.
                NotifyOfPropertyChange(() => HasErrors);
            }
        }

        public bool HasErrors
        {
            get { return !string.IsNullOrEmpty(Errors); }
        }

        public bool QuickScheduleNotVisible
        {
            get { return !QuickScheduleVisible; }
        }

        /// <summary>
        /// Ctor for design and runtime
        /// </summary>
        public EnergySaverViewModel(IEnergySaverService energySaverService, RestoreDefaultsViewModel restoreDefaultsDialog, IPCHealthCenterService pcHealthService)
            : base(restoreDefaultsDialog.WindowManager)
        {
            Validator.NotNull(energySaverService, "energySaverService");
            Validator.NotNull(restoreDefaultsDialog, "restoreDefaultsDialog");
            Validator.NotNull(pcHealthService, "pcHealthService");

            // The collection wrapper gets this view model as its owner.
            _weeklyScheduleWrapper = new ChangeableCollection<EnergySaverScheduleViewModel, EnergySaverSchedule>(this);

            _restoreDefaultsDialog = restoreDefaultsDialog;
            _energySaverService = energySaverService;
            _pcHealthService = pcHealthService;
        }

        /// <summary>
        /// Called by UI button.
        /// Shows questions dialog and restores defaults if it was confirmed by user.
        /// </summary>
        public void RestoreDefaults()
        {
            // ShowDialog returns true only when the user confirms; otherwise nothing is restored.
            if (_restoreDefaultsDialog.ShowDialog())
            {
                Logger.Trace("Restore default energy schedule was clicked");
                ApplyDefaults();
            }
        }

        private void ApplyDefaults()
        {
            try
            {
                // The finally block reloads the schedule from the service even when this call
                // throws. The exception still propagates afterwards.
                _energySaverService.RestoreDefaults();
            }
            finally
            {
                // even if exception was happened - refresh the UI.
                IList<EnergySaverSchedule> schedule = _energySaverService.GetWeeklySchedule();
                DisplaySchedule(schedule);
            }
        }

        protected override void OnActivate()
        {
            DisplayWeeklySchedule();
            // Tasks are loaded after the schedule is displayed. The CheckErrors call inside
            // DisplaySchedule therefore sees no tasks on first activation and yields null, and the
            // next line runs the real validation.
            _tasks = _pcHealthService.GetTasks();
            CheckErrors();
            base.OnActivate();
        }

        private void DisplaySchedule(IList<EnergySaverSchedule> weeklySchedule)
        {
            // The collection is created lazily on first display and reused afterwards; it is only
            // cleared and refilled.
            if (WeeklySchedule == null)
            {
                WeeklySchedule = new ObservableCollection<EnergySaverScheduleViewModel>();
            }
            WeeklySchedule.Clear();

            // A null schedule from the service leaves the week empty, and validation then sees no
            // days.
            if (weeklySchedule != null)
            {
                // Days are laid out from the first date of the week containing Now, advancing one
                // day per iteration.
                DateTime date = Now.FirstDateOfWeek();
                for (int i = 0; i < DaysInWeek; i++)
                {
                    EnergySaverSchedule model = null;
                    try
                    {
                        // The model's DayOfWeek is a bit flag of 2 to the power of the .NET
                        // DayOfWeek. For example, Sunday (0) maps to 1, Wednesday (3) to 8 and
                        // Saturday (6) to 64. Single throws when no record or more than one record
                        // has that flag.
                        model = weeklySchedule.Single(x => (int)x.DayOfWeek == (int)Math.Pow(2, (int)date.DayOfWeek ));
                    }
                    catch (InvalidOperationException ex)
                    // more than one or zero records meet query in weeklySchedule.
                    {
                        // The lookup failure is rethrown as InvalidProgramException, with the
                        // original exception kept as the inner exception.
                        throw new InvalidProgramException("Weekly schedule may contain more than one or none schedule for a specific day.", ex);
                    }
                    var viewModel = new EnergySaverScheduleViewModel(model, this)
                    {
                        Date = date,
                    };
                    WeeklySchedule.Add(viewModel);

                    date = date.AddDays(1);
                }
            }

            CheckErrors();
        }

        public override void Update()
        {
            // Only the dates of the week's first day are compared, with their time set to
            // midnight. A later call in the same week therefore does nothing, and the first call
            // after crossing into another week reloads the schedule.
            if (_lastTodayValue.FirstDateOfWeek().ChangeTime(0, 0) != Now.FirstDateOfWeek().ChangeTime(0, 0))
            {
                _lastTodayValue = Now;
                DisplayWeeklySchedule();
            }
        }

        private void DisplayWeeklySchedule()
        {
            IList<EnergySaverSchedule> weeklySchedule = _energySaverService.GetWeeklySchedule();
            DisplaySchedule(weeklySchedule);
        }

        protected override void OnSaveChanges()
        {
            // Only edited days are sent, so an unchanged schedule makes no service call.
            if (_weeklyScheduleWrapper.ChangedItems.Any())
            {
                _energySaverService.SaveWeeklySchedule(_weeklyScheduleWrapper.ChangedItems.Select(x => x.Model).ToArray());
                // Clearing after the service call means a throwing save keeps the edits marked as
                // pending.
                _weeklyScheduleWrapper.ClearChangedItems();
            }
        
            base.OnSaveChanges();
        }

        public void QuickSchedule()
        {
            // The dialog receives the live WeeklySchedule collection, so its changes apply to the
            // same day view models shown here.
            var vm = new QuickSchedulingViewModel(_restoreDefaultsDialog.WindowManager, WeeklySchedule);
            // The settings dictionary passes StaysOpen as true to the window manager for this
            // dialog.
            _restoreDefaultsDialog.WindowManager.ShowDialog(vm, null, new Dictionary<string, object>() { { "StaysOpen", true } });
        }

        protected override void OnNotifyChanges()
        {
            // Any change reported by an editable child re-runs validation, so Errors follows edits
            // immediately.
            CheckErrors();
        }

        private void CheckErrors()
        {
            Errors = UpdateAndValidate();
        }

        protected override void OnCultureChanged()
        {
            // The conflict message comes from localized resources, so it is rebuilt in the new
            // culture.
            CheckErrors();
            //need to refresh schedule tab view names as they depended on culture
            if (WeeklySchedule != null)
            {
                foreach (var item in WeeklySchedule)
                {
                    if (item != null)
                    {
                        item.UpdateLocalizedFields();
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when tasks or days are not loaded yet, or when nothing conflicts. Otherwise
        /// it returns a header line, one line per conflicting task and a closing hint.
        /// </summary>
        protected virtual string UpdateAndValidate()
        {
            string res = null;
            if (_tasks != null && WeeklySchedule != null)
            {
                // The validator's timeline is rebuilt from every day model before any task is
                // checked against it.
                _validator.BuildTimeline(WeeklySchedule.Select(x => x.Model).ToArray());

                StringBuilder str = null;
                // Resolved once per validation run and shared by all task checks.
                var windowsSpecific = IoC.Get<WindowsSpecificBehavior>();
                foreach (PcHealthCenterTask task in _tasks)
                {
                    // Both conditions must hold: the task must be checkable on this system and
                    // also enabled.
                    if (CanValidateTask(task, windowsSpecific))
                    if (task.IsEnabled)
                    {
                        // A task conflicts when it starts during sleep time, or when fewer than
                        // the configured reserved minutes of awake time follow its start.
                        bool hasNotEnoughTime = !_validator.HasEnoughTime(task.TimeOfDay, task.DayOfWeek, AppSettings.Default.PcHeathTaskReservedTime);
                        bool isSleepTime = _validator.IsSleepTime(task.TimeOfDay, task.DayOfWeek);
                        if (isSleepTime || hasNotEnoughTime)
                        {
                            // The header is added only on the first conflict, so with no conflicts
                            // str stays null and HasErrors becomes false.
                            if (str == null)
                            {
                                str = new StringBuilder(Text.EnergySaverViewModel_UpdateAndValidate_The_following_tasks_conflict_with_this_schedule_);
                                str.Append(Environment.NewLine);
                            }
                            str.AppendLine(string.Format(Text.EnergySaverViewModel_UpdateAndValidate__TaskNameParagraph, task.Type.GetTypeName()));
                        }
                    }
                }

                if (str != null)
                {
                    str.AppendLine(Text.EnergySaverViewModel_UpdateAndValidate_You_can_change_settings_on_PC_Health_Center_tab_);
                    res = str.ToString();
                }
            }
            return res;
        }

        /// <summary>
        /// False for a null task or a task type the current Windows cannot schedule. A data backup
        /// and restore task counts only when the backup service reports it is configured.
        /// </summary>
        private static bool CanValidateTask(PcHealthCenterTask task, WindowsSpecificBehavior windowsSpecific)
        {
            bool res = false;
            if (task != null && windowsSpecific.CanScheduleTask(task.Type))
            {
                res = true;
                if (task.Type == PcHealthSchedulerType.DataBackupRestore)
                {
                    var backupRecover = IoC.Get<IBackupRecoverService>();
                    res = backupRecover.IsConfigured;
                }
            }
            return res;
        }

        #region Implementation of PropertyChangedBase

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        #endregion

        #region ScreenBaseViewModel

        /// <summary>
        /// Shell layout for this screen: tabs shown, bottom panel hidden, and the tab name,
        /// description and image taken from resources.
        /// </summary>
        public override bool DisplayTabs
        {
            get { return true; }
        }

        public override bool DisplayBottomPanel
        {
            get { return false; }
        }

        public override string Description
        {
            get { return Text.TabEnergySaverDescription; }
        }

        public override string DisplayNameText
        {
            get { return Text.TabEnergySaverName; }
        }

        protected override string TabImageName
        {
            get { return "tab_Energy-Saver.png"; }
        }

        #endregion

    }
}
