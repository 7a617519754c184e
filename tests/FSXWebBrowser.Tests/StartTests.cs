/*
 * Starts the built program through ProgramRun and checks the lines it prints, tagged [cef], along
 * with its log. Each test writes settings lines, starts the program and waits for a loaded line.
 * It then checks which address was navigated to, which script ran and whether the settings file
 * was kept.
 */
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace CefSharp.Tests
{
    public class StartTests
    {
        [Fact]
        public void DataBoxLoginStartRewritesTheAddressAndFillsTheLogin()
        {
            // The quote and backslash in the password test escaping: in the script a quote becomes
            // \' and a backslash becomes \\.
            using (ProgramRun run = new ProgramRun(
                "URL=https://mojedatovaschranka.cz/as/login", "AppName=Test", "ISDSName=user1", @"ISDSPassword=pa'ss\w").Start())
            {
                string output = run.WaitFor("[cef] loaded");
                // The program deletes the settings file passed to it.
                Assert.False(File.Exists(run.Ini));
                Assert.Contains("[cef] navigate GET https://datovka.gov.cz/as/login?uri=https:%2F%2Fwww.datovka.gov.cz%2Fportal%2FISDS%2F", output);
                Assert.Contains("[cef] main frame ExecuteJavaScriptAsync", output);
                Assert.Contains("u.value = 'user1';", output);
                Assert.Contains(@"p.value = 'pa\'ss\\w';", output);
                Assert.Contains("SetPreference profile.password_manager_enabled ok=True", run.Log);
            }
        }

        [Fact]
        public void UploadStartPostsTheFormAndOpensTheAnsweredAddress()
        {
            // Port 0 lets the system pick a free port, which is released again so the server can
            // take it.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            using (ProgramRun run = new ProgramRun())
            {
                string folder = Path.Combine(run.Dir, "server");
                ProcessStartInfo info = new ProcessStartInfo("python3", "\"" + Path.Combine(ProgramRun.Root, "stubs", "adisspr_server.py") + "\" " + port + " \"" + folder + "\"");
                info.UseShellExecute = false;
                info.RedirectStandardOutput = true;
                using (Process server = Process.Start(info))
                {
                    try
                    {
                        // A first line starting with listening means the server is ready.
                        Assert.StartsWith("listening", server.StandardOutput.ReadLine());
                        string form = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<Podani><Vec>Přiznání</Vec></Podani>\n";
                        File.WriteAllText(Path.Combine(run.Dir, "form.xml"), form);
                        // Overwrites the settings the constructor wrote, before Start, with an
                        // empty URL, UPLOAD and the form path.
                        File.WriteAllLines(run.Ini, new[] { "URL=", "AppAction=UPLOAD", "DataFilePath=" + Path.Combine(run.Dir, "form.xml") });
                        // http_proxy points the program at the local server, and XDG_CONFIG_HOME
                        // is set to the folder the server writes into.
                        run.Start(null, "http_proxy", "http://127.0.0.1:" + port, "XDG_CONFIG_HOME", folder);
                        string output = run.WaitFor("[cef] loaded https://adisspr.mfcr.cz/pmd/epo/formulare?nacteni=1&podani=1");
                        // The first upload must arrive with the same text as written, non-ASCII
                        // letters included.
                        Assert.Equal(form, File.ReadAllText(Path.Combine(folder, "upload-1.xml")));
                        Assert.Contains("jquery.min.js", output);
                    }
                    finally
                    {
                        // Killed in finally so that a failed assertion does not leave the server
                        // running.
                        server.Kill();
                    }
                }
            }
        }

        [Theory]
        [InlineData("", "https://example.org/login")]
        [InlineData("https://example.org/explicit", "https://example.org/explicit")]
        public void LoginOpensUrlLoginOnlyWhereUrlIsEmpty(string url, string opened)
        {
            using (ProgramRun run = new ProgramRun("URL=" + url, "AppAction=LOGIN", "URLLogin=https://example.org/login").Start())
            {
                // The newline after the address stops a longer address with the same start from
                // matching.
                Assert.Contains("[cef] navigate GET " + opened + System.Environment.NewLine, run.WaitFor("[cef] loaded"));
            }
        }

        [Fact]
        public void WithoutArgumentTheSettingsBesideTheExeAreReadAndKept()
        {
            // With no argument, the program reads an ini named like the exe and placed beside it.
            string ini = Path.ChangeExtension(ProgramRun.Exe, ".ini");
            File.WriteAllText(ini, "URL=https://example.org/beside\n");
            try
            {
                // An empty string passes no argument at all.
                using (ProgramRun run = new ProgramRun().Start(""))
                {
                    run.WaitFor("[cef] loaded https://example.org/beside");
                    // Unlike a settings file passed as an argument, this one is kept.
                    Assert.True(File.Exists(ini));
                    Assert.Contains("Start version=1.0.0.0 url=https://example.org/beside", File.ReadAllText(Path.Combine(run.LocalDataFolder, "log.txt")));
                }
            }
            finally
            {
                // Deleted in finally so that later runs do not find it beside the exe.
                File.Delete(ini);
            }
        }
    }
}
