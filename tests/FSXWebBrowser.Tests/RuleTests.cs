/*
 * Tests the browser's rules inside the test process. IsdsUrl decides which data box addresses to
 * rewrite and how, and AppRequestHandler cancels a main-frame navigation and loads it rewritten.
 * IniFile reads and writes single keys, and AppPaths and CefCachePath pick, keep and purge
 * folders. FolderTests points the user data folder and the log at a fresh temp folder before each
 * test and deletes it afterwards.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace CefSharp.Tests
{
    public class IsdsUrlTests
    {
        /// <summary>
        /// Cases: the old host becomes the new one while the subdomain, port, path and query are
        /// kept. A login path with no query also gains a uri parameter for the portal, and a login
        /// with a query keeps it. Queries with atsId or appToken, the process and register paths,
        /// and text with no scheme stay as they are.
        /// </summary>
        [Theory]
        [InlineData("https://mojedatovaschranka.cz/portal/ISDS/?a=1", "https://datovka.gov.cz/portal/ISDS/?a=1")]
        [InlineData("http://www.mojedatovaschranka.cz:8443/x/y?q=1", "http://www.datovka.gov.cz:8443/x/y?q=1")]
        [InlineData("https://www.mojedatovaschranka.cz/as/login", "https://www.datovka.gov.cz/as/login?uri=https:%2F%2Fwww.datovka.gov.cz%2Fportal%2FISDS%2F")]
        [InlineData("https://mojedatovaschranka.cz/as/login?x=1", "https://datovka.gov.cz/as/login?x=1")]
        [InlineData("https://mojedatovaschranka.cz/as/login?atsId=5", "https://mojedatovaschranka.cz/as/login?atsId=5")]
        [InlineData("https://mojedatovaschranka.cz/as/login?appToken=5", "https://mojedatovaschranka.cz/as/login?appToken=5")]
        [InlineData("https://mojedatovaschranka.cz/as/processLogin", "https://mojedatovaschranka.cz/as/processLogin")]
        [InlineData("https://mojedatovaschranka.cz/as/processLogout", "https://mojedatovaschranka.cz/as/processLogout")]
        [InlineData("https://mojedatovaschranka.cz/as/registerAts", "https://mojedatovaschranka.cz/as/registerAts")]
        [InlineData("mojedatovaschranka.cz/as/login", "mojedatovaschranka.cz/as/login")]
        public void RewriteMapsDataBoxAddressesAndItsOutputToItself(string url, string expected)
        {
            // The second check feeds each expected value back in, so every rule must map its own
            // output to itself.
            Assert.Equal(expected, IsdsUrl.Rewrite(url));
            Assert.Equal(expected, IsdsUrl.Rewrite(expected));
        }

        /// <summary>
        /// For absolute addresses only the host counts, so a host name in the path is no match.
        /// Text that is not an absolute address matches when it contains either data box host name.
        /// </summary>
        [Theory]
        [InlineData("https://www.datovka.gov.cz/x", true)]
        [InlineData("https://example.org/datovka.gov.cz", false)]
        [InlineData("datovka.gov.cz/x", true)]
        [InlineData("about mojedatovaschranka.cz", true)]
        [InlineData("https://example.org/", false)]
        public void IsIsdsGoesByTheHostAndByTheTextWhereThereIsNoAddress(string url, bool expected)
        {
            Assert.Equal(expected, IsdsUrl.IsIsds(url));
        }

        /// <summary>
        /// Only a GET to an absolute address without atsId may be rewritten; a POST or a relative
        /// address may not.
        /// </summary>
        [Theory]
        [InlineData("GET", "https://mojedatovaschranka.cz/x", true)]
        [InlineData("POST", "https://mojedatovaschranka.cz/x", false)]
        [InlineData("GET", "https://mojedatovaschranka.cz/x?atsId=1", false)]
        [InlineData("GET", "x/relative", false)]
        public void OnlyGetNavigationsAreRewritten(string method, string url, bool expected)
        {
            Assert.Equal(expected, IsdsUrl.CanRewriteBrowse(method, url));
        }
    }

    /// <summary>
    /// The test class implements the browser, frame and request interfaces itself, passes itself to
    /// the handler and records each LoadUrl call in loaded. xUnit builds a new instance for each
    /// case, so loaded starts empty.
    /// </summary>
    public class AppRequestHandlerTests : IWebBrowser, IFrame, IRequest
    {
        private readonly List<string> loaded = new List<string>();

        public bool IsDisposed { get { return false; } }
        public bool IsValid { get { return true; } }
        public bool IsMain { get; private set; }
        public string Url { get; private set; }
        public string Method { get; private set; }

        void IWebBrowser.LoadUrl(string url) { loaded.Add(url); }
        void IWebBrowser.Reload() { }
        void IFrame.ExecuteJavaScriptAsync(string code) { }

        [Theory]
        [InlineData(true, "GET", "https://mojedatovaschranka.cz/portal/", "https://datovka.gov.cz/portal/")]
        [InlineData(false, "GET", "https://mojedatovaschranka.cz/portal/", null)]
        [InlineData(true, "POST", "https://mojedatovaschranka.cz/portal/", null)]
        [InlineData(true, "GET", "https://mojedatovaschranka.cz/portal/?appToken=1", null)]
        public void MainFrameGetToTheOldDataBoxHostIsCancelledAndLoadedRewritten(bool isMain, string method, string url, string rewritten)
        {
            IsMain = isMain;
            Method = method;
            Url = url;
            // A true result means the navigation is cancelled; the handler should then have loaded
            // the rewritten address exactly once.
            bool cancelled = ((IRequestHandler)new AppRequestHandler()).OnBeforeBrowse(this, null, this, this, false, false);
            Assert.Equal(rewritten != null, cancelled);
            // Only a main-frame GET without appToken is cancelled and reloaded rewritten; a
            // subframe, a POST or an appToken query goes ahead and loads nothing.
            Assert.Equal(rewritten == null ? new string[0] : new[] { rewritten }, loaded);
        }
    }

    public class IniFileTests
    {
        [Fact]
        public void ReadsNullForWhatIsMissingAndWriteReplacesOrAdds()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".ini");
            IniFile ini = new IniFile(path);
            // Read on a file that does not exist yet gives null.
            Assert.Null(ini.Read("URL"));
            File.WriteAllLines(path, new[] { "[main]", "URL=", "AppName=a=b" });
            // An empty value reads as "" rather than null. The value is split at the first = only,
            // so a=b survives, and a key that is absent reads as null.
            Assert.Equal("", ini.Read("URL"));
            Assert.Equal("a=b", ini.Read("AppName"));
            Assert.Null(ini.Read("AppAction"));
            ini.Write("URL", "x");
            ini.Write("AppAction", "LOGIN");
            // Write replaces an existing line in place and appends a new key at the end, keeping
            // the section line and the order.
            Assert.Equal(new[] { "[main]", "URL=x", "AppName=a=b", "AppAction=LOGIN" }, File.ReadAllLines(path));
            File.Delete(path);
        }
    }

    /// <summary>
    /// The user data folder is pointed at a temp folder for these, so nothing lands in the real one.
    /// </summary>
    public class FolderTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own folder, which
        /// Dispose deletes.
        /// </summary>
        private readonly string data = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "fsx-" + Guid.NewGuid().ToString("N"))).FullName;

        public FolderTests()
        {
            // This changes the environment of the whole test process, not just of this object;
            // AppLog writes into the same folder.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", data);
            AppLog.DirectoryPath = data;
        }

        public void Dispose()
        {
            // Releases what CefCachePath.Resolve took before the folder is deleted.
            CefCachePath.Cleanup();
            Directory.Delete(data, true);
        }

        [Fact]
        public void RuntimeIniIsTakenOnlyOneFolderBelowTheRuntimeRoot()
        {
            string folder = Path.Combine(AppPaths.RuntimeRoot, Guid.NewGuid().ToString("N"));
            // A file is accepted only directly inside a folder directly under RuntimeRoot; the
            // root itself, a deeper folder and the data folder are refused.
            Assert.True(AppPaths.RegisterRuntimeIni(Path.Combine(folder, "x.ini")));
            Assert.False(AppPaths.RegisterRuntimeIni(Path.Combine(AppPaths.RuntimeRoot, "x.ini")));
            Assert.False(AppPaths.RegisterRuntimeIni(Path.Combine(folder, "sub", "x.ini")));
            Assert.False(AppPaths.RegisterRuntimeIni(Path.Combine(data, "x.ini")));
        }

        [Theory]
        [InlineData(null, true)]
        [InlineData("foreign.txt", false)]
        [InlineData("sub/", false)]
        public void RuntimeFolderIsDeletedOnlyWhenItHoldsJustTheSettingsAndResult(string extra, bool deleted)
        {
            string folder = Directory.CreateDirectory(Path.Combine(AppPaths.RuntimeRoot, Guid.NewGuid().ToString("N"))).FullName;
            File.WriteAllText(Path.Combine(folder, "x.ini"), "");
            File.WriteAllText(Path.Combine(folder, "FSXWebBrowserResult.txt"), "");
            // A trailing slash marks a folder, otherwise a file; null adds nothing, leaving only
            // the settings and result files.
            if (extra != null)
            {
                if (extra.EndsWith("/")) Directory.CreateDirectory(Path.Combine(folder, extra)); else File.WriteAllText(Path.Combine(folder, extra), "");
            }
            Assert.True(AppPaths.RegisterRuntimeIni(Path.Combine(folder, "x.ini")));
            AppPaths.CleanupRuntimeDirectory();
            Assert.Equal(deleted, !Directory.Exists(folder));
            if (!deleted)
            {
                // When the folder was kept, the extra is removed and cleanup runs again. The
                // folder still stands after that, so the test deletes it by hand.
                string path = Path.Combine(folder, extra.TrimEnd('/'));
                if (File.Exists(path)) File.Delete(path); else Directory.Delete(path);
                AppPaths.CleanupRuntimeDirectory();
                Assert.True(Directory.Exists(folder));
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void CacheTakesThePersistentFolderThenOneOfItsOwnWhileTheLockIsHeld()
        {
            // The first Resolve in the process takes the shared persistent folder. A second one,
            // while the first still holds the lock, gets its own folder under instances, named
            // with this process id and a dash.
            string persistent = CefCachePath.Resolve();
            Assert.Equal(Path.Combine(AppPaths.LocalDataDirectory, "cache-cef151"), persistent);
            string own = CefCachePath.Resolve();
            Assert.Equal(Path.Combine(AppPaths.LocalDataDirectory, "instances"), Path.GetDirectoryName(own));
            Assert.StartsWith(Process.GetCurrentProcess().Id + "-", Path.GetFileName(own));
            // Cleanup deletes only the process's own folder and leaves the persistent one.
            CefCachePath.Cleanup();
            Assert.False(Directory.Exists(own));
            Assert.True(Directory.Exists(persistent));
        }

        [Fact]
        public void AbandonedCachesOfDeadProcessesArePurged()
        {
            string guid = "-" + Guid.NewGuid().ToString("N");
            string live = Process.GetCurrentProcess().Id.ToString();
            string instances = Path.Combine(AppPaths.LocalDataDirectory, "instances");
            // Folders named for pids 999999 and 1, and the pid-suffixed cache under RuntimeRoot,
            // must be purged. The live pid and a name without a pid prefix must survive.
            string[] purged = { Path.Combine(instances, "999999" + guid), Path.Combine(instances, "1" + guid), Path.Combine(AppPaths.RuntimeRoot, "cache-cef151-pid999999") };
            string[] kept = { Path.Combine(instances, live + guid), Path.Combine(instances, "other-name"), Path.Combine(AppPaths.RuntimeRoot, "cache-cef151-pid" + live) };
            foreach (string folder in purged) Directory.CreateDirectory(folder);
            foreach (string folder in kept) Directory.CreateDirectory(folder);
            // Resolve alone triggers the purge.
            CefCachePath.Resolve();
            foreach (string folder in purged) Assert.False(Directory.Exists(folder), folder);
            foreach (string folder in kept) Assert.True(Directory.Exists(folder), folder);
            // The kept folder under RuntimeRoot is deleted by hand, since Dispose only deletes the
            // data folder and calls Cleanup.
            Directory.Delete(kept[2]);
        }
    }
}
