/*
 * Chooses the Chromium cache directory for this process and removes caches left by processes that
 * have ended. Resolve first purges abandoned instance folders in two places. It then tries the
 * persistent cache, keeping an exclusive lock file open there for the whole run. When that fails,
 * it creates a fresh PID-GUID folder under instances. Cleanup releases the lock and deletes the
 * instance folder, if one was made. The state is static, so each Resolve pairs with one Cleanup.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace CefSharp
{
    /// <summary>
    /// Cache Chromia se standardně ukládá do trvalého umístění v adresáři uživatele.
    /// </summary>
    internal static class CefCachePath
    {
        private const string CacheDirName = "cache-cef151";
        private const string ProfileLockName = "profile.lock";
        private const string InstancesDirName = "instances";
        private const string LegacyInstanceDirPrefix = "cache-cef151-pid";

        private static FileStream profileLock;
        private static string instanceCachePath;

        /// <summary>
        /// Trvalá cache se drží zámkem po dobu celého běhu. Když ji drží jiná instance
        /// prohlížeče, použije se pro tuto instanci samostatný adresář.
        /// </summary>
        public static string Resolve()
        {
            // A folder is deleted only if its name parses to a PID whose process is gone or runs
            // under another name.
            PurgeAbandonedInstanceCaches(InstancesRoot(), "*-*");

            // Starší verze vytvářela cache instancí v Temp; ty se uklízejí také.
            PurgeAbandonedInstanceCaches(
                Path.Combine(Path.GetTempPath(), "FSXWebBrowser"),
                LegacyInstanceDirPrefix + "*");

            // A null path means the folder could not be created. Like a taken lock, it falls
            // through to a per-instance cache.
            string persistentPath = TryCreateDirectory(Path.Combine(AppPaths.LocalDataDirectory, CacheDirName));
            if (persistentPath != null && TryLockProfile(persistentPath))
            {
                AppLog.Write("Cache trvalá " + persistentPath);
                return persistentPath;
            }

            // The GUID keeps names unique when a PID is reused. The PID prefix lets a later start
            // check whether the owner still runs.
            instanceCachePath = TryCreateDirectory(
                Path.Combine(
                    InstancesRoot(),
                    Process.GetCurrentProcess().Id + "-" + Guid.NewGuid().ToString("N")));
            if (instanceCachePath == null)
            {
                // With neither cache available, Resolve throws instead of returning null.
                throw new IOException("Nepodařilo se vytvořit adresář cache prohlížeče.");
            }

            AppLog.Write("Cache této instance " + instanceCachePath);
            return instanceCachePath;
        }

        public static void Cleanup()
        {
            ReleaseProfileLock();

            // When the persistent cache was used there is no instance folder, and the persistent
            // data is kept.
            if (instanceCachePath == null)
            {
                return;
            }

            TryDeleteDirectory(instanceCachePath);
            instanceCachePath = null;
        }

        private static bool TryLockProfile(string profilePath)
        {
            try
            {
                // FileShare.None drží soubor zamčený, dokud ho tento proces má otevřený.
                profileLock = new FileStream(
                    Path.Combine(profilePath, ProfileLockName),
                    FileMode.OpenOrCreate,
                    FileAccess.ReadWrite,
                    FileShare.None);
                // The stream stays open in profileLock. ReleaseProfileLock closes it, which lets
                // another instance take the profile.
                return true;
            }
            catch (Exception ex)
            {
                if (IsSharingViolation(ex))
                {
                    AppLog.Write("Trvalý profil používá jiná instance");
                }
                else
                {
                    AppLog.Write("Zámek trvalého profilu - " + ex.Message);
                }

                return false;
            }
        }

        private static bool IsSharingViolation(Exception ex)
        {
            // The low 16 bits of HResult hold the Win32 error. 32 and 33 are the sharing and lock
            // violations reported when another process has the file open.
            int error = ex.HResult & 0xFFFF;
            return ex is IOException && (error == 32 || error == 33);
        }

        private static void ReleaseProfileLock()
        {
            try
            {
                if (profileLock != null)
                {
                    profileLock.Close();
                }
            }
            catch (Exception ex)
            {
                AppLog.Write("Uvolnění zámku trvalého profilu - " + ex.Message);
            }

            // Cleared even if Close threw, so no later call touches the old stream.
            profileLock = null;
        }

        private static string InstancesRoot()
        {
            return Path.Combine(AppPaths.LocalDataDirectory, InstancesDirName);
        }

        private static void PurgeAbandonedInstanceCaches(string root, string searchPattern)
        {
            try
            {
                if (!Directory.Exists(root))
                {
                    return;
                }

                string[] paths = Directory.GetDirectories(root, searchPattern);
                for (int i = 0; i < paths.Length; i++)
                {
                    int pid;
                    // Names that do not parse are never deleted.
                    if (TryParseInstancePid(Path.GetFileName(paths[i]), out pid) && !IsBrowserProcessRunning(pid))
                    {
                        TryDeleteDirectory(paths[i]);
                    }
                }
            }
            catch (Exception ex)
            {
                AppLog.Write("Úklid cache instancí - " + ex.Message);
            }
        }

        /// <summary>
        /// Nové cache mají název PID-GUID, staré cache-cef151-pidPID.
        /// </summary>
        private static bool TryParseInstancePid(string name, out int pid)
        {
            pid = 0;

            // For example, cache-cef151-pid1234 yields 1234. The prefix followed by non-digits
            // fails, and that folder is kept.
            if (name.StartsWith(LegacyInstanceDirPrefix, StringComparison.OrdinalIgnoreCase))
            {
                return int.TryParse(name.Substring(LegacyInstanceDirPrefix.Length), out pid);
            }

            // For example, 1234-<32 hex digits> splits at the first hyphen into 1234 and an
            // N-format GUID. Any other suffix, or a name starting with a hyphen, fails.
            int separator = name.IndexOf('-');
            Guid guid;
            return separator > 0
                && Guid.TryParseExact(name.Substring(separator + 1), "N", out guid)
                && int.TryParse(name.Substring(0, separator), out pid);
        }

        private static bool IsBrowserProcessRunning(int pid)
        {
            try
            {
                Process process = Process.GetProcessById(pid);
                // A live process with a different name means the PID was reused, so the folder
                // counts as abandoned.
                return string.Equals(process.ProcessName, Process.GetCurrentProcess().ProcessName, StringComparison.OrdinalIgnoreCase);
            }
            catch (ArgumentException)
            {
                // GetProcessById throws ArgumentException when no process has that id.
                return false;
            }
            catch (Exception)
            {
                // Jméno procesu nejde ověřit, ale proces existuje a jeho cache se nesmí smazat.
                return true;
            }
        }

        private static string TryCreateDirectory(string path)
        {
            try
            {
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                // The full path is returned only if the folder exists after the attempt. Errors
                // are logged and yield null.
                return Directory.Exists(path) ? Path.GetFullPath(path) : null;
            }
            catch (Exception ex)
            {
                AppLog.Write("Vytvoření cache " + path + " - " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Chromium může ještě krátce držet soubory cache po ukončení procesu.
        /// </summary>
        private static void TryDeleteDirectory(string path)
        {
            // Up to four attempts with 400 ms pauses, so at most about 1.2 s of waiting. After the
            // last failure, the folder is left for a later purge.
            for (int attempt = 0; attempt < 4; attempt++)
            {
                try
                {
                    if (!Directory.Exists(path))
                    {
                        return;
                    }

                    Directory.Delete(path, true);
                    return;
                }
                catch (Exception ex)
                {
                    if (attempt == 3)
                    {
                        AppLog.Write("Smazání cache odloženo na další start (" + ex.Message + ")");
                        return;
                    }

                    Thread.Sleep(400);
                }
            }
        }
    }
}
