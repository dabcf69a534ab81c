/*
 * Chooses which view model represents each PC health task and which task types may be scheduled.
 * The data backup task gets a view model only when the backup service resolved from the
 * Caliburn.Micro IoC container reports IsConfigured, so the factory can return null. Windows
 * Update tasks get their own view model and are refused for scheduling.
 */
using ZENSAVIK.Common;
using ZENSAVIK.Common.Services;
using ZENSAVIK.Common.Services.Implementations;
using Caliburn.Micro;

namespace ZENSAVIK.UI.ViewModels.Behaviors
{
    public sealed class Windows80Behavior : WindowsSpecificBehavior
    {
        public override PcHealthCenterTaskViewModel CreatePcHealthCenterTaskViewModel(PcHealthCenterTask pcTask)
        {
            Validator.NotNull(pcTask, "pcTask");

            PcHealthCenterTaskViewModel viewModel = null;
            switch (pcTask.Type)
            {
                case PcHealthSchedulerType.DataBackupRestore:
                    // When the service is not configured, viewModel stays null and callers receive
                    // null for this task.
                    if (IoC.Get<IBackupRecoverService>().IsConfigured)
                    {
                        viewModel = new PcHealthCenterTaskViewModel(pcTask);
                    }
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

        public override bool CanScheduleTask(PcHealthSchedulerType task)
        {
            bool result = true;

            // Every type other than WindowsUpdate keeps the default of true.
            switch (task)
            {
                case PcHealthSchedulerType.WindowsUpdate:
                    result = false;
                    break;
            }

            return result;
        }
    }
}
