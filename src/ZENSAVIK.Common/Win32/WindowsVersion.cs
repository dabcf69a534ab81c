namespace ZENSAVIK.Common.Win32
{
    /// <summary>
    /// Windows releases in release order, so that versions compare with &lt; and &gt;.
    /// </summary>
    public enum WindowsVersion
    {
        WinXP,
        Vista,
        Win2008,
        Win7,
        Win8,
        Win8_1,
        Win10
    }
}
