/*
 * Starts wireless display projection by finding a client window by class and title, then
 * simulating Win+P on Windows 8 or posting an application message to that window on later
 * versions. When no window is found, it posts the same message to a fixed handle and opens an
 * information page.
 */
using ZENSAVIK.Common.Win32;

namespace ZENSAVIK.Common.ExternalLaunch
{
    public sealed class WirelessDisplayLauncher : IExternalAppLauncher
    {
        private const string WndClass = "LANLETRA EEU Client";
        private const string WndName = "LANLETRA EEU Client";
        private const int WM_APP_ONE_TOUCH_MIRACAST = 0x8891;
        private const string WirelessDisplayInternetPath = "http://www.vendor.example/en-us/innovations/software-technologies/wireless-display";

        public bool CanDisplay
        {
            get
            {
                // The launcher is offered only on Windows 8 or newer, which matches the two
                // branches Launch handles.
                return SystemUtils.IsWindows8OrNewer();
            }
        }

        public void Launch()
        {
            // FindWindow gives 0 when no window matches both the class and the title.
            int wnd = GetLanletraClientWindow();
            if (wnd != 0)
            {
                if (SystemUtils.GetWindowVersion() == WindowsVersion.Win8)
                {
                    // Both keys are pressed before either is released, so the system receives them
                    // as the Win+P combination.
                    KeyboardSend.KeyDown(System.Windows.Forms.Keys.LWin);
                    KeyboardSend.KeyDown(System.Windows.Forms.Keys.P);

                    KeyboardSend.KeyUp(System.Windows.Forms.Keys.LWin);
                    KeyboardSend.KeyUp(System.Windows.Forms.Keys.P);
                }
                else
                {
                    NativeMethods.PostMessage((System.IntPtr)wnd, WM_APP_ONE_TOUCH_MIRACAST, System.IntPtr.Zero, System.IntPtr.Zero);
                }
            }
            else
            {
                // The browser page opens right after posting, whether or not anything handles the
                // message.
                NativeMethods.PostMessage((System.IntPtr)0xffff, WM_APP_ONE_TOUCH_MIRACAST, System.IntPtr.Zero, System.IntPtr.Zero);
                SystemUtils.OpenUrl(WirelessDisplayInternetPath);
            }
        }

        private static int GetLanletraClientWindow()
        {
            return NativeMethods.FindWindow(WndClass, WndName);
        }
    }
}
