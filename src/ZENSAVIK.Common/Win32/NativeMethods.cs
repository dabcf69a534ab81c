/*
 * Declares the user32, cfgmgr32 and powrprof functions that the suite calls through P/Invoke,
 * together with the window message and the constants passed to them.
 */
using System;
using System.Runtime.InteropServices;

namespace ZENSAVIK.Common.Win32
{
    /// <summary>
    /// The user32 and powrprof calls that the suite makes.
    /// </summary>
    public static class NativeMethods
    {
        /// <summary>
        /// Registered under one name, so every instance of the UI gets the same message: a second
        /// instance broadcasts it to bring the first one forward.
        /// </summary>
        public static readonly int WM_SHOWME = RegisterWindowMessage("WM_SHOWME_ZENSAVIK_UI");

        /// <summary>
        /// Used as insertAfter for SetWindowPos: it places the window above all non-topmost windows
        /// and removes any topmost status.
        /// </summary>
        public static readonly IntPtr HWND_NOTOPMOST = new IntPtr(-2);

        /// <summary>
        /// Flags for SetWindowPos, combined with OR: keep the size, keep the position and don't
        /// activate, so the call changes only the Z order.
        /// </summary>
        public const uint SWP_NOSIZE = 0x0001;
        public const uint SWP_NOMOVE = 0x0002;
        public const uint SWP_NOACTIVATE = 0x0010;

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern int FindWindow(string className, string windowName);

        /// <summary>
        /// Every caller that registers the same string in a session gets the same number back; 0
        /// means failure.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern int RegisterWindowMessage(string message);

        /// <summary>
        /// Nonzero on success. The receiver's reply lands in result, and timeout in milliseconds
        /// limits how long a hung window can block the caller.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern int SendMessageTimeout(IntPtr hWnd, uint msg, UIntPtr wParam, IntPtr lParam, uint flags, uint timeout, out UIntPtr result);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool BringWindowToTop(IntPtr hWnd);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SetWindowPos(IntPtr hWnd, IntPtr insertAfter, int x, int y, int width, int height, uint flags);

        /// <summary>
        /// With flags 0 the key goes down; with KEYEVENTF_KEYUP (2) it comes up, as KeyboardSend
        /// does.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern void keybd_event(byte virtualKey, byte scanCode, uint flags, UIntPtr extraInfo);

        /// <summary>
        /// Flag for CM_Reenumerate_DevNode: it returns only after the device's subtree has been
        /// enumerated.
        /// </summary>
        public const int CM_REENUMERATE_SYNCHRONOUS = 0x00000001;

        /// <summary>
        /// Finds a device node by its instance ID and returns 0 (CR_SUCCESS) when it is found.
        /// </summary>
        [DllImport("cfgmgr32.dll", CharSet = CharSet.Unicode)]
        public static extern int CM_Locate_DevNode(out int devInst, string deviceId, int flags);

        [DllImport("cfgmgr32.dll")]
        public static extern int CM_Reenumerate_DevNode(int devInst, int flags);

        /// <summary>
        /// hibernate true hibernates, false sleeps; false is returned on failure, with the reason
        /// in the last Win32 error.
        /// </summary>
        [DllImport("powrprof.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool SetSuspendState(bool hibernate, bool forceCritical, bool disableWakeEvent);

        [DllImport("powrprof.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool IsPwrSuspendAllowed();
    }
}
