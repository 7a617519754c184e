/*
 * Builds the per-user paths the browser uses and tracks one runtime subfolder under a fixed Temp
 * directory so it can be removed later. LocalDataDirectory creates its folder on access and
 * remembers success in a static flag. RegisterRuntimeIni records the INI's folder and name, and
 * CleanupRuntimeDirectory later deletes that folder only when it holds nothing but the INI and the
 * result file. All path comparisons go through SameDirectory.
 */
using System;
using System.IO;

namespace CefSharp
{
    /// <summary>
    /// Datové soubory prohlížeče se standardně ukládají do složky aktuálního uživatele,
    /// ne vedle exe.
    /// </summary>
    internal static class AppPaths
    {
        /// <summary>
        /// The only file other than the registered INI that cleanup accepts in the runtime folder.
        /// </summary>
        private const string ResultFileName = "FSXWebBrowserResult.txt";

        private static bool localDataDirectoryCreated;
        private static string runtimeDirectory;
        private static string runtimeIniName;

        public static string LocalDataDirectory
        {
            get
            {
                string path = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    "VELRONIX software\\WebBrowser");

                // Creation is retried on every access until it succeeds. A failure is ignored and
                // the path is still returned, so callers may get a folder that does not exist.
                if (!localDataDirectoryCreated)
                {
                    try
                    {
                        Directory.CreateDirectory(path);
                        localDataDirectoryCreated = true;
                    }
                    catch (Exception)
                    {
                    }
                }

                return path;
            }
        }

        public static string WindowIniPath
        {
            get
            {
                return Path.Combine(LocalDataDirectory, "window.ini");
            }
        }

        /// <summary>
        /// Adresář s běhovými soubory prohlížeče leží v uživatelském Temp pod pevným názvem.
        /// </summary>
        public static string RuntimeRoot
        {
            get
            {
                return Path.Combine(Path.GetTempPath(), "FSXWebBrowser");
            }
        }

        public static bool IsInExeDirectory(string path)
        {
            return SameDirectory(Path.GetDirectoryName(Path.GetFullPath(path)), AppDomain.CurrentDomain.BaseDirectory);
        }

        /// <summary>
        /// Když INI leží v pod-složce běhového adresáře, zapamatuje si tuto pod-složku
        /// a název INI pro pozdější úklid.
        /// </summary>
        public static bool RegisterRuntimeIni(string iniPath)
        {
            string fullPath = Path.GetFullPath(iniPath);
            string directory = Path.GetDirectoryName(fullPath);
            if (directory == null || !SameDirectory(Path.GetDirectoryName(directory), RuntimeRoot))
            {
                return false;
            }

            // A later successful call replaces the earlier registration. A refused call leaves the
            // registration unchanged.
            runtimeDirectory = directory;
            runtimeIniName = Path.GetFileName(fullPath);
            return true;
        }

        /// <summary>
        /// Smaže zapamatovanou běhovou složku, jen pokud obsahuje výhradně INI a soubor výsledku.
        /// </summary>
        public static void CleanupRuntimeDirectory()
        {
            if (runtimeDirectory == null)
            {
                return;
            }

            try
            {
                if (!Directory.Exists(runtimeDirectory))
                {
                    return;
                }

                // A reparse point or any subfolder stops cleanup before anything is deleted.
                if ((File.GetAttributes(runtimeDirectory) & FileAttributes.ReparsePoint) != 0
                    || Directory.GetDirectories(runtimeDirectory).Length != 0)
                {
                    AppLog.Write("Běhová složka " + runtimeDirectory + " obsahuje cizí položky, nechávám ji");
                    return;
                }

                // Every file name is checked before the first delete, so one unexpected file keeps
                // the whole folder intact instead of leaving it half emptied.
                string[] files = Directory.GetFiles(runtimeDirectory);
                for (int i = 0; i < files.Length; i++)
                {
                    string name = Path.GetFileName(files[i]);
                    if (!string.Equals(name, runtimeIniName, StringComparison.OrdinalIgnoreCase)
                        && !string.Equals(name, ResultFileName, StringComparison.OrdinalIgnoreCase))
                    {
                        AppLog.Write(
                            "Běhová složka " + runtimeDirectory + " obsahuje cizí soubor " + name
                            + ", nechávám ji");
                        return;
                    }
                }

                for (int i = 0; i < files.Length; i++)
                {
                    File.Delete(files[i]);
                }

                // The delete is not recursive, so it throws if anything appeared in the meantime.
                // That exception is logged below.
                Directory.Delete(runtimeDirectory, false);
            }
            catch (Exception ex)
            {
                AppLog.Write("Smazání běhové složky " + runtimeDirectory + " - " + ex.Message);
            }
            finally
            {
                // The registration is dropped whatever happened, so a second call does nothing
                // even after a failed deletion.
                runtimeDirectory = null;
            }
        }

        private static bool SameDirectory(string a, string b)
        {
            if (string.IsNullOrEmpty(a) || string.IsNullOrEmpty(b))
            {
                return false;
            }

            // Full paths are compared with the trailing separator trimmed and case ignored, so a\
            // equals A.
            return string.Equals(
                Path.GetFullPath(a).TrimEnd(Path.DirectorySeparatorChar),
                Path.GetFullPath(b).TrimEnd(Path.DirectorySeparatorChar),
                StringComparison.OrdinalIgnoreCase);
        }
    }
}
