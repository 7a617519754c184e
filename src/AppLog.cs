/*
 * Appends lines, each with a timestamp and the process id, to a log file in a configurable
 * directory. When no directory is set, it falls back to the per-user data folder from AppPaths.
 * The CEF log path uses the same directory.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace CefSharp
{
    internal static class AppLog
    {
        /// <summary>
        /// Read once when the type loads, so every line from one process carries the same id and
        /// lines from several instances in one file can be told apart.
        /// </summary>
        private static readonly int ProcessId = Process.GetCurrentProcess().Id;

        /// <summary>
        /// Cílový adresář logu. Když není zadaný, použije se podsložka aktuálního uživatele.
        /// </summary>
        public static string DirectoryPath;

        public static string LogFile
        {
            get
            {
                return Path.Combine(GetDirectory(), "log.txt");
            }
        }

        public static string CefLogFile
        {
            get
            {
                return Path.Combine(GetDirectory(), "cef.log");
            }
        }

        private static string GetDirectory()
        {
            // An empty string counts as unset, the same as null.
            if (!string.IsNullOrEmpty(DirectoryPath))
            {
                return DirectoryPath;
            }
            return AppPaths.LocalDataDirectory;
        }

        public static void Write(string msg)
        {
            // Each call opens, appends to and closes the file. Any error, including I/O failure,
            // is swallowed so callers never see an exception from logging.
            try
            {
                File.AppendAllText(
                    LogFile,
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " [" + ProcessId + "]: " + msg + Environment.NewLine);
            }
            catch
            {
            }
        }
    }
}
