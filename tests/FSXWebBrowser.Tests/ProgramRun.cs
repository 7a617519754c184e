/*
 * Runs the built program under mono as a child process for end-to-end tests, giving each run its
 * own temp folder that holds the settings file, the user data folder and the temp folder. A test
 * builds a ProgramRun with settings lines, may call Place, then calls Start. It then drives the
 * program with Send and Xdotool and checks it with WaitFor, Output and Log. Standard output and
 * error share one buffer guarded by a lock, because their lines arrive on other threads; Dispose
 * kills the process and removes the folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Xunit;

namespace CefSharp.Tests
{
    /// <summary>
    /// Starts the built program as a user does, on the display the tests run under, with a settings
    /// file in a temp folder and the user data and temp folders pointed at temp folders too.
    /// </summary>
    internal sealed class ProgramRun : IDisposable
    {
        /// <summary>
        /// Goes five folders up from the test output folder, so the tests must run from that depth
        /// below the folder holding src and stubs.
        /// </summary>
        public static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", ".."));

        /// <summary>
        /// Reuses the name of the folder above the test output folder under src/bin, so a Debug
        /// test build pairs with the Debug program build.
        /// </summary>
        public static readonly string Exe = Path.Combine(
            Root, "src", "bin", new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).Parent.Name, "net48", "FSXWebBrowser.exe");

        /// <summary>
        /// Field initializers run before the constructor body, so Data and Ini can already build on
        /// this fresh folder there.
        /// </summary>
        public readonly string Dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "fsx-" + Guid.NewGuid().ToString("N"))).FullName;
        public readonly string Ini;
        private readonly StringBuilder output = new StringBuilder();
        private Process process;

        public ProgramRun(params string[] settings)
        {
            Directory.CreateDirectory(Data);
            Directory.CreateDirectory(Path.Combine(Dir, "tmp"));
            Ini = Path.Combine(Dir, "start.ini");
            // Writes one setting per line; with no settings an empty file is still written, so
            // Start always has a path to pass.
            File.WriteAllLines(Ini, settings);
        }

        public string Data
        {
            get { return Path.Combine(Dir, "data"); }
        }

        public string Output
        {
            // This lock pairs with the one in the handler set up by Start, which appends lines on
            // other threads.
            get { lock (output) { return output.ToString(); } }
        }

        public string Log
        {
            // Throws if the program has not written log.txt yet, which is why WaitFor checks that
            // the file exists first.
            get { return File.ReadAllText(LogPath); }
        }

        private string LogPath
        {
            get { return Path.Combine(Dir, "log.txt"); }
        }

        public ProgramRun Start(string arguments = null, params string[] environment)
        {
            // Null arguments pass the settings file as the only argument. Any other string is
            // appended right after the quoted exe, so "" passes nothing and a non-empty string
            // needs its own leading space.
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + Exe + "\"" + (arguments ?? " \"" + Ini + "\""));
            info.UseShellExecute = false;
            info.RedirectStandardInput = true;
            info.RedirectStandardOutput = true;
            info.RedirectStandardError = true;
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            info.EnvironmentVariables["XDG_DATA_HOME"] = Data;
            info.EnvironmentVariables["TMPDIR"] = Path.Combine(Dir, "tmp");
            // Extra variables come as name, value pairs set after the fixed ones, so they can
            // override them; a trailing name with no value is skipped.
            for (int i = 0; i + 1 < environment.Length; i += 2)
            {
                info.EnvironmentVariables[environment[i]] = environment[i + 1];
            }
            process = Process.Start(info);
            // Because both streams share this handler, Output shows their lines interleaved. The
            // null Data that ends each stream adds an empty line.
            DataReceivedEventHandler collect = (sender, e) => { lock (output) { output.AppendLine(e.Data); } };
            process.OutputDataReceived += collect;
            process.ErrorDataReceived += collect;
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            return this;
        }

        /// <summary>
        /// Plays the page: one event a line on the program's standard input.
        /// </summary>
        public ProgramRun Send(params string[] lines)
        {
            foreach (string line in lines)
            {
                process.StandardInput.WriteLine(line);
            }
            // Without the flush, lines could wait in the pipe and the program would not see them;
            // Start must have run first, because it sets process.
            process.StandardInput.Flush();
            return this;
        }

        /// <summary>
        /// Waits until the standard output holds the text, and returns all of it.
        /// </summary>
        public string WaitFor(string text, int seconds = 30)
        {
            // Polls every 100 ms. The returned text is read again after the match, so it may hold
            // later lines too.
            for (DateTime end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end; Thread.Sleep(100))
            {
                if (Output.Contains(text))
                {
                    return Output;
                }
            }
            // Assert.Fail throws, so the return below is never reached; the message adds the log,
            // the exit state and whether the settings file still exists.
            Assert.Fail("No '" + text + "' in:\n" + Output + (File.Exists(LogPath) ? "\nlog:\n" + Log : "") + "\nexited=" + process.HasExited + " ini=" + File.Exists(Ini));
            return null;
        }

        /// <summary>
        /// Places the window before the start, as window.ini in the user data folder.
        /// </summary>
        public ProgramRun Place(params string[] placement)
        {
            // The folder is created here because the program has not run yet; call this before
            // Start.
            File.WriteAllLines(Path.Combine(Directory.CreateDirectory(LocalDataFolder).FullName, "window.ini"), placement);
            return this;
        }

        public string LocalDataFolder
        {
            get { return Path.Combine(Data, "VELRONIX software", "WebBrowser"); }
        }

        /// <summary>
        /// Runs xdotool on the test display, as a user clicks and types.
        /// </summary>
        public static string Xdotool(string arguments)
        {
            ProcessStartInfo info = new ProcessStartInfo("xdotool", arguments);
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            using (Process xdotool = Process.Start(info))
            {
                // Reading to the end before waiting keeps a full pipe from blocking xdotool; Trim
                // drops the trailing newline.
                string result = xdotool.StandardOutput.ReadToEnd().Trim();
                xdotool.WaitForExit();
                return result;
            }
        }

        public bool WaitForExit(int seconds = 30)
        {
            // Returns false on timeout, and the process then keeps running until Dispose kills it.
            return process.WaitForExit(seconds * 1000);
        }

        public void Dispose()
        {
            if (process != null && !process.HasExited)
            {
                process.Kill();
                // Waits up to 5 s for the process to exit so its files are released before the
                // folder is deleted; an IOException from the delete only leaves leftovers.
                process.WaitForExit(5000);
            }
            try
            {
                Directory.Delete(Dir, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
