namespace ZENSAVIK.Common.Services.Implementations
{
    /// <summary>
    /// The Windows Update task; Allowed is false where a policy manages Windows Update.
    /// </summary>
    public sealed class WindowsUpdatePcHealthCenterTask : PcHealthCenterTask
    {
        public bool Allowed { get; set; }
    }
}
