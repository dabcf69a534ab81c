namespace ZENSAVIK.Common.Services
{
    public interface IUsbBlockerService
    {
        bool IsUsbBlocked { get; }

        bool IsReadOnly { get; }

        void TurnLock(bool isLocked);

        void MakeReadOnly(bool isReadOnly);

        /// <summary>
        /// Has Windows enumerate the devices again, so that the settings apply to those plugged in.
        /// </summary>
        void Reconnect();
    }
}
