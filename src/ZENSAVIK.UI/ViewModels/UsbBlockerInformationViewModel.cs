/*
 * Screen with a single action that starts RunDll32 with the runas verb to open the hotplug.dll
 * control panel applet, then closes itself whether or not the process started.
 */
using System.ComponentModel;
using System.Diagnostics;
using Caliburn.Micro;

namespace ZENSAVIK.UI.ViewModels
{
    public sealed class UsbBlockerInformationViewModel : Screen
    {
        public void EjectUsb()
        {
            var info = new ProcessStartInfo
                       {
                           UseShellExecute = true,
                           FileName = "RunDll32.exe",
                           Verb = "runas",
                           Arguments = "shell32.dll,Control_RunDLL hotplug.dll"
                       };
            try
            {
                Process.Start(info);
            }
            catch (Win32Exception)
            {
                // The start fails when the user declines the elevation prompt; the dialog still
                // closes.
            }
            TryClose();
        }
    }
}
