using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using ZENSAVIK.Common.Win32;

namespace ZENSAVIK.Common.Controls
{
    /// <summary>
    /// A popup that, unlike WPF's own, does not stay above other programs' windows.
    /// </summary>
    public class NonTopmostPopup : Popup
    {
        protected override void OnOpened(EventArgs e)
        {
            base.OnOpened(e);

            var source = Child == null ? null : PresentationSource.FromVisual(Child) as HwndSource;
            if (source != null)
            {
                NativeMethods.SetWindowPos(source.Handle, NativeMethods.HWND_NOTOPMOST, 0, 0, 0, 0,
                    NativeMethods.SWP_NOMOVE | NativeMethods.SWP_NOSIZE | NativeMethods.SWP_NOACTIVATE);
            }
        }
    }
}
