namespace ZENSAVIK.Common.ExternalLaunch
{
    /// <summary>
    /// A program outside the suite that the Home screen can start.
    /// </summary>
    public interface IExternalAppLauncher
    {
        bool CanDisplay { get; }

        void Launch();
    }
}
