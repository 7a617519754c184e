using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CefSharp.Tests
{
    /// <summary>
    /// The jobs that answer what a page does, played on the running program's standard input.
    /// </summary>
    public class PageTests
    {
        /// <summary>
        /// The start setting that most tests share; each of them first waits for this address to
        /// load before sending any event.
        /// </summary>
        private const string Start = "URL=https://example.org/";

        [Fact]
        public void PageScriptsAreChosenByAddress()
        {
            using (ProgramRun run = new ProgramRun(Start, "EETName=eet'1", @"EETPassword=p\w").Start())
            {
                run.WaitFor("[cef] loaded https://example.org/");
                Assert.DoesNotContain("ExecuteScriptAsync", run.Output);
                // At the start address nothing is run, while this address gets a script that reads
                // the atsOk element.
                run.Send("navigate https://www.mojedatovaschranka.cz/as/registerAts");
                Assert.Contains("getElementById('atsOk')", run.WaitFor("loaded https://www.mojedatovaschranka.cz/as/registerAts"));
                run.Send("navigate https://adisspr.mfcr.cz/adistc/adis/idpr_pub/auth/LoginPage.faces");
                string output = run.WaitFor("loaded https://adisspr.mfcr.cz/adistc/adis/idpr_pub/auth/LoginPage.faces");
                // The settings go into the script quoted for JavaScript: eet'1 becomes 'eet\'1'
                // and p\w becomes 'p\\w'.
                Assert.Contains(@"[cef] ExecuteScriptAsync document.getElementById('inpJmenoUzivatele').value = 'eet\'1'; ", output);
                Assert.Contains(@"[cef] ExecuteScriptAsync document.getElementById('formLogin\:lognTab\:hesloUzivatele').value = 'p\\w'; ", output);
                Assert.DoesNotContain("jquery.min.js", output);
                // At the login page jQuery is not loaded, but at this address it is.
                run.Send("navigate https://www.mfcr.cz/cs");
                Assert.Contains("jquery.min.js", run.WaitFor("loaded https://www.mfcr.cz/cs"));
            }
        }

        [Fact]
        public void PopupWithAnAddressLoadsInTheMainWindowAndOneWithoutOpensItsOwn()
        {
            using (ProgramRun run = new ProgramRun(Start).Start())
            {
                run.WaitFor("[cef] loaded https://example.org/");
                run.Send("popup https://www.mojedatovaschranka.cz/portal/ISDS/");
                Assert.Contains("[cef] popup Cancel", run.WaitFor("[cef] loaded https://www.datovka.gov.cz/portal/ISDS/"));
                run.Send("popup");
                // A popup with no address goes on and gets its own window, titled Přihlášení,
                // which is gone again once its browser closes.
                run.WaitFor("[cef] popup created, window 'Přihlášení' open");
                run.Send("popup-close");
                run.WaitFor("[cef] popup destroyed, window open=False");
            }
        }

        [Fact]
        public void NewTabLoadsInTheSameWindowAndSaveToDiskLoadsNothing()
        {
            using (ProgramRun run = new ProgramRun(Start).Start())
            {
                run.WaitFor("[cef] loaded https://example.org/");
                // The SaveToDisk request counts as handled and loads nothing, so "file.pdf" may
                // appear only in the sent line, which is cut from the output before the check. The
                // NewForegroundTab request loads in this window with the host changed.
                run.Send("open https://example.org/file.pdf SaveToDisk", "open https://mojedatovaschranka.cz/portal/ NewForegroundTab");
                string output = run.WaitFor("[cef] loaded https://datovka.gov.cz/portal/");
                Assert.Contains("[cef] open handled=True", output);
                Assert.DoesNotContain("file.pdf", output.Replace("open https://example.org/file.pdf", ""));
            }
        }

        /// <summary>
        /// A crash leads to a reload of the start address. The beforeunload dialog is allowed.
        /// Focus is refused for a navigation but not for a system source. A download keeps its
        /// suggested name and shows the save dialog.
        /// </summary>
        [Theory]
        [InlineData("crash", "[cef] Reload\n[cef] navigate GET https://example.org/\n[cef] loaded https://example.org/")]
        [InlineData("beforeunload Leave?", "[cef] dialog continue=True")]
        [InlineData("focus FocusSourceNavigation", "[cef] focus cancelled=True")]
        [InlineData("focus FocusSourceSystem", "[cef] focus cancelled=False")]
        [InlineData("download https://example.org/get?id=1 report.pdf", "[cef] download path=report.pdf showDialog=True")]
        public void PageEventIsAnswered(string pageEvent, string answer)
        {
            using (ProgramRun run = new ProgramRun(Start).Start())
            {
                run.WaitFor("[cef] loaded https://example.org/");
                run.Send(pageEvent);
                run.WaitFor(answer.Replace("\n", System.Environment.NewLine));
            }
        }

        [Fact]
        public void LoadErrorIsLoggedUnlessAborted()
        {
            using (ProgramRun run = new ProgramRun(Start).Start())
            {
                run.WaitFor("[cef] loaded https://example.org/");
                // Code -3 is Aborted and leaves nothing in the log. Code -105 is logged with its
                // name, address and text.
                run.Send("loaderror -3 https://aborted.example/ ERR_ABORTED", "loaderror -105 https://bad.example/ ERR_NAME_NOT_RESOLVED");
                run.WaitFor("[cef] loaderror NameNotResolved");
                Assert.Contains("LoadError NameNotResolved https://bad.example/ ERR_NAME_NOT_RESOLVED", run.Log);
                Assert.DoesNotContain("aborted.example", run.Log);
            }
        }

        [Fact]
        public void SlovakPortalWritesOneLineALabelAndEndsKeepingThePlacement()
        {
            string[] placement = { "WindowLocationX=40", "WindowLocationY=30", "WindowFullscreen=false", "WindowSizeX=1020", "WindowSizeY=600" };
            using (ProgramRun run = new ProgramRun("URL=https://www.financnasprava.sk/sk/elektronicke-sluzby", "DataFilePath=/data/form.xml").Place(placement).Start())
            {
                // The four answers go in order to the page's four script evaluations. The last
                // one, "a=x;b=y;", is split at each ';' into the lines "a=x" and "b=y" of the
                // result file. The program then exits by itself, and window.ini must keep the
                // placement exactly as given.
                run.Send("answer ok", "answer 10,20", "answer ok", "answer a=x;b=y;");
                Assert.True(run.WaitForExit());
                Assert.Contains("[keyboard] text /data/form.xml", run.Output);
                Assert.Equal(new[] { "a=x", "b=y" }, File.ReadAllLines(Path.Combine(run.Dir, "FSXWebBrowserResult.txt")));
                Assert.Equal(placement, File.ReadAllLines(Path.Combine(run.LocalDataFolder, "window.ini")));
            }
        }

        [Fact]
        public void FormPageUploadClicksTheButtonThenTypesThePath()
        {
            const string FormPage = "https://adisspr.mfcr.cz/pmd/epo/formulare?nacteni=1";
            using (ProgramRun run = new ProgramRun("URL=" + FormPage, "AppAction=UPLOAD", "DataFilePath=/data/form.xml", "AppName=Upload")
                .Place("WindowLocationX=0", "WindowLocationY=0", "WindowSizeX=1020", "WindowSizeY=600").Start())
            {
                // The start load answered 0,0; then the window moves by 60,40, zooms in a step
                // (x1.2^0.25) and the page loads again, answered 100,200: the second click lies
                // that much further, the answer scaled by the zoom.
                run.Send("answer 0,0");
                run.WaitFor("[keyboard] key RETURN", 40);
                string window = ProgramRun.Xdotool("search --sync --name ^Upload");
                ProgramRun.Xdotool("windowmove --sync " + window + " 60 40");
                ProgramRun.Xdotool("windowfocus --sync " + window);
                ProgramRun.Xdotool("key ctrl+KP_Add");
                run.WaitFor("[cef] SetZoomLevel 0.25");
                run.Send("answer 100,200", "navigate " + FormPage + "&podani=2");
                string output = run.WaitFor("[cef] loaded " + FormPage + "&podani=2");
                int[][] clicks = Regex.Matches(output, @"\[user32\] SetCursorPos (\d+),(\d+)").Cast<Match>()
                    .Select(m => new[] { int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value) }).ToArray();
                Assert.Equal(2, clicks.Length);
                // The zoom factor is 1.2^0.25 ≈ 1.0466, so the answer 100,200 scales to
                // 104.66,209.33 and rounds to 105,209. Adding the window's move of 60,40 gives the
                // expected gap between the two clicks.
                Assert.Equal(new[] { 60 + 105, 40 + 209 }, new[] { clicks[1][0] - clicks[0][0], clicks[1][1] - clicks[0][1] });
                Assert.Contains("[user32] mouse_event flags=0x04", output);
                // The path is typed and then confirmed with RETURN, straight after it.
                Assert.Contains("[keyboard] text /data/form.xml" + System.Environment.NewLine + "[keyboard] key RETURN", output);
            }
        }

        [Fact]
        public void ToolbarAndKeysDriveTheBrowser()
        {
            using (ProgramRun run = new ProgramRun(Start, "AppName=Toolbar").Place("WindowLocationX=0", "WindowLocationY=0", "WindowSizeX=1020", "WindowSizeY=600").Start())
            {
                run.WaitFor("[cef] loaded https://example.org/");
                string window = ProgramRun.Xdotool("search --sync --name ^Toolbar");
                // The three left buttons give Back, Forward and a reload of the start address. The
                // three right buttons give Print, then zoom 0.25, then 0. The keys then step the
                // zoom by 0.25 each (up, up, down, reset), and then print and open the developer
                // tools.
                string[] expected = { "Back", "Forward", "navigate GET https://example.org/", "Print", "SetZoomLevel 0.25", "SetZoomLevel 0", "SetZoomLevel 0.25", "SetZoomLevel 0.5", "SetZoomLevel 0.25", "SetZoomLevel 0", "Print", "ShowDevTools" };
                foreach (int x in new[] { 17, 48, 79, 925, 960, 990 })
                {
                    ProgramRun.Xdotool("mousemove --window " + window + " " + x + " 16 click 1");
                }
                ProgramRun.Xdotool("windowfocus --sync " + window);
                ProgramRun.Xdotool("key ctrl+KP_Add ctrl+KP_Add ctrl+KP_Subtract ctrl+KP_0 ctrl+p ctrl+F12");
                string output = run.WaitFor("[cef] ShowDevTools");
                int from = 0;
                foreach (string line in expected)
                {
                    // Each search starts where the previous line was found, so the expected lines
                    // must appear in this order. The trailing newline keeps "SetZoomLevel 0" from
                    // matching the start of "SetZoomLevel 0.25".
                    from = output.IndexOf("[cef] " + line + System.Environment.NewLine, from);
                    Assert.True(from >= 0, line + " missing or out of order in:\n" + output);
                }
            }
        }
    }
}
