/*
 * Answers process and operating-system questions for the suite: command-line switches, the Windows
 * release, administrator rights, and opening a URL through the shell. GetWindowVersion starts from
 * the version the runtime reports and turns to the registry where that number can't tell releases
 * apart. IsWindows8OrNewer depends on the declaration order of WindowsVersion.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Security.Principal;
using Microsoft.Win32;
using NLog;

namespace ZENSAVIK.Common.Win32
{
    public static class SystemUtils
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// True when the process was started with <paramref name="argument"/>, case ignored.
        /// </summary>
        public static bool IsArgumentSpecified(string argument)
        {
            // Skip(1) drops the program path in the first slot. "/Silent" matches "/silent" but
            // not "silent".
            return Environment.GetCommandLineArgs()
                .Skip(1)
                .Any(x => string.Equals(x, argument, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Windows 8.1 and later report 6.2 to a program without a compatibility manifest, so the
        /// version from 6.2 on is read from the registry.
        /// </summary>
        public static WindowsVersion GetWindowVersion()
        {
            Version version = Environment.OSVersion.Version;
            // Read as (Major >= 6 && Minor >= 2) || Major > 6. So 6.2 and 10.0 enter here, while
            // 6.1 and 5.1 do not.
            if (version.Major >= 6 && version.Minor >= 2 || version.Major > 6)
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion"))
                {
                    // CurrentMajorVersionNumber is a DWORD that exists only from Windows 10 on,
                    // and GetValue boxes it as int.
                    if (key != null && key.GetValue("CurrentMajorVersionNumber") is int)
                    {
                        return WindowsVersion.Win10;
                    }
                    // CurrentVersion is a string, and "6.3" stands for Windows 8.1.
                    if (key != null && "6.3".Equals(key.GetValue("CurrentVersion")))
                    {
                        return WindowsVersion.Win8_1;
                    }
                }
                // The registry gave no answer, because the key is missing or holds other values.
                // The reported major number decides, so 6.2 means Windows 8.
                return version.Major > 6 ? WindowsVersion.Win10 : WindowsVersion.Win8;
            }
            if (version.Major == 6 && version.Minor == 1)
            {
                return WindowsVersion.Win7;
            }
            // 6.0 is Vista on a workstation and 2008 on a server.
            if (version.Major == 6)
            {
                return IsServer() ? WindowsVersion.Win2008 : WindowsVersion.Vista;
            }
            // Any major version below 6, 5.2 included, counts as XP.
            return WindowsVersion.WinXP;
        }

        public static bool IsWindows8OrNewer()
        {
            // Passes for Win8, Win8_1 and Win10, because they are declared after every older
            // release.
            return GetWindowVersion() >= WindowsVersion.Win8;
        }

        public static void OpenUrl(string url)
        {
            Logger.Trace("Opening '{0}'.", url);
            // UseShellExecute makes Windows open the URL with the handler registered for its
            // scheme.
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }

        public static bool IsUserAdministrator()
        {
            try
            {
                using (WindowsIdentity identity = WindowsIdentity.GetCurrent())
                {
                    // Under UAC, a non-elevated process of an administrator account gets false
                    // here, because the group is not enabled in its token.
                    return new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
                }
            }
            catch (Exception ex)
            {
                // Any failure reading the identity counts as not an administrator.
                Logger.Error(ex, "Cannot check the user's rights.");
                return false;
            }
        }

        private static bool IsServer()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\ProductOptions"))
            {
                // ProductType is "WinNT" on workstations and another value on servers. A missing
                // key counts as not a server.
                return key != null && !"WinNT".Equals(key.GetValue("ProductType"));
            }
        }
    }
}
