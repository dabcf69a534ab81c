/*
 * Windows 7 variant of the OS-specific behavior. It supplies the older USB blocker tab text and
 * permits scheduling of every task type, skipping the base class's Windows version checks. It
 * builds task view models by task type: backup/restore only when the backup service is configured,
 * Windows Update through its specialized view model, and anything else through the generic one.
 */
using ZENSAVIK.Common;
using ZENSAVIK.Common.Resources.Strings;
using ZENSAVIK.Common.Services;
using ZENSAVIK.Common.Services.Implementations;
using Caliburn.Micro;
using System;

namespace ZENSAVIK.UI.ViewModels.Behaviors
{
    public sealed class Windows7Behavior : WindowsSpecificBehavior
    {
        #region Public Properties

        public override string UsbBlockerTabDescription
        {
            get
            {
                return Text.TabUsbBlockerDescription;
            }
        }

        #endregion Public Properties

        #region Overridden Public Methods

        public override PcHealthCenterTaskViewModel CreatePcHealthCenterTaskViewModel(
            PcHealthCenterTask pcTask)
        {
            // Checks the task before its Type is read in the switch.
            Validator.NotNull(pcTask, "pcTask");

            PcHealthCenterTaskViewModel viewModel = null;
            switch (pcTask.Type)
            {
                case PcHealthSchedulerType.DataBackupRestore:
                    // The backup service is resolved from the Caliburn IoC container on each call.
                    // If it is not configured, viewModel stays null and null is returned, so
                    // callers must handle a missing backup task.
                    if (IoC.Get<IBackupRecoverService>().IsConfigured)
                    {
                        viewModel = new PcHealthCenterTaskViewModel(pcTask);
                    }

                    break;

                case PcHealthSchedulerType.WindowsUpdate:
                    // The cast assumes every task of type WindowsUpdate is a
                    // WindowsUpdatePcHealthCenterTask; any other instance throws
                    // InvalidCastException here.
                    viewModel = new WindowsUpdateTaskViewModel((WindowsUpdatePcHealthCenterTask)pcTask);
                    break;

                default:
                    viewModel = new PcHealthCenterTaskViewModel(pcTask);
                    break;
            }
            return viewModel;
        }

        /// <summary>
        /// Unlike the base implementation, this does not consult the Windows version, so
        /// WindowsUpdate and DataBackupRestore are both allowed.
        /// </summary>
        public override bool CanScheduleTask(PcHealthSchedulerType task)
        {
            return true;
        }

        #endregion Overridden Public Methods
    }
}
