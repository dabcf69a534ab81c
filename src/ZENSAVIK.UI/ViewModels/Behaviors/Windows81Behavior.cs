/*
 * Chooses view models, screen visibility and scheduling rules for PC health tasks, like the
 * sibling behavior but with different choices. The backup task always gets a
 * Windows81BackupTaskViewModel, which can launch a backup, with no configuration check. The
 * DataBackupViewModel screen is hidden, and both WindowsUpdate and DataBackupRestore are refused
 * for scheduling.
 */
using System;
using ZENSAVIK.Common;
using ZENSAVIK.Common.Services;
using ZENSAVIK.Common.Services.Implementations;
using Caliburn.Micro;

namespace ZENSAVIK.UI.ViewModels.Behaviors
{
    public sealed class Windows81Behavior : WindowsSpecificBehavior
    {
        public override PcHealthCenterTaskViewModel CreatePcHealthCenterTaskViewModel(PcHealthCenterTask pcTask)
        {
            Validator.NotNull(pcTask, "pcTask");

            PcHealthCenterTaskViewModel viewModel = null;
            switch (pcTask.Type)
            {
                case PcHealthSchedulerType.DataBackupRestore:
                    // No IsConfigured check here, so the backup task never yields null.
                    viewModel = new Windows81BackupTaskViewModel(pcTask);
                    break;
                case PcHealthSchedulerType.WindowsUpdate:
                    // The cast throws InvalidCastException if a task of this type is not a
                    // WindowsUpdatePcHealthCenterTask.
                    viewModel = new WindowsUpdateTaskViewModel((WindowsUpdatePcHealthCenterTask)pcTask);
                    break;
                default:
                    viewModel = new PcHealthCenterTaskViewModel(pcTask);
                    break;
            }

            return viewModel;
        }

        public override bool CanDisplay(Screen screen)
        {
            // The type comparison is exact, so a subclass of DataBackupViewModel is not hidden
            // here and falls through to the base rule.
            if (screen != null && screen.GetType() == typeof(DataBackupViewModel))
            {
                return false;
            }
            return base.CanDisplay(screen);
        }

        public override bool CanScheduleTask(PcHealthSchedulerType task)
        {
            bool result = true;

            switch (task)
            {
                // Both cases fall into the same branch; every other type stays schedulable.
                case PcHealthSchedulerType.WindowsUpdate:
                case PcHealthSchedulerType.DataBackupRestore:
                    result = false;
                    break;
            }
            return result;
        }
    }
}
