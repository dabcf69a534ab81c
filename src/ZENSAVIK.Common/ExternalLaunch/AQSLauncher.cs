/*
 * Drives an external application through Win32 window messages. The constructor looks up the
 * application's main window by class and title, and registers the shared message only when that
 * window is found. Later calls send numbered commands through SendMessageTimeout. Launch falls
 * back to opening a web page when enabling or showing fails.
 */
using ZENSAVIK.Common.Win32;
using System;
using System.Runtime.InteropServices;

namespace ZENSAVIK.Common.ExternalLaunch
{
    public sealed class AQSLauncher : IExternalAppLauncher
    {
        private const string AQSWindowClassName = "ApxAccCmdWndClass";
        private const string AQSWindowName = "AppEx-Accelerator-Main";
        private const string AQSMessage = "AppEx-Interprocess-Message";
        private const int ShowCommand = 0;
        private const int EnabledCommand = 1;
        private const int IsEnabledCommand = 2;
        private const string AQSInternetPath = @"http://support.vendor.example/kb-articles/QuickStreamTechnology.aspx";

        private int _message;
        private int _window;

        public AQSLauncher()
        {
            Init();
        }

        /// <summary>
        /// The window handle is captured once, in the constructor, so both properties reflect the
        /// state at construction; a window that appears later is not seen.
        /// </summary>
        public bool IsInstalled => _window != 0;

        public bool IsRunning => _window != 0 && ExecCommand(new UIntPtr(IsEnabledCommand), IntPtr.Zero) == 0;

        public bool CanDisplay => true;

        public void Launch()
        {
            // Enables first, then shows. A nonzero result at either step opens the web page
            // instead.
            int result = ExecCommand(new UIntPtr(EnabledCommand), new IntPtr(1));
            if (result == 0)
            {
                result = ExecCommand(new UIntPtr(ShowCommand), new IntPtr(1));
                if (result == 0)
                {
                    NativeMethods.BringWindowToTop(new IntPtr(_window));
                }
                else
                {
                    SystemUtils.OpenUrl(AQSInternetPath);
                }
            }
            else
            {
                SystemUtils.OpenUrl(AQSInternetPath);
            }
        }

        private void Init()
        {
            _window = NativeMethods.FindWindow(AQSWindowClassName, AQSWindowName);

            if (_window != 0)
            {
                _message = NativeMethods.RegisterWindowMessage(AQSMessage);
            }
        }

        private int ExecCommand(UIntPtr command, IntPtr param)
        {
            UIntPtr result;
            // Returns the window's reply when the send succeeds, and the last Win32 error code
            // when it fails, after waiting at most 5000 ms. Callers here treat a result of zero as
            // success.
            return (int)(NativeMethods.SendMessageTimeout(new IntPtr(_window), (uint)_message, command, param, 0x0002, 5000, out result) != 0 ? result.ToUInt32() : (uint)Marshal.GetLastWin32Error());
        }
    }
}
