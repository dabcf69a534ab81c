/*
 * Deletes the Temporary Internet Files or cookie folders of every user profile on the machine.
 * Process builds an environment for each user under HKEY_USERS by copying the machine variables
 * and overlaying that user's own variables and profile path. It then expands that user's
 * registered shell folder paths itself and hands the results to the callbacks it was given.
 * DeleteInternetTmpFiles and DeleteCookies each pass CleanFolder as one callback, which empties
 * the folder recursively and keeps the folder itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Microsoft.Win32;
using NLog;

namespace ZENSAVIK.CleanupSchedulerTool
{
    /// <summary>
    /// Exposes functions for deleting cookies and tmp files.
    /// </summary>
    public static class CleanupService
    {
        private static readonly Logger Logger;

        /// <summary>
        /// Path prefix, such as "C:\WINDOWS\" from "C:\WINDOWS\system32". Folders under this prefix
        /// are never passed to the callbacks.
        /// </summary>
        private static readonly string SystemDirectory;

        static CleanupService()
        {
            Logger = LogManager.GetCurrentClassLogger();
            // The Replace is case-sensitive, so only the lowercase text "system32" is removed.
            SystemDirectory = Environment.SystemDirectory.Replace("system32", string.Empty);
            Logger.Trace("System directory: '{0}'.", SystemDirectory);
        }


        /// <summary>
        /// Either callback may be null to skip that kind of folder. Each callback runs at most once
        /// per user, with a non-empty expanded path outside SystemDirectory.
        /// </summary>
        public static void Process(Action<string> removeTempFilesCallback, Action<string> removeCookiesCallback)
        {
            // Local machine environment variables.
            // Do not try to get ALL enviroment variables using: System.Environment.GetEnvironmentVariables()
            // because this will return environment variables of the current user specific context and not the general places in registry.
            Logger.Trace("Obtaining system environment variables.");
            // Built once and copied for each user, so one user's overrides never leak into the
            // next user's dictionary.
            var localMachineEnvironmentVariables = new Dictionary<string, string>();
            var regkeyLocalMachineEnv = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Control\\Session Manager\\Environment");
            if (regkeyLocalMachineEnv != null)
            {
                var names = regkeyLocalMachineEnv.GetValueNames();
                foreach (var name in names)
                {
                    // Values that are not strings, such as DWORDs, are stored as null.
                    localMachineEnvironmentVariables[name] = regkeyLocalMachineEnv.GetValue(name) as string;
                }
                regkeyLocalMachineEnv.Close();
            }

            Logger.Trace("Retrieving user names.");
            var userNames = Registry.Users.GetSubKeyNames();
            foreach (var userName in userNames)
            {
                Logger.Trace("Obtaining user name environment variables. User name '{0}'.", userName);
                // Copy constructor: the per-user values below replace the machine values that have
                // the same name.
                var environmentVariables = new Dictionary<string, string>(localMachineEnvironmentVariables);

                var regkeyUserEnv = Registry.Users.OpenSubKey(string.Format("{0}\\Environment", userName));

                if (regkeyUserEnv != null)
                {
                    var names = regkeyUserEnv.GetValueNames();
                    foreach (var name in names)
                    {
                        // A user variable with the same name replaces the machine value here, for
                        // example a user-level TEMP.
                        environmentVariables[name] = regkeyUserEnv.GetValue(name) as string; // Overriddes system paths.
                    }

                    regkeyUserEnv.Close();
                }

                Logger.Trace("Obtaining %USERPROFILE% variable.");
                // HKEY_USERS subkey names are looked up as ProfileList keys. Names with no such
                // key are skipped before any folder is touched.
                var userProfile = Registry.LocalMachine.OpenSubKey(string.Format("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\ProfileList\\{0}", userName));
                if (userProfile != null)
                {
                    environmentVariables["USERPROFILE"] = userProfile.GetValue("ProfileImagePath") as string;
                    userProfile.Close();
                }
                else
                {
                    Logger.Trace("Does not have user profile variable. Skipping.");
                    continue;
                }

                Logger.Trace("%USERPROFILE% = '{0}'", environmentVariables["USERPROFILE"]);

                Logger.Trace("Reading cache and temp folders.");
                var existingKey = string.Format(@"{0}\Software\Microsoft\Windows\CurrentVersion\Explorer\User Shell Folders", userName);
                var regkeyUserPath = Registry.Users.OpenSubKey(existingKey);

                if (regkeyUserPath != null)
                {
                    // Read unexpanded because the automatic expansion would use the environment of
                    // the account running this process, not the profile being processed.
                    var cache = regkeyUserPath.GetValue("Cache", null, RegistryValueOptions.DoNotExpandEnvironmentNames) as string; // %USERPROFILE%\Local Settings\Temporary Internet Files
                    var cookies = regkeyUserPath.GetValue("Cookies", null, RegistryValueOptions.DoNotExpandEnvironmentNames) as string; // %USERPROFILE%\Cookies

                    regkeyUserPath.Close();

                    // Expansion uses this user's dictionary, so %USERPROFILE% resolves to that
                    // user's ProfileImagePath.
                    var expandedCache = Expand(cache, environmentVariables);
                    var expandedCookies = Expand(cookies, environmentVariables);

                    Logger.Trace("Temporary Internet files path: '{0}'.", expandedCache);
                    Logger.Trace("Coockies path: '{0}'.", expandedCookies);

                    // The prefix check compares the expanded path with OrdinalIgnoreCase, so
                    // differences in letter case do not matter.
                    if (removeTempFilesCallback != null && !string.IsNullOrEmpty(expandedCache) && !expandedCache.StartsWith(SystemDirectory, StringComparison.OrdinalIgnoreCase))
                    {
                        removeTempFilesCallback(expandedCache);
                    }

                    if (removeCookiesCallback != null && !string.IsNullOrEmpty(expandedCookies) && !expandedCookies.StartsWith(SystemDirectory, StringComparison.OrdinalIgnoreCase))
                    {
                        removeCookiesCallback(expandedCookies);
                    }
                }
                else
                {
                    Logger.Error("Cannot open explorer settings. Key '{0}'.", existingKey);
                }
            }
        }

        /// <summary>
        /// Replaces %NAME% tokens in one pass over the dictionary, case-insensitively, by
        /// upper-casing the whole path first. For example, "%USERPROFILE%\Cookies" with
        /// USERPROFILE="C:\Users\A" becomes "C:\Users\A\COOKIES". A value inserted is expanded
        /// further only by variables enumerated after it. Null or empty input is returned
        /// unchanged.
        /// </summary>
        private static string Expand(string path, IDictionary<string, string> environmentVariables)
        {
            if (!string.IsNullOrEmpty(path))
            {
                // The returned path stays upper-cased, which Windows file paths tolerate because
                // they are not case-sensitive.
                var sb = new StringBuilder(path.ToUpper());

                foreach (var variable in environmentVariables)
                {
                    sb.Replace("%" + variable.Key.ToUpper() + "%", variable.Value);
                }

                return sb.ToString();
            }
            else
            {
                return path;
            }
        }

        public static void DeleteInternetTmpFiles()
        {
            Logger.Trace("Deleting Temp Internet files...");
            // Passing null for the cookie callback limits this run to cache folders.
            Process(CleanFolder, null);
            Logger.Trace("Temp Internet files deleted.");
        }

        public static void DeleteCookies()
        {
            Logger.Trace("Deleting coockies...");
            // Passing null for the temp-files callback limits this run to cookie folders.
            Process(null, CleanFolder);
            Logger.Trace("Coockies deleted.");
        }

        private static void CleanFolder(string folder)
        {
            DeleteFilesInFolder(folder);
        }

        /// <summary>
        /// Deletes files and subfolders in <paramref name="folderPath"/>.
        /// </summary>
        /// <param name="folderPath">Folder to clean.</param>
        private static void DeleteFilesInFolder(String folderPath)
        {
            try
            {
                Logger.Trace("Deleting files in folder '{0}'.", folderPath);

                // Null or empty paths do nothing. Process already filters these out, but recursion
                // does not rely on that.
                if (String.IsNullOrEmpty(folderPath))
                {
                    return;
                }

                var directory = new DirectoryInfo(folderPath);
                if (!directory.Exists)
                {
                    return;
                }

                FileInfo[] files = directory.GetFiles();
                foreach (var file in files)
                {
                    try
                    {
                        file.Delete();
                    }
                    catch (Exception exception)
                    {
                        Logger.Error("Cannot delete file. Error: " + exception);
                    }
                }

                DirectoryInfo[] directories = directory.GetDirectories();
                foreach (var directoryInfo in directories)
                {
                    DeleteFilesInFolder(directoryInfo.FullName);

                    try
                    {
                        directoryInfo.Delete();
                    }
                    catch (Exception exception)
                    {
                        Logger.Error("Cannot delete folder. Error: " + exception);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Cannot finish 'DeleteFilesInFolder', because of the following error: " + ex);
            }
        }
    }
}
