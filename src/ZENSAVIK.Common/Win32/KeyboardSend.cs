using System;
using System.Windows.Forms;

namespace ZENSAVIK.Common.Win32
{
    /// <summary>
    /// Presses and releases keys as if they were typed.
    /// </summary>
    public static class KeyboardSend
    {
        private const uint KeyEventKeyUp = 0x0002;

        public static void KeyDown(Keys key)
        {
            NativeMethods.keybd_event((byte)key, 0, 0, UIntPtr.Zero);
        }

        public static void KeyUp(Keys key)
        {
            NativeMethods.keybd_event((byte)key, 0, KeyEventKeyUp, UIntPtr.Zero);
        }
    }
}
