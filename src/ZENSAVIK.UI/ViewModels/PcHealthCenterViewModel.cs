/*
 * Shows the PC health center tasks as an editable tab and saves the user's edits back to the
 * health center service. On activation it loads the energy saver's weekly schedule into a
 * validator, then rebuilds the task list from the service, building each row through a
 * Windows-specific factory. Saving sends only the tasks the changeable collection has recorded as
 * changed, then clears that record. Restoring defaults asks for confirmation, resets the service
 * and reloads the list. Validate checks an enabled task's day and time against the schedule and
 * returns a localized message, or null when the time is acceptable.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using ZENSAVIK.Common;
using ZENSAVIK.Common.Resources.Strings;
using ZENSAVIK.Common.Services;
using ZENSAVIK.UI.ViewModels.Behaviors;
using ZENSAVIK.UI.ViewModels.Validation;
using Caliburn.Micro;

namespace ZENSAVIK.UI.ViewModels
{
    public sealed class PcHealthCenterViewModel : ScreenBaseViewModel
    {
        #region Services

        private readonly IEnergySaverService _energySaver;
        private readonly IPCHealthCenterService _healthCenter;

        #endregion

        #region Dependency

        private readonly RestoreDefaultsViewModel _restoreDefaultsDialog;

        #endregion

        #region Properties

        /// <summary>
        /// Tasks reads and replaces this wrapper's Items, and OnSaveChanges reads and clears its
        /// ChangedItems.
        /// </summary>
        private readonly ChangeableCollection<PcHealthCenterTaskViewModel, PcHealthCenterTask> _tasksWrapper;

        public ObservableCollection<PcHealthCenterTaskViewModel> Tasks
        {
            get
            {
                return _tasksWrapper.Items;
            }
            set
            {
                _tasksWrapper.Items = value;
                NotifyOfPropertyChange(() => Tasks);
            }
        }

        /// <summary>
        /// OnActivate rebuilds its timeline only when the schedule is not null, so a null schedule
        /// leaves the previous timeline in place; Validate queries it.
        /// </summary>
        private readonly EnergySaverValidator _validator = new EnergySaverValidator();

        #endregion

        #region Constructors

        public PcHealthCenterViewModel(IPCHealthCenterService healthCenter, IEnergySaverService energySaver,
            RestoreDefaultsViewModel restoreDefaultsDialog) : base(restoreDefaultsDialog.WindowManager)
        {
            Validator.NotNull(healthCenter, "healthCenter");
            Validator.NotNull(restoreDefaultsDialog, "restoreDefaultsDialog");
            Validator.NotNull(energySaver, "energySaver");

            _restoreDefaultsDialog = restoreDefaultsDialog;
            _healthCenter = healthCenter;
            _energySaver = energySaver;

            _tasksWrapper = new ChangeableCollection<PcHealthCenterTaskViewModel, PcHealthCenterTask>(this);
        }

        #endregion

        #region Base Overrides

        /// <summary>
        /// The timeline is rebuilt before the task rows are created, so Validate already uses the
        /// current schedule when the rows appear.
        /// </summary>
        protected override void OnActivate()
        {
            var schedule = _energySaver.GetWeeklySchedule();
            if (schedule != null)
            {
                _validator.BuildTimeline(schedule);
            }

            var tasks = _healthCenter.GetTasks();
            ShowTasks(tasks);

            base.OnActivate();
        }

        /// <summary>
        /// After the first load the same collection instance is cleared and refilled rather than
        /// replaced, so anything bound to Tasks keeps its reference. A null sequence leaves the
        /// list empty. Rows for which the factory returns null are skipped: three tasks with one
        /// null view model give two rows.
        /// </summary>
        private void ShowTasks(IEnumerable<PcHealthCenterTask> tasks)
        {
            if (Tasks == null)
            {
                Tasks = new ObservableCollection<PcHealthCenterTaskViewModel>();
            }

            Tasks.Clear();

            if (tasks != null)
            {
                WindowsSpecificBehavior windowsBehavior = IoC.Get<WindowsSpecificBehavior>();

                foreach (PcHealthCenterTask task in tasks)
                {
                    PcHealthCenterTaskViewModel viewModel = windowsBehavior.CreatePcHealthCenterTaskViewModel(task);

                    if (viewModel != null)
                    {
                        viewModel.Owner = this;
                        Tasks.Add(viewModel);
                    }
                }
            }
        }

        /// <summary>
        /// Nothing happens unless the dialog returns true. The finally block reloads the tasks even
        /// when the reset throws, so the list shows whatever state the service was left in. The
        /// exception still propagates after the reload.
        /// </summary>
        public void RestoreDefaults()
        {
            bool confirmed = _restoreDefaultsDialog.ShowDialog();
            if (confirmed)
            {
                try
                {
                    _healthCenter.RestoreDefaults();
                }
                finally
                {
                    IList<PcHealthCenterTask> tasks = _healthCenter.GetTasks();
                    ShowTasks(tasks);
                }
            }
        }

        /// <summary>
        /// Tasks are saved in ChangedItems order. If SaveTask throws partway through, the clear and
        /// the base call are skipped, and the record still holds every changed task, including
        /// those already saved. When nothing changed, only the base call runs.
        /// </summary>
        protected override void OnSaveChanges()
        {
            if (_tasksWrapper.ChangedItems.Any())
            {
                foreach (var task in _tasksWrapper.ChangedItems)
                {
                    _healthCenter.SaveTask(task.Model);
                }

                _tasksWrapper.ClearChangedItems();
            }

            base.OnSaveChanges();
        }

        /// <summary>
        /// A null or disabled task always passes with null. The reserved-time check runs first, so
        /// a time that is both too close to a shutdown and inside a sleep period reports only the
        /// shutdown message. The same reserved-time setting passed to HasEnoughTime is formatted
        /// into that message.
        /// </summary>
        public string Validate(PcHealthCenterTaskViewModel task)
        {
            if (task != null && task.IsEnabled)
            {
                if (!_validator.HasEnoughTime(task.TimeOfDay, task.DayOfWeek, AppSettings.Default.PcHeathTaskReservedTime))
                {
                    return
                        string.Format(
                            Text
                            .
                            PcHealthCenterViewModel_Validate_Computer_scheduled_to_turn_off_in_less_than__0__minutes_,
                            AppSettings.Default.PcHeathTaskReservedTime);
                }
                if (_validator.IsSleepTime(task.TimeOfDay, task.DayOfWeek))
                {
                    return Text.PcHealthCenterViewModel_Validate_Computer_scheduled_to_sleep_at_this_time;
                }
            }

            return null;
        }

        /// <summary>
        /// Refreshes the localized text of each non-null row before the base class handles the
        /// culture change.
        /// </summary>
        protected override void OnCultureChanged()
        {
            if (Tasks != null)
            {
                foreach (PcHealthCenterTaskViewModel task in Tasks)
                {
                    if (task != null)
                    {
                        task.UpdateLocalizedProperties();
                    }
                }
            }

            base.OnCultureChanged();
        }

        public override bool DisplayTabs
        {
            get
            {
                return true;
            }
        }

        public override bool DisplayBottomPanel
        {
            get
            {
                return false;
            }
        }

        public override string Description
        {
            get
            {
                return Text.TabPCHealthCenterDescription;
            }
        }

        public override string DisplayNameText
        {
            get
            {
                return Text.TabPCHealthCenterName;
            }
        }

        protected override string TabImageName
        {
            get
            {
                return "tab_PC-Health-Center.png";
            }
        }

        #endregion
    }
}
