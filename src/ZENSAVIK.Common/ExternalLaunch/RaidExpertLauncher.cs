/*
 * Detects a local RAID management tool through the registry or the service list, then opens either
 * its local web login page or a product page in the default browser. IsInstalled and IsRunning
 * both turn any exception into false, and Launch combines the two to pick the URL.
 */
using System;
using System.Linq;
using System.ServiceProcess;
using ZENSAVIK.Common.Win32;
using Microsoft.Win32;

namespace ZENSAVIK.Common.ExternalLaunch
{
    public sealed class RaidExpertLauncher : IExternalAppLauncher
    {
        /// <summary>
        /// Checked first; the Wow6432Node path below is where a 32-bit program's keys appear on
        /// 64-bit Windows.
        /// </summary>
        private const string RaidXpertRegistryPath = "SOFTWARE\\LANLETRA\\LANLETRA-RAID";
        private const string RaidXpertRegistryPath64 = "SOFTWARE\\Wow6432Node\\LANLETRA\\LANLETRA-RAID";
        private const string RaidXpertServiceName = "rc_cgi";
        private const string RaidXpertExecPath = "http://localhost:25902/RAIDXpert2/login.php";
        private const string RaidXpertInternetPath = "http://vendor.example/pro";

        public bool IsInstalled
        {
            get
            {
                try
                {
                    // The key is opened writable and closed at once, since only its existence
                    // matters; any exception while opening either key, such as lacking write
                    // rights, falls to the catch and reports false.
                    RegistryKey key32 = Registry.LocalMachine.OpenSubKey(RaidXpertRegistryPath, true);
                    if (key32 != null)
                    {
                        key32.Close();
                        return true;
                    }

                    RegistryKey key64 = Registry.LocalMachine.OpenSubKey(RaidXpertRegistryPath64, true);
                    if (key64 != null)
                    {
                        key64.Close();
                        return true;
                    }

                    return false;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        public bool IsRunning
        {
            get
            {
                try
                {
                    ServiceController[] services = ServiceController.GetServices();
                    // Only the service name is compared, so a stopped service that is still
                    // installed counts as running.
                    return services.Any(service => service.ServiceName == RaidXpertServiceName);
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        public bool CanDisplay
        {
            get
            {
                return true;
            }
        }

        public void Launch()
        {
            // Passing either check sends the user to the local login page; failing both opens the
            // product page instead.
            if (IsInstalled || IsRunning)
            {
                SystemUtils.OpenUrl(RaidXpertExecPath);
            }
            else
            {
                SystemUtils.OpenUrl(RaidXpertInternetPath);
            }
        }
    }
}
