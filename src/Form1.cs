/*
 * Hosts a CefSharp Chromium browser in a Windows Forms window, opens a start address taken from an
 * INI file, and automates form filling on a few sites. The constructor reads credentials, a data
 * file path, an action and a URL into fields, deletes the INI unless it sits beside the
 * executable, and for UPLOAD first posts the data file to get the start address; InitBrowser then
 * sets up CEF, the browser control and its handlers. FrameLoadEnd is the hub: after each
 * main-frame load it chooses by address a script to inject or starts an upload flow, which locates
 * buttons by script, maps page coordinates through PageToScreen, clicks with real mouse events and
 * types the file path as simulated keys. Window placement is saved on closing and restored on
 * load, and zoomLevel is shared by the zoom controls and the click mapping. Errors go to AppLog
 * through SaveMessage, often followed by a message box.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Deployment.Application;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Net;
using System.Reflection;
using System.Xml;
using WindowsInput;
using WindowsInput.Native;
using CefSharp;
using CefSharp.WinForms;

namespace CefSharp
{
    /// <summary>
    /// Settings are read once in the constructor into the fields below and then used by the load
    /// handlers, timers and upload flows, all on this single form instance.
    /// </summary>
    public class Form1 : Form
    {
        /// <summary>
        /// Credentials and options from the launch INI; the load handlers embed them in injected
        /// scripts or type them as simulated keystrokes.
        /// </summary>
        string ISDSName;
        string ISDSPassword;
        string EETName;
        string EETPassword;
        string DataFilePath;
        /// <summary>
        /// UPLOAD or LOGIN choose how an empty URL is filled. When URL is empty the constructor
        /// clears UPLOAD after posting the file, so the UPLOAD branch in FrameLoadEnd only fires
        /// when the INI gave a URL.
        /// </summary>
        string AppAction;
        string AppName;
        string URL;
        /// <summary>
        /// Written by the AddressChanged and FrameLoadStart handlers and copied into TbUrl by the
        /// 500 ms timer.
        /// </summary>
        string CurrentURL;

        private const string cIniName = "FSXWebBrowser.ini";

        /// <summary>
        /// Folder for the WebSK result file and, when RegisterRuntimeIni returns false, for the
        /// log: the INI's folder, or LocalDataDirectory when the INI sits beside the executable.
        /// </summary>
        string dirPath = "";

        /// <summary>
        /// CEF zoom level, moved in steps of 0.25 with 0 meaning 100 %; PageToScreen scales by 1.2
        /// to this power, so two zoom-ins give 0.5 and a factor of about 1.095.
        /// </summary>
        double zoomLevel = 0.0;

        private FileInfo file;
        public ChromiumWebBrowser browser;
        /// <summary>
        /// Screen position of the browser's top-left corner, added to page coordinates before each
        /// simulated click.
        /// </summary>
        public Point browserLocation;
        private Timer timerUpdateURL;
        /// <summary>
        /// Created by the upload button and stopped by CheckJQuery once jQuery answers.
        /// </summary>
        private Timer timerCheckJQuery;
        private Timer timerFillAndSend;

        private IContainer components;
        private Button BtnDevTools;
        private Button BtnScript;
        private Button BtnUpload;
        private Panel uiBox;
        private Panel browserBox;
        private Panel sideBox;
        private Panel mainBox;
        private Button BtnZoomOut;
        private TextBox TbUrl;
        private Button BtnPrint;
        private Button BtnForward;
        private Button BtnBack;
        private Button BtnZoomIn;
        private Button BtnReload;

        public Form1()
        {
            try
            {
                InitializeComponent();
                // Applies to WebRequest and WebClient calls made by this process, including the
                // post in UploadXmlToMF.
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;



                // Nacteni INI souboru
                // Pokud byl parametr, bere se z nej, jinak se bere INI podle nazvu exe
                string[] args = Environment.GetCommandLineArgs();

                // args[0] is the executable, so exactly one argument is the INI path, as in
                // "app.exe C:\jobs\a.ini"; with no arguments, or with two or more, the INI is the
                // executable's path with an .ini extension.
                string iniName = args.Length == 2
                    ? args[1]
                    : Path.ChangeExtension(Application.ExecutablePath, ".ini");

                IniFile iniFile = new IniFile(iniName);
                dirPath = new FileInfo(iniName).DirectoryName;
                // With the INI beside the executable, output and log go to LocalDataDirectory
                // instead of the INI's folder.
                bool iniInExeDir = AppPaths.IsInExeDirectory(iniName);
                if (iniInExeDir) {
                    dirPath = AppPaths.LocalDataDirectory;
                }

                // Only when RegisterRuntimeIni returns false is the log directory pointed at
                // dirPath.
                if (!AppPaths.RegisterRuntimeIni(iniName)) {
                    AppLog.DirectoryPath = dirPath;
                }

                // Every value is read before the deletion below, so the fields keep them after the
                // file is gone.
                ISDSName = iniFile.Read("ISDSName");
                ISDSPassword = iniFile.Read("ISDSPassword");
                EETName = iniFile.Read("EETName");
                EETPassword = iniFile.Read("EETPassword");
                DataFilePath = iniFile.Read("DataFilePath");
                AppAction = iniFile.Read("AppAction");
                AppName = iniFile.Read("AppName");
                URL = iniFile.Read("URL");
                string URLLogin = iniFile.Read("URLLogin");

                // An INI elsewhere is deleted once read, so a job file serves a single run; an INI
                // beside the executable is kept.
                if (!iniInExeDir) {
                    DeleteIni(iniFile, iniName);
                }

                // A URL given in the INI wins over AppAction; only an empty URL makes UPLOAD or
                // LOGIN choose the start address.
                if (URL == "")
                {
                    if (AppAction == "UPLOAD")
                    {
                        AppAction = "";
                        // The post runs synchronously before the window exists; any failure,
                        // including a response without a URL element, falls into the catch below,
                        // which ends the process.
                        URL = UploadXmlToMF(DataFilePath);
                    }
                    else if (AppAction == "LOGIN")
                    {
                        URL = URLLogin;
                    }
                }

                this.Text = String.IsNullOrWhiteSpace(AppName) ? "FSXWebBrowser " + GetAppVersion() : AppName + "  [" + GetAppVersion() + "]";

                // The rewrite comes after every source of URL has been chosen, so uploaded and
                // login addresses pass through it too.
                URL = IsdsUrl.Rewrite(URL);

                AppLog.Write("Start version=" + GetAppVersion() + " url=" + URL);

                // Has to run after URL is final, because the browser control is created with it as
                // its first address.
                InitBrowser();
            }
            catch (Exception e)
            {
                // Any failure during construction is logged, shown, and ends the process with exit
                // code 0 before the form appears.
                SaveMessage("Form init - " + FormatException(e));
                System.Windows.Forms.MessageBox.Show("Nastala chyba při inicializaci prohlížeče. Zkuste aplikaci spustit znovu." + Environment.NewLine + Environment.NewLine + FormatException(e), "Chyba");
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// Removes the consumed launch INI. If deletion throws, the credential, path, URL, action
        /// and name keys are overwritten with placeholder text instead, and the error is logged.
        /// </summary>
        private static void DeleteIni(IniFile ini, string path)
        {
            try
            {
                File.Delete(path);
            }
            catch (Exception ex)
            {
                // soubor může být pouze ke ctení nebo mimo adresar aplikace
                AppLog.Write("Smazání ini " + path + " - " + ex.Message);
                ini.Write("ISDSName", "***ISDSNAME***");
                ini.Write("ISDSPassword", "***ISDSPASSWORD***");
                ini.Write("EETName", "***EETNAME***");
                ini.Write("EETPassword", "***EETPASSWORD***");
                ini.Write("URL", "***URL***");
                ini.Write("DataFilePath", "***DATAFILEPATH***");
                ini.Write("AppAction", "***APPACTION***");
                ini.Write("AppName", "***APPNAME***");
            }
        }

        /// <summary>
        /// Posts the whole data file as UTF-8 text/xml and returns the inner text of the response's
        /// root element, which must be named URL.
        /// </summary>
        string UploadXmlToMF(string filePath)
        {
            string result = "";

            WebRequest request = WebRequest.Create("https://adisspr.mfcr.cz/dpr/epo_podani?otevriFormular=1");
            request.Method = "POST";
            string postData;
            using ( StreamReader sr = File.OpenText( filePath ) ) {
                postData = sr.ReadToEnd();
            }
            byte[] byteArray = Encoding.UTF8.GetBytes(postData);
            request.ContentType = "text/xml";
            // ContentLength counts bytes, not characters; a two-character string "čx" is three
            // bytes in UTF-8.
            request.ContentLength = byteArray.Length;

            Stream dataStream = request.GetRequestStream();
            dataStream.Write(byteArray, 0, byteArray.Length);
            dataStream.Close();

            WebResponse response = request.GetResponse();
            Console.WriteLine(((HttpWebResponse)response).StatusDescription);

            using (dataStream = response.GetResponseStream())
            {
                StreamReader reader = new StreamReader(dataStream);
                string responseFromServer = reader.ReadToEnd();
                XmlDocument doc = new XmlDocument();
                // With no resolver, external DTDs and entities in the response are not fetched.
                doc.XmlResolver = null;
                doc.LoadXml(responseFromServer);

                // The absolute path "/URL" only matches a root element named URL; otherwise
                // SelectSingleNode returns null and reading InnerText throws a
                // NullReferenceException.
                result = doc.DocumentElement.SelectSingleNode("/URL").InnerText;
            }
            response.Close();

            return result;
        }

        /// <summary>
        /// Ctrl+F12 opens DevTools even though the DevTools button is hidden; returning true stops
        /// the key from going further.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {


            if (keyData == (Keys.Control | Keys.F12))
            {
                browser.ShowDevTools();


                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        private bool IsUpdateAvaliable()
        {

            string onlineVersion = "";
            try
            {
                // Get new version from web server
                WebClient client = new WebClient();
                onlineVersion = new StreamReader(client.OpenRead("https://www.ixlaren.cz/formstudio/updates/v.txt")).ReadToEnd();

                string localVersion = (ApplicationDeployment.IsNetworkDeployed ? ApplicationDeployment.CurrentDeployment.CurrentVersion.ToString() : System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString());

                onlineVersion = onlineVersion.TrimEnd(' ');
                localVersion = localVersion.TrimEnd(' ');

                int OnlineVersionFirstValue = int.Parse(onlineVersion.Split('.')[0]);
                int LocalVersionFirstValue = int.Parse(localVersion.Split('.')[0]);

                int OnlineVersionSecondValue = int.Parse(onlineVersion.Split('.')[1]);
                int LocalVersionSecondValue = int.Parse(localVersion.Split('.')[1]);

                int OnlineVersionThirdValue = int.Parse(onlineVersion.Split('.')[2]);
                int LocalVersionThirdValue = int.Parse(localVersion.Split('.')[2]);

                int OnlineVersionFourthValue = int.Parse(onlineVersion.Split('.')[3]);
                int LocalVersionFourthValue = int.Parse(localVersion.Split('.')[3]);

                Console.WriteLine(onlineVersion);
                Console.WriteLine(localVersion);

                //Kontrola verze
                if (onlineVersion != localVersion)
                {

                    if (OnlineVersionFirstValue == LocalVersionFirstValue)
                    {
                        if (OnlineVersionSecondValue == LocalVersionSecondValue)
                        {
                            if (OnlineVersionThirdValue == LocalVersionThirdValue)
                            {
                                if (OnlineVersionFourthValue > LocalVersionFourthValue)
                                {
                                    return true;
                                }
                            }
                            else if (OnlineVersionThirdValue > LocalVersionThirdValue)
                            {
                                return true;
                            }
                        }
                        else if (OnlineVersionSecondValue > LocalVersionSecondValue)
                        {
                            return true;
                        }
                    }
                    else if (OnlineVersionFirstValue > LocalVersionFirstValue)
                    {
                        return true;
                    }

                }
                return false;

            }
            catch (Exception e)
            {
                Console.WriteLine(e);

                return false;
            }
        }

        private void DownloadUpdate()
        {
            Process.Start("https://www.ixlaren.cz/formstudio/utils-update.asp");
            Environment.Exit(1);
        }

        private void DownloadUpdateOld()
        {
            try
            {
                // Get application folder
                Uri executable = new Uri(Assembly.GetEntryAssembly().GetName().CodeBase);
                string dir = new FileInfo(executable.AbsolutePath).Directory.ToString();
                System.IO.Directory.CreateDirectory(dir + "\\temp\\");

                using (WebClient webClient = new WebClient())
                {

                    webClient.DownloadFileCompleted += DownloadFileCallback;

                    file = new FileInfo(dir + "\\temp\\fswbupdate.exe");
                    Uri URL = new Uri("https://www.ixlaren.cz/formstudio/updates/fswbupdate.exe");

                    webClient.DownloadFileAsync(URL, file.FullName);
                }
            }
            catch { }
        }

        private void DownloadFileCallback(Object sender, AsyncCompletedEventArgs e)
        {
            // Get application folder
            Uri executable = new Uri(Assembly.GetEntryAssembly().GetName().CodeBase);
            string dir = new FileInfo(executable.AbsolutePath).Directory.ToString();

            System.Windows.Forms.Cursor.Current = Cursors.Default;

            // Lauch application and close old instance
            Process.Start(file.FullName, "/SILENT /SUPPRESSMSGBOXES /CLOSEAPPLICATIONS /RESTARTAPPLICATIONS /DIR=\"" + dir + "\" /LOG=\"" + dir + "update.log\"");
            Application.Exit();
        }


        public void InitBrowser()
        {
            // ShutdownOnExit false means CefSharp does not call Cef.Shutdown on its own when the
            // process exits.
            CefSharpSettings.RuntimeStyle = CefRuntimeStyle.Chrome;
            CefSharpSettings.ShutdownOnExit = false;

            CefSettings settings = new CefSettings();
            settings.Locale = "cs";
            settings.AcceptLanguageList = "cs-CZ,cs;q=0.9,en-US;q=0.8";
            settings.LogSeverity = LogSeverity.Info;
            settings.LogFile = AppLog.CefLogFile;
            // Jinak jde CEF proces "opravit" na vyšší oprávnění, aby toho UAC shredool nevyužil
            // -> rootcache se nastaví na profil. Zakázáním přestane
            settings.CefCommandLineArgs.Add("disable-features", "OptimizationGuideOnDeviceModel,CalculateNativeWinOcclusion,ThirdPartyCookiePhaseout,TrackingProtection3pcd,ThirdPartyStoragePartitioning,PasswordManager,PasswordManagerOnboarding,PasswordCheck,AutoDeElevate");
            settings.CefCommandLineArgs.Add("do-not-de-elevate", "1");

            // GPU use and the two compositing paths are switched off, so pages render in software.
            settings.DisableGpuAcceleration();
            settings.CefCommandLineArgs.Add("disable-gpu-compositing", "1");
            settings.CefCommandLineArgs.Add("disable-direct-composition", "1");
            settings.CefCommandLineArgs.Add("disable-extensions", "1");
            settings.CefCommandLineArgs.Add("password-store", "basic");

            // CachePath and RootCachePath share one folder; CEF requires the cache path to equal
            // the root cache path or lie below it.
            string cachePath = CefCachePath.Resolve();
            settings.CachePath = cachePath;
            settings.RootCachePath = cachePath;
            // Logged before Cef.Initialize so the environment is in the log even when
            // initialisation fails.
            LogStartupEnvironment(cachePath);

            // A false result throws, and the constructor's catch shows the message and exits.
            if (!Cef.Initialize(settings, true, new AppBrowserProcessHandler()))
            {
                CefSharp.Enums.ResultCode exitCode = Cef.GetExitCode();
                AppLog.Write("Cef.Initialize failed exitCode=" + exitCode.ToString());
                throw new InvalidOperationException("Inicializace CefSharp selhala: " + exitCode.ToString());
            }

            // The control is created with the final start address and loads it once its window
            // handle exists.
            browser = new ChromiumWebBrowser(URL);






            TbUrl.Text = URL;

            browserBox.Controls.Add(browser);


            browser.Dock = DockStyle.Fill;
            // The screen offset is taken here before the form is shown, again in Form1_Load, and
            // again before each click, where script coordinates are added to it.
            browserLocation = browser.PointToScreen(Point.Empty);


            // The handlers are assigned before the form is shown.
            browser.DownloadHandler = new DownloadHandler();

            browser.LifeSpanHandler = PopupLifeSpan.Create(this);
            browser.RequestHandler = new AppRequestHandler();
            browser.FocusHandler = new AppFocusHandler();
            browser.JsDialogHandler = new AppJsDialogHandler();

            // The handler only stores the address; the 500 ms timer copies it to TbUrl on the
            // form's thread, since CefSharp raises this event on another thread.
            browser.AddressChanged += (object sender, AddressChangedEventArgs args) =>
            {
                CurrentURL = args.Address;
                AppLog.Write("AddressChanged " + args.Address);
            };

            browser.LoadError += (object sender, LoadErrorEventArgs args) =>
            {
                // Every other load error is only logged: no retry and no message to the user.
                if (args.ErrorCode == CefErrorCode.Aborted) {
                    return; // běžné přesměrování/ve stínu
                }
                AppLog.Write("LoadError " + args.ErrorCode + " " + args.FailedUrl + " " + args.ErrorText);
            };

            // Auto-vyplnění + odeslání ISDS formuláře v MAIN FRAMU po načtení strank
            // (IDPLogin je rámcový formulář; reg/ats se podaří u aplikace kliknout na Ok)
            browser.FrameLoadStart += (object sender, FrameLoadStartEventArgs args) =>
            {
                try
                {
                    CurrentURL = args.Url; // i pro recirkulační (subframe/iframe) přesměrování
                    // Null and IsValid are checked before IsMain so that logging a frame cannot
                    // itself throw.
                    AppLog.Write("FrameLoadStart main=" + (args.Frame != null && args.Frame.IsValid && args.Frame.IsMain) + " " + args.Url);
                }
                catch (Exception ex) { AppLog.Write("FrameLoadStart - " + ex); }
            };

            // Runs for every frame, but only a valid main frame goes on. The branches are tested
            // in order and the first match wins, so the upload page and the EET login page, though
            // both on the host tested last, never get LoadJQuery.
            browser.FrameLoadEnd += (object sender, FrameLoadEndEventArgs args) =>
            {
                try
                {
                    if (args.Frame == null || !args.Frame.IsValid || !args.Frame.IsMain)
                    {
                        return;
                    }

                    AppLog.Write("FrameLoadEnd " + args.Url);

                    if (IsdsUrl.IsIsds(args.Url))
                    {
                        // The login page is filled only when both name and password are set;
                        // otherwise it is left for manual entry.
                        if (args.Url.Contains("/as/login"))
                        {
                            if (!String.IsNullOrWhiteSpace(ISDSName) && !String.IsNullOrWhiteSpace(ISDSPassword))
                            {

                                // Escaping keeps the values inside the single-quoted JS literals
                                // below; O'Neil becomes O\'Neil.
                                string name = EscapeJs(ISDSName);
                                string pass = EscapeJs(ISDSPassword);

                                // The script polls every 200 ms, up to 25 more times (about five
                                // seconds), for the user field, password field and form; the
                                // counter lives on window, so it restarts with each new page. An
                                // existing login button is enabled and loses its btn-disabled
                                // class, then the form is sent with form.submit(), which does not
                                // raise the form's submit event.
                                args.Frame.ExecuteJavaScriptAsync(
                                    @"
(function() {
    function fill() {
        var u = document.getElementById('Ecom_User_ID');
        var p = document.getElementById('Ecom_Password');
        var b = document.getElementById('Ecom_Button_Login');
        var f = document.getElementById('IDPLogin');
        if (!u || !p || !f) {
            if (!window.__fsxLoginTries) window.__fsxLoginTries = 0;
            if (window.__fsxLoginTries++ < 25) setTimeout(fill, 200);
            return;
        }
        u.value = '" + name + @"';
        p.value = '" + pass + @"';
        if (b) {
            b.disabled = false;
            b.className = b.className.replace(new RegExp('(?:^|\\s)' + 'btn-disabled' + '(?:\\s|$)'), ' ');
        }
        f.submit();
    }
    fill();
})();");
                            }
                        }
                        else if (args.Url.Contains("/as/registerAts"))
                        {
                            // The ATS page needs no credentials: the script polls for the atsOk
                            // button the same way and clicks it.
                            args.Frame.ExecuteJavaScriptAsync(
                                @"
(function() {
    function clickOk() {
        var b = document.getElementById('atsOk');
        if (!b) {
            if (!window.__fsxAtsTries) window.__fsxAtsTries = 0;
            if (window.__fsxAtsTries++ < 25) setTimeout(clickOk, 200);
            return;
        }
        b.click();
    }
    clickOk();
})();");
                        }
                    }
                    else if (args.Url.Contains("financnasprava.sk"))
                    {
                        // WebSK is async void and not awaited, so this handler returns while that
                        // flow keeps running.
                        WebSK();
                    }
                    else if (AppAction == "UPLOAD" && args.Url.Contains("adisspr.mfcr.cz/pmd/epo/formulare?nacteni=1"))
                    {
                        // Reached only when AppAction is still UPLOAD, which means the INI gave a
                        // URL.
                        OpenFileInput();
                    }
                    else if (args.Url.Contains("mfcr.cz/adistc/adis/idpr_pub/auth/LoginPage.faces"))
                    {

                        // Both login fields are filled but the form is not submitted. In the JS
                        // literal, \: becomes a plain colon, so getElementById receives the id
                        // formLogin:lognTab:hesloUzivatele.
                        browser.ExecuteScriptAsync("document.getElementById('inpJmenoUzivatele').value = '" + EscapeJs(EETName) + "'; ");
                        browser.ExecuteScriptAsync("document.getElementById('formLogin\\:lognTab\\:hesloUzivatele').value = '" + EscapeJs(EETPassword) + "'; ");
                    }
                    else if (args.Url.IndexOf("mfcr.cz", StringComparison.OrdinalIgnoreCase) >= 0) // jQuery jen na stránky MFČR
                    {
                        // This test ignores case, while the tests above use case-sensitive
                        // Contains.
                        LoadJQuery();
                    }
                }
                catch (Exception ex)
                {
                    // Errors in this handler are logged only; no message box is shown.
                    AppLog.Write("FrameLoadEnd - " + ex);
                    SaveMessage("FrameLoadEnd - " + FormatException(ex));
                }
            };

            // The URL-text timer is started last, once the browser exists.
            InitTimerUpdateURL();
        }

        /// <summary>
        /// Always the assembly version, while SaveMessage and FormatException prefer the ClickOnce
        /// version when the app is network-deployed.
        /// </summary>
        private static string GetAppVersion()
        {
            return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        /// <summary>
        /// A failure here is only logged, so startup goes on.
        /// </summary>
        private static void LogStartupEnvironment(string cachePath)
        {
            try
            {
                bool elevated = new System.Security.Principal.WindowsPrincipal(
                    System.Security.Principal.WindowsIdentity.GetCurrent()).IsInRole(
                    System.Security.Principal.WindowsBuiltInRole.Administrator);

                AppLog.Write("Env os=" + Environment.OSVersion + " 64os=" + Environment.Is64BitOperatingSystem +
                    " 64proc=" + Environment.Is64BitProcess + " user=" + Environment.UserName +
                    " elevated=" + elevated + " exe=" + Application.ExecutablePath + " cache=" + cachePath);
            }
            catch (Exception e) { AppLog.Write("Env - " + e); }
        }

        // Escape retězce pro JS v jednoduchých apostrofech (ISDS credentials)
        private static string EscapeJs(string value)
        {
            // Null and empty both give an empty string.
            if (String.IsNullOrEmpty(value))
            {
                return "";
            }

            // Backslashes are doubled first, so the backslashes added for quotes are not doubled
            // again: a\b'c becomes a\\b\'c. CR is dropped and LF becomes \n, so a CRLF ends up as
            // \n.
            return value
                .Replace("\\", "\\\\")
                .Replace("'", "\\'")
                .Replace("\r", "")
                .Replace("\n", "\\n");
        }



        /// <summary>
        /// The WinForms timer ticks on the form's thread every 500 ms, where TbUrl may be touched.
        /// </summary>
        public void InitTimerUpdateURL()
        {
            timerUpdateURL = new Timer();
            timerUpdateURL.Tick += new EventHandler(timerUpdateURL_Tick);
            timerUpdateURL.Interval = 500;
            timerUpdateURL.Start();
        }

        private void timerUpdateURL_Tick(object sender, EventArgs e)
        {
            UpdateURL();
        }

        private void UpdateURL()
        {
            // Text is written only when it differs, so an unchanged address does not reset the box
            // on every tick.
            if (CurrentURL != TbUrl.Text)
            {
                TbUrl.Text = CurrentURL;
            }
        }

        private void BtnBack_Click(object sender, EventArgs e)
        {
            browser.Back();
        }

        private void BtnForward_Click(object sender, EventArgs e)
        {
            browser.Forward();
        }

        private void BtnReload_Click(object sender, EventArgs e)
        {
            browser.Reload();
        }

        private void BtnDevTools_Click(object sender, EventArgs e)
        {
            browser.ShowDevTools();
        }



        private void BtnScript_Click(object sender, EventArgs e)
        {
            Console.WriteLine("START");



            // Types into whichever control has keyboard focus, so the user field must be focused
            // first.
            LoginDatovaSchranka();


        }

        private void BtnUpload_Click(object sender, EventArgs e)
        {


            // Starts the 3-second polling that leads to OpenFileInput once jQuery is present.
            InitTimerCheckJQuery();



            // The button is disabled and greyed so a second press cannot start another polling
            // timer.
            BtnUpload.Enabled = false;
            BtnUpload.BackColor = Color.LightGray;

        }

        /// <summary>
        /// Adds a script tag that loads jQuery 1.7.1 into the page head and polls every 100 ms
        /// without limit for window.jQuery. On document ready, links with target="_blank" (the
        /// doubled quotes are one quote in a verbatim string) that also have an onClick attribute
        /// lose "_blank" from that handler and get an empty target, so they open in the same tab;
        /// then the element with id formLogin:isdsTab:_idJsp215 is clicked.
        /// </summary>
        public void LoadJQuery()
        {

            browser.ExecuteScriptAsync(@"



                    // Anonymous 'self - invoking' function
            (function() {
                // Load the script
                var script = document.createElement('SCRIPT');
                script.src = 'https://ajax.googleapis.com/ajax/libs/jquery/1.7.1/jquery.min.js';
                script.type = 'text/javascript';
                document.getElementsByTagName('head')[0].appendChild(script);

                // Poll for jQuery to come into existance
                var checkReady = function(callback) {
                    if (window.jQuery)
                    {
                        callback(jQuery);

                        $( document ).ready(function() {

                            $('a[target=""_blank""]').each(function(){ //zmenit vsechny linky pro otvirani ve stejne zalozce

                                if($(this).attr('onClick')){

                                    $(this).attr('onClick', $(this).attr('onClick').replace('_blank',''));
                                    $(this).attr('target', '');  

                                }

                            });
                

                            $('#formLogin\\:isdsTab\\:_idJsp215').trigger( 'click' ); // Click na login btn pred prihlasenim


                        });

                    }
                    else
                    {
                        window.setTimeout(function() { checkReady(callback); }, 100);
                    }
                };

                // Start polling...
                checkReady(function($) {

                });
            })();

            ");





        }

        /// <summary>
        /// The script's final expression yields 'JQuery' only when window.jQuery exists; otherwise
        /// the result is undefined and comes back as null. Only a match stops the timer and starts
        /// OpenFileInput. Called from the timer tick without await, so its errors are handled here.
        /// </summary>
        public async Task CheckJQuery()
        {
            try
            {
                Console.WriteLine("CHECK");
                var check = await browser.EvaluateScriptAsync(@"
                    
                var checkReady = function(callback) {
                    if (window.jQuery)
                    {
                        callback(jQuery);

                        return 'JQuery';                        

                    }
                    else
                    {

                    }
                };

                // Start polling...
                checkReady(function($) {

                });

            ");


                if (check.Success && check.Result != null && check.Result.ToString() == "JQuery")
                {
                    timerCheckJQuery.Stop();

                    OpenFileInput();
                }
            }
            catch (Exception e)
            {
                SaveMessage("Kontrola jQuery - " + FormatException(e));
                System.Windows.Forms.MessageBox.Show("Nastala chyba při kontrole knihovny jQuery. Zkuste aplikaci spustit znovu." + Environment.NewLine + Environment.NewLine + FormatException(e), "Chyba");
            }
        }

        /// <summary>
        /// Scrolls the upload button, found by a fixed selector path, into view and returns its
        /// centre in viewport CSS pixels as "x,y". With left 100.4 and width 81 the result is 100 +
        /// parseInt(40.5) = 140. If the element is missing the script throws, Success is false and
        /// nothing more happens.
        /// </summary>
        public async void OpenFileInput()
        {
            try
            {
                var relForOpenFiles = await browser.EvaluateScriptAsync(@"
                    
            function getBtnInputPos(){

                var el = document.querySelector('#page-content > div > div > div > app-formulare-seznam > app-file-upload-modal > div > div > div:nth-child(2) > div > div > div > div.container > div:nth-child(1) > div:nth-child(2) > form > button');
			    el.scrollIntoView(true);

                var btnX = parseInt(Math.round(el.getBoundingClientRect().left).toFixed(0)) + parseInt(Math.round(el.getBoundingClientRect().width).toFixed(0) / 2);
                var btnY = parseInt(Math.round(el.getBoundingClientRect().top).toFixed(0)) + parseInt(Math.round(el.getBoundingClientRect().height).toFixed(0) / 2);
            
                return (btnX + ',' + btnY);
            
            }

            getBtnInputPos();

            ");


                if (relForOpenFiles.Success)
                {
                    // The result arrives as text like "140,220".
                    string[] responseArray = relForOpenFiles.Result.ToString().Split(',');
                    int getXpos = int.Parse(responseArray[0]);
                    int getYpos = int.Parse(responseArray[1]);

                    Point click = PageToScreen(getXpos, getYpos);
                    getXpos = click.X;
                    getYpos = click.Y;

                    Console.WriteLine(getXpos);
                    Console.WriteLine(getYpos);

                    // Moves the real cursor and clicks; whatever window lies at that screen point
                    // receives the click, so the browser must be visible and uncovered.
                    LeftMouseClick(getXpos, getYpos);

                    // A fixed two-second wait for the file dialog to open; nothing checks that it
                    // did.
                    await Task.Delay(2000);

                    FillAndSend();
                }
            }
            catch (Exception e)
            {
                SaveMessage("Otevření dialogu pro načtení souboru - " + FormatException(e));
                System.Windows.Forms.MessageBox.Show("Nastala chyba při otevírání dialogu pro načtení souboru. Zkuste aplikaci spustit znovu." + Environment.NewLine + Environment.NewLine + FormatException(e), "Chyba");
            }

        }

        /// <summary>
        /// Types DataFilePath into the focused window, expected to be the file dialog, and presses
        /// Enter; after two seconds it clicks the first choice and the confirm button in the
        /// form-choice dialog. A script error there comes back as an unsuccessful result, not an
        /// exception, so the catch does not see it.
        /// </summary>
        public async void FillAndSend()
        {
            try
            {

                var sim = new InputSimulator();
                sim.Keyboard.TextEntry(DataFilePath);
                sim.Keyboard.KeyPress(VirtualKeyCode.RETURN);

                await Task.Delay(2000);


                await browser.EvaluateScriptAsync(@"
                document.querySelector('#mat-dialog-0 > app-choose-form-modal > div > div.mat-dialog-content > div > div:nth-child(1)').click();

                document.querySelector('#mat-dialog-0 > app-choose-form-modal > div > div.mat-dialog-actions > button').click();
                ");
            }
            catch (Exception e)
            {
                SaveMessage("Plnění dialogu souborem - " + FormatException(e));
                System.Windows.Forms.MessageBox.Show("Nastala chyba při otevírání souboru. Zkuste aplikaci spustit znovu." + Environment.NewLine + Environment.NewLine + FormatException(e), "Chyba");
            }
        }

        /// <summary>
        /// Clears and fills the focused field with the name, tabs on, then clears and fills the
        /// next one with the password and tabs again, which relies on focus starting in the user
        /// field.
        /// </summary>
        public void LoginDatovaSchranka()
        {
            var sim = new InputSimulator();
            sim.Keyboard.ModifiedKeyStroke(VirtualKeyCode.CONTROL, VirtualKeyCode.VK_A);
            sim.Keyboard.KeyPress(VirtualKeyCode.DELETE);
            sim.Keyboard.TextEntry(ISDSName);
            sim.Keyboard.KeyPress(VirtualKeyCode.TAB);
            sim.Keyboard.ModifiedKeyStroke(VirtualKeyCode.CONTROL, VirtualKeyCode.VK_A);
            sim.Keyboard.KeyPress(VirtualKeyCode.DELETE);
            sim.Keyboard.TextEntry(ISDSPassword);
            sim.Keyboard.KeyPress(VirtualKeyCode.TAB);
        }

        public void InitTimerCheckJQuery()
        {
            timerCheckJQuery = new Timer();
            timerCheckJQuery.Tick += new EventHandler(timerCheckJQuery_Tick);
            // Every three seconds until CheckJQuery stops it.
            timerCheckJQuery.Interval = 3000;
            timerCheckJQuery.Start();
        }

        private void timerCheckJQuery_Tick(object sender, EventArgs e)
        {
            // The returned Task is not awaited, so each tick fires one check and returns at once.
            CheckJQuery();
        }

        public void InitTimerFillAndSend()
        {
            timerFillAndSend = new Timer();
            timerFillAndSend.Tick += new EventHandler(timerFillAndSend_Tick);
            timerFillAndSend.Interval = 2000;
            timerFillAndSend.Start();
        }

        private void timerFillAndSend_Tick(object sender, EventArgs e)
        {
            FillAndSend();
            timerFillAndSend.Stop();
        }

        [DllImport("user32.dll")]
        private static extern bool SetCursorPos(int x, int y);
        [DllImport("user32.dll")]
        public static extern void mouse_event(int dwFlags, int dx, int dy, int cButtons, int dwExtraInfo);
        /// <summary>
        /// Flags for mouse_event; with no move flag, dx and dy are ignored and the event acts at
        /// the current cursor position.
        /// </summary>
        public const int MOUSEEVENTF_LEFTDOWN = 0x02;  //left button down
        public const int MOUSEEVENTF_LEFTUP = 0x04;    //left button up

        // The page answers in CSS pixels, which each zoom level scales by 1.2; the screen offset is
        // taken now, as the window may have moved since the page loaded.
        private Point PageToScreen(int x, int y)
        {
            // At zoomLevel 0.5 and x = 140: 140 × 1.095 ≈ 153.4, rounded to 153, plus a browser X
            // of 208 gives a screen X of 361.
            double zoomFactor = Math.Pow(1.2, zoomLevel);
            browserLocation = browser.PointToScreen(Point.Empty);
            return new Point((int)Math.Round(x * zoomFactor) + browserLocation.X, (int)Math.Round(y * zoomFactor) + browserLocation.Y);
        }

        /// <summary>
        /// The cursor is placed first because the button events act where the cursor is; a down
        /// followed by an up makes one click.
        /// </summary>
        public static void LeftMouseClick(int xpos, int ypos)
        {
            SetCursorPos(xpos, ypos);
            mouse_event(MOUSEEVENTF_LEFTDOWN, xpos, ypos, 0, 0);
            mouse_event(MOUSEEVENTF_LEFTUP, xpos, ypos, 0, 0);
        }

        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                AppLog.Write("FormClosing reason=" + e.CloseReason);
                // Placement goes to a separate window INI, not to the launch INI deleted at
                // startup.
                IniFile iniFile = new IniFile(AppPaths.WindowIniPath);
                // A minimized window sits off-screen, so its normal-state position is taken from
                // RestoreBounds, as its size is below.
                Point location = this.WindowState == FormWindowState.Minimized ? RestoreBounds.Location : Location;
                iniFile.Write("WindowLocationX", location.X.ToString());
                iniFile.Write("WindowLocationY", location.Y.ToString());

                // A maximized window saves only the flag and its location; the size keys keep
                // their earlier values.
                if (this.WindowState == FormWindowState.Maximized)
                {
                    iniFile.Write("WindowFullscreen", "true");
                }
                else
                {
                    iniFile.Write("WindowFullscreen", "false");
                    // A normal window saves its current size, a minimized one its RestoreBounds
                    // size; a window minimized from 800×600 still saves 800 and 600.
                    if (this.WindowState == FormWindowState.Normal)
                    {
                        iniFile.Write("WindowSizeX", Size.Width.ToString());
                        iniFile.Write("WindowSizeY", Size.Height.ToString());
                    }
                    else
                    {
                        iniFile.Write("WindowSizeX", RestoreBounds.Size.Width.ToString());
                        iniFile.Write("WindowSizeY", RestoreBounds.Size.Height.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                SaveMessage("Ukládání polohy okna - " + FormatException(ex));
            }


        }

        private void Form1_Load(object sender, EventArgs e)
        {

            try
            {
                try
                {
                    // A maximized flag skips location and size, so the window opens maximized at
                    // the designer's default normal bounds.
                    IniFile iniFile = new IniFile(AppPaths.WindowIniPath);

                    string getFullscreen = iniFile.Read("WindowFullscreen");

                    if (getFullscreen == "true")
                    {
                        WindowState = FormWindowState.Maximized;
                    }
                    else
                    {
                        string getLocationX = iniFile.Read("WindowLocationX");
                        string getLocationY = iniFile.Read("WindowLocationY");

                        // A missing key skips the assignment only if Read returns null; any value
                        // int.Parse rejects throws, and the inner catch logs it and leaves the
                        // designer's placement.
                        if (getLocationX != null)
                        {
                            Location = new Point(int.Parse(getLocationX), int.Parse(getLocationY));
                        }

                        string getSizeX = iniFile.Read("WindowSizeX");
                        string getSizeY = iniFile.Read("WindowSizeY");

                        if (getSizeX != null)
                        {
                            Size = new Size(int.Parse(getSizeX), int.Parse(getSizeY));
                        }
                    }
                }
                catch (Exception ex)
                {
                    SaveMessage("Načítání polohy okna - " + FormatException(ex));
                }


                // The screen offset is taken again once the form is placed; the clicks take it
                // again, as the window may move later.
                browserLocation = browser.PointToScreen(Point.Empty);
            }
            catch (Exception ex)
            {
                // A failure outside the placement block is shown and ends the process.
                SaveMessage("Form load - " + FormatException(ex));
                System.Windows.Forms.MessageBox.Show("Nastala chyba při čtení polohy prohlížeče. Zkuste aplikaci spustit znovu." + Environment.NewLine + Environment.NewLine + FormatException(ex), "Chyba");
                Environment.Exit(0);
            }

        }

        private void TbUrl_TextChanged(object sender, EventArgs e)
        {

        }

        private void BtnPrint_Click(object sender, EventArgs e)
        {
            browser.Print();
        }

        private void BtnZoomIn_Click(object sender, EventArgs e)
        {

            // Each press adds 0.25, so four presses reach level 1.0, which is 120 %.
            zoomLevel = zoomLevel + 0.25;

            browser.SetZoomLevel(zoomLevel);
        }

        private void BtnZoomOut_Click(object sender, EventArgs e)
        {

            // The level may go below zero; one press from zero gives -0.25, about 95.5 %.
            zoomLevel = zoomLevel - 0.25;

            browser.SetZoomLevel(zoomLevel);
        }

        /// <summary>
        /// Runs once per matching page load: it clicks the page's load button through the page's
        /// own $, clicks the file input, types the path, confirms, presses Enter, triggers
        /// validation, presses Enter again, then writes the error labels to FSXWebBrowserResult.txt
        /// in dirPath. Whether it succeeds or fails, the program exits at the end.
        /// </summary>
        private async void WebSK()
        {
            try
            {


                await browser.EvaluateScriptAsync(@"
                $('#form-button-load').click();
            ");

                try
                {
                    // If the position lookup fails, the empty array makes the index throw. The
                    // catch passes that on, so nothing is confirmed, validated or written for a
                    // file that was never loaded.
                    int[] getPos = await WebSKOpenFileInput();

                    Point click = PageToScreen(getPos[0], getPos[1]);
                    int getXpos = click.X;
                    int getYpos = click.Y;

                    Console.WriteLine(getXpos);
                    Console.WriteLine(getYpos);

                    // The point is the input's top-left corner, not its centre as in
                    // OpenFileInput.
                    LeftMouseClick(getXpos, getYpos);

                    await Task.Delay(500);

                    var sim = new InputSimulator();
                    sim.Keyboard.TextEntry(DataFilePath);
                    sim.Keyboard.KeyPress(VirtualKeyCode.RETURN);
                }
                catch (Exception) { throw; }



                await browser.EvaluateScriptAsync(@"
                $('#form-buttons-load-dialog-confirm').click();
            ");


                try
                {
                    await Task.Delay(500);

                    var sim = new InputSimulator();
                    // Enter goes to whichever window has focus 500 ms after the confirm click;
                    // errors from the simulator are ignored here and after validation.
                    sim.Keyboard.KeyPress(VirtualKeyCode.RETURN);
                }
                catch (Exception) { }



                // Je to potreba jinak se nezvaliduje a nevypise errory
                browser.ExecuteScriptAsync(@"
                $('#form-button-validate').click();
            ");

                try
                {
                    await Task.Delay(500);

                    var sim = new InputSimulator();
                    sim.Keyboard.KeyPress(VirtualKeyCode.RETURN);
                }
                catch (Exception) { }


                // Builds "for=text;" for each label in #errorsContainer, for example
                // "a=Required;b=Too long;".
                var check = await browser.EvaluateScriptAsync(@"
                function getData(){
                    var data = '';
                    $('#errorsContainer label').each(function(){
                        data += $( this ).attr('for') + '=' + $( this ).text() + ';';
                    });
            
                    return data;
                }

                getData();
            ");


                // A null Result throws here and goes to the outer catch. "a=x;b=y;" becomes
                // "a=x;b=y", which is written as the lines a=x and b=y; with no errors the empty
                // string still yields one empty line.
                string sendString = check.Result.ToString().TrimEnd(';');

                // Path.Combine with a single argument returns it unchanged; CreateText overwrites
                // an earlier result file.
                using (StreamWriter getTxtFile = File.CreateText(Path.Combine(dirPath + "\\FSXWebBrowserResult.txt")))
                {
                    foreach (string i in sendString.Split(';'))
                    {
                        getTxtFile.WriteLine(i.TrimEnd(';'));
                      
                    }
                
                }

            }
            catch (Exception e)
            {
                SaveMessage("Otevření dialogu a načtení souboru SK - " + FormatException(e));
                System.Windows.Forms.MessageBox.Show("Nastala chyba při otevírání dialogu nebo načtení souboru. Zkuste aplikaci spustit znovu." + Environment.NewLine + Environment.NewLine + FormatException(e), "Chyba");
            }


            // Reached after success and after the error box alike, so this flow always ends the
            // program.
            Application.Exit();
        }


        /// <summary>
        /// Gives the load dialog's input the id btnInput through jQuery, scrolls it into view and
        /// returns its rounded top-left viewport position as two integers, or an empty array when
        /// the script fails.
        /// </summary>
        public async Task<int[]> WebSKOpenFileInput()
        {
            var relForOpenFiles = await browser.EvaluateScriptAsync(@"
                    
            function getBtnInputPos(){

                $('#form-buttons-load-dialog input').attr('id','btnInput');

                var el = document.getElementById('btnInput');
			    el.scrollIntoView(true);

                var btnX = Math.round(el.getBoundingClientRect().left).toFixed(0);
                var btnY = Math.round(el.getBoundingClientRect().top).toFixed(0);
            
                return (btnX + ',' + btnY);
            
            }

            getBtnInputPos();

            ");


            if (relForOpenFiles.Success)
            {
                string[] responseArray = relForOpenFiles.Result.ToString().Split(',');
                int getXpos = int.Parse(responseArray[0]);
                int getYpos = int.Parse(responseArray[1]);

                return new[] { getXpos, getYpos };
            }
            return new int[0];
        }

        public static string FormatException(System.Exception ex)
        {
            try
            {
                // The ClickOnce deployment version when network-deployed, otherwise the assembly
                // version.
                string version = (ApplicationDeployment.IsNetworkDeployed ? ApplicationDeployment.CurrentDeployment.CurrentVersion.ToString() : System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString());

                StackTrace trace = new StackTrace(ex, true);
                // The first frame is the deepest one, where the exception was thrown. Without a PDB
                // the file name is null, ToString on it throws, and only the message is returned.
                StackFrame frame = trace.GetFrame(0);

                int lineNumber = frame.GetFileLineNumber();

                int columnNumber = frame.GetFileColumnNumber();

                string fileName = frame.GetFileName();

                return "[" + ex.Message + " (" + version + " " + Path.GetFileName(fileName).ToString() + "-" + lineNumber.ToString() + ":" + columnNumber.ToString() + ")" + "]";
            }
            catch
            {
                return "[" + ex.Message + "]";
            }

        }

        /// <summary>
        /// Prefixes the message with the same version choice as FormatException and writes it to
        /// AppLog; nothing is shown to the user.
        /// </summary>
        public void SaveMessage(string msg)
        {
            AppLog.Write((ApplicationDeployment.IsNetworkDeployed ? ApplicationDeployment.CurrentDeployment.CurrentVersion.ToString() : System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString()) + " " + msg);
        }

        private void Form1_KeyDown(object sender, KeyEventArgs e)
        {




            // Ctrl with numpad plus or minus steps the zoom by 0.25, Ctrl+numpad 0 resets it to
            // 100 %, and Ctrl+P prints; each test is separate, so one key event can match at most
            // one of them.
            if ((e.Control == true) && (e.KeyCode == Keys.Add))
            {

                zoomLevel = zoomLevel + 0.25;

                browser.SetZoomLevel(zoomLevel);
            }

            if ((e.Control == true) && (e.KeyCode == Keys.Subtract))
            {

                zoomLevel = zoomLevel - 0.25;

                browser.SetZoomLevel(zoomLevel);
            }

            if ((e.Control == true) && (e.KeyCode == Keys.NumPad0))
            {

                zoomLevel = 0.0;

                browser.SetZoomLevel(zoomLevel);
            }

            if ((e.Control == true) && (e.KeyCode == Keys.P))
            {

                browser.Print();
            }


        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the designer components; base.Dispose disposes the child controls, the
            // browser control among them.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: uiBox is docked at the top, 34 px high, with mainBox filling it and the
        /// hidden sideBox holding the upload button on the right; browserBox fills the rest and
        /// also holds the hidden DevTools and Script buttons. browserBox is added before uiBox, so
        /// the top bar docks first and the Fill panel takes the space left over. KeyPreview lets
        /// Form1_KeyDown see keys meant for child controls.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Form1));
            this.BtnDevTools = new Button();
            this.BtnScript = new Button();
            this.BtnUpload = new Button();
            this.uiBox = new Panel();
            this.mainBox = new Panel();
            this.BtnZoomOut = new Button();
            this.TbUrl = new TextBox();
            this.BtnPrint = new Button();
            this.BtnForward = new Button();
            this.BtnBack = new Button();
            this.BtnZoomIn = new Button();
            this.BtnReload = new Button();
            this.sideBox = new Panel();
            this.browserBox = new Panel();
            this.uiBox.SuspendLayout();
            this.mainBox.SuspendLayout();
            this.sideBox.SuspendLayout();
            this.browserBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // BtnDevTools
            // 
            this.BtnDevTools.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.BtnDevTools.Location = new Point(831, 6);
            this.BtnDevTools.Name = "BtnDevTools";
            this.BtnDevTools.Size = new Size(75, 25);
            this.BtnDevTools.TabIndex = 0;
            this.BtnDevTools.Text = "DevTools";
            this.BtnDevTools.UseVisualStyleBackColor = true;
            this.BtnDevTools.Visible = false;
            this.BtnDevTools.Click += new EventHandler(this.BtnDevTools_Click);
            // 
            // BtnScript
            // 
            this.BtnScript.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.BtnScript.Location = new Point(912, 6);
            this.BtnScript.Name = "BtnScript";
            this.BtnScript.Size = new Size(75, 25);
            this.BtnScript.TabIndex = 1;
            this.BtnScript.Text = "Script";
            this.BtnScript.UseVisualStyleBackColor = true;
            this.BtnScript.Visible = false;
            this.BtnScript.Click += new EventHandler(this.BtnScript_Click);
            // 
            // BtnUpload
            // 
            this.BtnUpload.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.BtnUpload.BackColor = Color.Yellow;
            this.BtnUpload.Cursor = Cursors.Hand;
            this.BtnUpload.ForeColor = Color.Black;
            this.BtnUpload.Location = new Point(3, 4);
            this.BtnUpload.Name = "BtnUpload";
            this.BtnUpload.Size = new Size(226, 25);
            this.BtnUpload.TabIndex = 2;
            this.BtnUpload.Text = "Spustit automatické načtení souboru";
            this.BtnUpload.UseVisualStyleBackColor = false;
            this.BtnUpload.Click += new EventHandler(this.BtnUpload_Click);
            // 
            // uiBox
            // 
            this.uiBox.BackColor = Color.Transparent;
            this.uiBox.BackgroundImage = (Image)resources.GetObject("uiBox.BackgroundImage");
            this.uiBox.Controls.Add(this.mainBox);
            this.uiBox.Controls.Add(this.sideBox);
            this.uiBox.Dock = DockStyle.Top;
            this.uiBox.Location = new Point(0, 0);
            this.uiBox.Margin = new Padding(0);
            this.uiBox.Name = "uiBox";
            this.uiBox.Size = new Size(994, 34);
            this.uiBox.TabIndex = 3;
            // 
            // mainBox
            // 
            this.mainBox.Controls.Add(this.BtnZoomOut);
            this.mainBox.Controls.Add(this.TbUrl);
            this.mainBox.Controls.Add(this.BtnPrint);
            this.mainBox.Controls.Add(this.BtnForward);
            this.mainBox.Controls.Add(this.BtnBack);
            this.mainBox.Controls.Add(this.BtnZoomIn);
            this.mainBox.Controls.Add(this.BtnReload);
            this.mainBox.Dock = DockStyle.Fill;
            this.mainBox.Location = new Point(0, 0);
            this.mainBox.Name = "mainBox";
            this.mainBox.Size = new Size(761, 34);
            this.mainBox.TabIndex = 5;
            // 
            // BtnZoomOut
            // 
            this.BtnZoomOut.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.BtnZoomOut.BackgroundImage = (Image)resources.GetObject("BtnZoomOut.BackgroundImage");
            this.BtnZoomOut.Cursor = Cursors.Hand;
            this.BtnZoomOut.FlatAppearance.BorderSize = 0;
            this.BtnZoomOut.FlatStyle = FlatStyle.Flat;
            this.BtnZoomOut.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold, GraphicsUnit.Point, 238);
            this.BtnZoomOut.ForeColor = SystemColors.ControlText;
            this.BtnZoomOut.Location = new Point(733, 5);
            this.BtnZoomOut.Name = "BtnZoomOut";
            this.BtnZoomOut.Size = new Size(25, 25);
            this.BtnZoomOut.TabIndex = 3;
            this.BtnZoomOut.UseVisualStyleBackColor = true;
            this.BtnZoomOut.Click += new EventHandler(this.BtnZoomOut_Click);
            // 
            // TbUrl
            // 
            this.TbUrl.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.TbUrl.BackColor = Color.White;
            this.TbUrl.Location = new Point(103, 7);
            this.TbUrl.Name = "TbUrl";
            this.TbUrl.ReadOnly = true;
            this.TbUrl.Size = new Size(555, 20);
            this.TbUrl.TabIndex = 0;
            // 
            // BtnPrint
            // 
            this.BtnPrint.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.BtnPrint.BackgroundImage = (Image)resources.GetObject("BtnPrint.BackgroundImage");
            this.BtnPrint.BackgroundImageLayout = ImageLayout.Center;
            this.BtnPrint.Cursor = Cursors.Hand;
            this.BtnPrint.FlatAppearance.BorderSize = 0;
            this.BtnPrint.FlatStyle = FlatStyle.Flat;
            this.BtnPrint.Location = new Point(671, 5);
            this.BtnPrint.Margin = new Padding(0);
            this.BtnPrint.Name = "BtnPrint";
            this.BtnPrint.Size = new Size(26, 25);
            this.BtnPrint.TabIndex = 1;
            this.BtnPrint.UseVisualStyleBackColor = true;
            this.BtnPrint.Click += new EventHandler(this.BtnPrint_Click);
            // 
            // BtnForward
            // 
            this.BtnForward.BackgroundImage = (Image)resources.GetObject("BtnForward.BackgroundImage");
            this.BtnForward.Cursor = Cursors.Hand;
            this.BtnForward.FlatAppearance.BorderSize = 0;
            this.BtnForward.FlatStyle = FlatStyle.Flat;
            this.BtnForward.Location = new Point(36, 4);
            this.BtnForward.Margin = new Padding(0);
            this.BtnForward.Name = "BtnForward";
            this.BtnForward.Size = new Size(25, 25);
            this.BtnForward.TabIndex = 0;
            this.BtnForward.UseVisualStyleBackColor = true;
            this.BtnForward.Click += new EventHandler(this.BtnForward_Click);
            // 
            // BtnBack
            // 
            this.BtnBack.BackColor = Color.Transparent;
            this.BtnBack.BackgroundImage = (Image)resources.GetObject("BtnBack.BackgroundImage");
            this.BtnBack.BackgroundImageLayout = ImageLayout.Center;
            this.BtnBack.Cursor = Cursors.Hand;
            this.BtnBack.FlatAppearance.BorderSize = 0;
            this.BtnBack.FlatStyle = FlatStyle.Flat;
            this.BtnBack.Location = new Point(5, 4);
            this.BtnBack.Margin = new Padding(0);
            this.BtnBack.Name = "BtnBack";
            this.BtnBack.Size = new Size(25, 25);
            this.BtnBack.TabIndex = 0;
            this.BtnBack.UseVisualStyleBackColor = false;
            this.BtnBack.Click += new EventHandler(this.BtnBack_Click);
            // 
            // BtnZoomIn
            // 
            this.BtnZoomIn.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.BtnZoomIn.BackgroundImage = (Image)resources.GetObject("BtnZoomIn.BackgroundImage");
            this.BtnZoomIn.BackgroundImageLayout = ImageLayout.Center;
            this.BtnZoomIn.Cursor = Cursors.Hand;
            this.BtnZoomIn.FlatAppearance.BorderSize = 0;
            this.BtnZoomIn.FlatStyle = FlatStyle.Flat;
            this.BtnZoomIn.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold, GraphicsUnit.Point, 238);
            this.BtnZoomIn.ForeColor = SystemColors.ControlText;
            this.BtnZoomIn.Location = new Point(702, 5);
            this.BtnZoomIn.Name = "BtnZoomIn";
            this.BtnZoomIn.Size = new Size(25, 25);
            this.BtnZoomIn.TabIndex = 2;
            this.BtnZoomIn.UseVisualStyleBackColor = true;
            this.BtnZoomIn.Click += new EventHandler(this.BtnZoomIn_Click);
            // 
            // BtnReload
            // 
            this.BtnReload.BackgroundImage = (Image)resources.GetObject("BtnReload.BackgroundImage");
            this.BtnReload.BackgroundImageLayout = ImageLayout.Center;
            this.BtnReload.Cursor = Cursors.Hand;
            this.BtnReload.FlatAppearance.BorderSize = 0;
            this.BtnReload.FlatStyle = FlatStyle.Flat;
            this.BtnReload.Location = new Point(67, 4);
            this.BtnReload.Margin = new Padding(0);
            this.BtnReload.Name = "BtnReload";
            this.BtnReload.Size = new Size(25, 25);
            this.BtnReload.TabIndex = 0;
            this.BtnReload.UseVisualStyleBackColor = true;
            this.BtnReload.Click += new EventHandler(this.BtnReload_Click);
            // 
            // sideBox
            // 
            this.sideBox.Controls.Add(this.BtnUpload);
            this.sideBox.Dock = DockStyle.Right;
            this.sideBox.Location = new Point(761, 0);
            this.sideBox.Name = "sideBox";
            this.sideBox.Size = new Size(233, 34);
            this.sideBox.TabIndex = 4;
            this.sideBox.Visible = false;
            // 
            // browserBox
            // 
            this.browserBox.AutoSize = true;
            this.browserBox.BackColor = SystemColors.Control;
            this.browserBox.BackgroundImageLayout = ImageLayout.Center;
            this.browserBox.Controls.Add(this.BtnDevTools);
            this.browserBox.Controls.Add(this.BtnScript);
            this.browserBox.Dock = DockStyle.Fill;
            this.browserBox.Location = new Point(0, 34);
            this.browserBox.Margin = new Padding(0);
            this.browserBox.Name = "browserBox";
            this.browserBox.Size = new Size(994, 338);
            this.browserBox.TabIndex = 4;
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(994, 372);
            this.Controls.Add(this.browserBox);
            this.Controls.Add(this.uiBox);
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.KeyPreview = true;
            this.MinimumSize = new Size(1010, 39);
            this.Name = "Form1";
            this.Text = "Loading...";
            this.FormClosing += new FormClosingEventHandler(this.Form1_FormClosing);
            this.Load += new EventHandler(this.Form1_Load);
            this.KeyDown += new KeyEventHandler(this.Form1_KeyDown);
            this.uiBox.ResumeLayout(false);
            this.mainBox.ResumeLayout(false);
            this.mainBox.PerformLayout();
            this.sideBox.ResumeLayout(false);
            this.browserBox.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
