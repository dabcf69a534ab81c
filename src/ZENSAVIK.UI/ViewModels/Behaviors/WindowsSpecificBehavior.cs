using ZENSAVIK.Common.Resources.Strings;
using ZENSAVIK.Common.Services;
using ZENSAVIK.Common.Services.Implementations;
using ZENSAVIK.Common.Win32;
using Caliburn.Micro;

namespace ZENSAVIK.UI.ViewModels.Behaviors
{
    /// <summary>
    /// This is the behavior class which is expected to have Windows OS specific
    /// code in its derived classes. 
    /// </summary>
    public abstract class WindowsSpecificBehavior
    {
        public abstract PcHealthCenterTaskViewModel CreatePcHealthCenterTaskViewModel(PcHealthCenterTask pcTask);

        public virtual string UsbBlockerTabDescription
        {
            get
            {
                return Text.TabUsbBlockerDescription_Win8Plus;
            }
        }

        public virtual bool CanScheduleTask(PcHealthSchedulerType task)
        {
            var result = true;

            // Task types not listed here are always allowed.
            switch (task)
            {
                case PcHealthSchedulerType.WindowsUpdate:
                    // Allowed only on Vista or earlier, and backups only on Win7 or earlier,
                    // relying on the ordering of WindowsVersion values.
                    result = SystemUtils.GetWindowVersion() <= WindowsVersion.Vista;
                    break;
                case PcHealthSchedulerType.DataBackupRestore:
                    result = SystemUtils.GetWindowVersion() <= WindowsVersion.Win7;
                    break;
            }

            return result;
        }

        public virtual void LaunchBackupApp()
        {
        }

        public virtual bool CanDisplay(Screen screen)
        {
            return true;
        }
    }
}
