namespace ZENSAVIK.UI.ViewModels
{
    /// <summary>
    /// The groups of days that quick scheduling applies to.
    /// </summary>
    public enum QuickScheduleDays
    {
        OnEveryDay,
        OnWeekend,
        OnWorkdays
    }
}
