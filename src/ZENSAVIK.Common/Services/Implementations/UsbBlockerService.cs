/*
 * Controls USB mass storage through two values in HKLM: the Start value of the USBSTOR service for
 * blocking, and WriteProtect under StorageDevicePolicies for read-only. The properties read the
 * registry on every call. A missing key or a value that isn't a DWORD reads as null, which counts
 * as neither blocked nor read-only. Writing creates a key when it is missing, and Reconnect
 * re-enumerates the device tree so the new settings reach devices already plugged in.
 */
using Microsoft.Win32;
using NLog;
using ZENSAVIK.Common.Win32;

namespace ZENSAVIK.Common.Services.Implementations
{
    /// <summary>
    /// USB storage on or off through the start type of the USBSTOR driver, and read-only through
    /// the storage device policy.
    /// </summary>
    public sealed class UsbBlockerService : IUsbBlockerService
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private const string UsbStorKey = @"SYSTEM\CurrentControlSet\Services\USBSTOR";
        private const string StoragePoliciesKey = @"SYSTEM\CurrentControlSet\Control\StorageDevicePolicies";

        /// <summary>
        /// The driver starts on demand; disabled, it doesn't start at all.
        /// </summary>
        private const int StartOnDemand = 3;
        /// <summary>
        /// A Start value of 4 means the driver is disabled.
        /// </summary>
        private const int StartDisabled = 4;

        public bool IsUsbBlocked
        {
            // Any other Start value, including a missing one, counts as not blocked.
            get { return ReadInt(UsbStorKey, "Start") == StartDisabled; }
        }

        public bool IsReadOnly
        {
            get { return ReadInt(StoragePoliciesKey, "WriteProtect") == 1; }
        }

        public void TurnLock(bool isLocked)
        {
            Logger.Trace("USB storage locked: {0}.", isLocked);
            // Unlocking always writes 3, whatever start type was set before.
            WriteInt(UsbStorKey, "Start", isLocked ? StartDisabled : StartOnDemand);
        }

        public void MakeReadOnly(bool isReadOnly)
        {
            Logger.Trace("USB storage read-only: {0}.", isReadOnly);
            WriteInt(StoragePoliciesKey, "WriteProtect", isReadOnly ? 1 : 0);
        }

        public void Reconnect()
        {
            int root;
            // With a null device ID, CM_Locate_DevNode finds the root of the device tree; 0 is
            // success, and on any other result nothing is re-enumerated.
            if (NativeMethods.CM_Locate_DevNode(out root, null, 0) == 0)
            {
                // The synchronous flag makes the call return only after enumeration has finished;
                // the result is logged and not thrown.
                int result = NativeMethods.CM_Reenumerate_DevNode(root, NativeMethods.CM_REENUMERATE_SYNCHRONOUS);
                Logger.Trace("Devices enumerated again. Result: {0}.", result);
            }
        }

        private static int? ReadInt(string keyName, string valueName)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(keyName))
            {
                // The `as int?` cast turns a value of any other type, such as a string, into null.
                return key == null ? null : key.GetValue(valueName) as int?;
            }
        }

        private static void WriteInt(string keyName, string valueName, int value)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(keyName))
            {
                // Written as a DWORD, so that ReadInt reads it back as an int.
                key.SetValue(valueName, value, RegistryValueKind.DWord);
            }
        }
    }
}
