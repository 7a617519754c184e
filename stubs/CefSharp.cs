// Plain stand-in for CefSharp and Chromium, which can't be had on this platform. There is no page
// and no script engine: what the program asks of the browser is written to standard output, one
// line a request, starting with "[cef]".
//
// ChromiumWebBrowser loads its start address once its handle exists. A navigation (the start
// address, LoadUrl, Reload, or the page's own) asks RequestHandler.OnBeforeBrowse with the main
// frame; unless that cancels it, FrameLoadStart, AddressChanged and FrameLoadEnd are raised for
// the main frame on the UI thread.
//
// Whoever runs the program plays the page on standard input, one event a line, each handed to the
// program on the UI thread where Chromium would, with a line on standard output of what came back:
//   navigate URL [METHOD]    the page navigates the main frame (METHOD is GET where not given)
//   open URL DISPOSITION     a link asks for a new tab or window (OnOpenUrlFromTab); where the
//                            handler returns false, the stand-in navigates there itself
//   popup [URL]              window.open: the life span handler's OnBeforePopupCreated, and on
//                            Continue a ChromiumHostControl handed to OnPopupCreated
//   popup-close              that popup's browser closes: OnPopupDestroyed
//   crash                    the render process ends: OnRenderProcessTerminated
//   beforeunload TEXT        OnBeforeUnloadDialog
//   focus SOURCE             OnSetFocus with that CefFocusSource
//   download URL NAME        the download handler's OnBeforeDownload
//   loaderror CODE URL TEXT  the LoadError event
//   answer [TEXT]            the page's answer to the next EvaluateScriptAsync (Success true, Result
//                            TEXT); with none queued, EvaluateScriptAsync answers Success false
// At end of input nothing more happens.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using CefSharp.Enums;
using CefSharp.WinForms.Handler;
using CefSharp.WinForms.Host;

namespace CefSharp.Enums
{
    public enum ResultCode
    {
        NormalExit = 0
    }
}

namespace CefSharp
{
    public enum CefRuntimeStyle { Default, Chrome }

    public enum LogSeverity { Default, Info }

    public enum CefFocusSource { FocusSourceNavigation, FocusSourceSystem }

    public enum CefTerminationStatus { AbnormalTermination, ProcessWasKilled, ProcessCrashed, OutOfMemory }

    public enum CefErrorCode { None = 0, Failed = -2, Aborted = -3, NameNotResolved = -105 }

    public enum WindowOpenDisposition
    {
        CurrentTab, NewForegroundTab, NewBackgroundTab, NewPopup, NewWindow, SaveToDisk
    }

    public static class CefSharpSettings
    {
        public static CefRuntimeStyle RuntimeStyle { get; set; }
        public static bool ShutdownOnExit { get; set; }
    }

    public class CefSettings
    {
        public CefSettings()
        {
            CefCommandLineArgs = new Dictionary<string, string>();
        }

        public string Locale { get; set; }
        public string AcceptLanguageList { get; set; }
        public LogSeverity LogSeverity { get; set; }
        public string LogFile { get; set; }
        public string CachePath { get; set; }
        public string RootCachePath { get; set; }
        public IDictionary<string, string> CefCommandLineArgs { get; private set; }

        public void DisableGpuAcceleration()
        {
            CefCommandLineArgs["disable-gpu"] = "1";
        }
    }

    public static class Cef
    {
        private static readonly RequestContext GlobalContext = new RequestContext();

        internal static void Log(string line)
        {
            Console.WriteLine("[cef] " + line);
        }

        /// <summary>
        /// This stub always returns true and calls OnContextInitialized synchronously on the
        /// caller's thread before returning. CefSharp can fail here and return false, and it calls
        /// OnContextInitialized on the CEF UI thread.
        /// </summary>
        public static bool Initialize(CefSettings settings, bool performDependencyCheck, IBrowserProcessHandler browserProcessHandler)
        {
            Log("Initialize cache=" + settings.CachePath + " locale=" + settings.Locale);
            if (browserProcessHandler != null)
            {
                browserProcessHandler.OnContextInitialized();
            }
            return true;
        }

        public static IRequestContext GetGlobalRequestContext()
        {
            return GlobalContext;
        }

        public static ResultCode GetExitCode()
        {
            return ResultCode.NormalExit;
        }

        /// <summary>
        /// This stub only logs; CefSharp's Shutdown tears CEF down.
        /// </summary>
        public static void Shutdown()
        {
            Log("Shutdown");
        }
    }

    public interface IRequestContext
    {
        bool SetPreference(string name, object value, out string error);
    }

    internal class RequestContext : IRequestContext
    {
        private readonly Dictionary<string, object> preferences = new Dictionary<string, object>();

        /// <summary>
        /// This stub stores any name and value, and it always returns true with no error.
        /// CefSharp's SetPreference must run on the CEF UI thread and can fail, giving an error
        /// text, for a name it does not know or a value of the wrong type.
        /// </summary>
        public bool SetPreference(string name, object value, out string error)
        {
            preferences[name] = value;
            error = null;
            return true;
        }
    }

    public interface IWebBrowser
    {
        bool IsDisposed { get; }
        void LoadUrl(string url);
        void Reload();
    }

    public interface IBrowser
    {
    }

    public interface IBrowserSettings
    {
    }

    public interface IFrame
    {
        bool IsValid { get; }
        bool IsMain { get; }
        void ExecuteJavaScriptAsync(string code);
    }

    public interface IRequest
    {
        string Url { get; }
        string Method { get; }
    }

    internal class Browser : IBrowser, IBrowserSettings
    {
    }

    internal class Frame : IFrame
    {
        /// <summary>
        /// Fixed to true here, because this stub has only one frame, the main one, and it never
        /// becomes invalid. In CefSharp a frame turns invalid once its browser is gone, and
        /// subframes answer IsMain false.
        /// </summary>
        public bool IsValid { get { return true; } }
        public bool IsMain { get { return true; } }
        public string Url { get; set; }

        public void ExecuteJavaScriptAsync(string code)
        {
            // This stub only logs the code; nothing runs.
            Cef.Log("main frame ExecuteJavaScriptAsync " + code);
        }
    }

    internal class Request : IRequest
    {
        public string Url { get; set; }
        public string Method { get; set; }
    }

    public class JavascriptResponse
    {
        public bool Success { get; set; }
        public object Result { get; set; }
    }

    public class DownloadItem
    {
        public string Url { get; set; }
        public string SuggestedFileName { get; set; }
    }

    public interface IJsDialogCallback
    {
        void Continue(bool success);
    }

    public interface IBeforeDownloadCallback
    {
        void Continue(string downloadPath, bool showDialog);
    }

    /// <summary>
    /// Both Continue methods only log in this stub: no file is saved and no dialog is closed.
    /// CefSharp's callbacks carry on with the download or answer the dialog.
    /// </summary>
    internal class Callback : IJsDialogCallback, IBeforeDownloadCallback
    {
        public void Continue(bool success)
        {
            Cef.Log("dialog continue=" + success);
        }

        public void Continue(string downloadPath, bool showDialog)
        {
            Cef.Log("download path=" + downloadPath + " showDialog=" + showDialog);
        }
    }

    public interface IBrowserProcessHandler
    {
        void OnContextInitialized();
    }

    public interface IRequestHandler
    {
        bool OnBeforeBrowse(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool isRedirect);
        bool OnOpenUrlFromTab(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, string targetUrl, WindowOpenDisposition targetDisposition, bool userGesture);
        void OnRenderProcessTerminated(IWebBrowser chromiumWebBrowser, IBrowser browser, CefTerminationStatus status, int errorCode, string errorMessage);
    }

    public interface IFocusHandler
    {
        bool OnSetFocus(IWebBrowser chromiumWebBrowser, IBrowser browser, CefFocusSource source);
    }

    public interface IJsDialogHandler
    {
        bool OnBeforeUnloadDialog(IWebBrowser chromiumWebBrowser, IBrowser browser, string messageText, bool isReload, IJsDialogCallback callback);
    }

    public interface IDownloadHandler
    {
        bool OnBeforeDownload(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IBeforeDownloadCallback callback);
    }

    public interface ILifeSpanHandler
    {
        PopupCreation OnBeforePopup(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, string targetUrl, string targetFrameName, WindowOpenDisposition targetDisposition, bool userGesture, IBrowserSettings browserSettings);
        void OnPopupCreated(ChromiumHostControl control, string url);
        void OnPopupDestroyed(ChromiumHostControl control, IBrowser browser);
    }

    public class AddressChangedEventArgs : EventArgs
    {
        public string Address { get; set; }
    }

    public class FrameLoadStartEventArgs : EventArgs
    {
        public IFrame Frame { get; set; }
        public string Url { get; set; }
    }

    public class FrameLoadEndEventArgs : EventArgs
    {
        public IFrame Frame { get; set; }
        public string Url { get; set; }
    }

    public class LoadErrorEventArgs : EventArgs
    {
        public IFrame Frame { get; set; }
        public CefErrorCode ErrorCode { get; set; }
        public string ErrorText { get; set; }
        public string FailedUrl { get; set; }
    }
}

namespace CefSharp.Handler
{
    public class BrowserProcessHandler : IBrowserProcessHandler
    {
        void IBrowserProcessHandler.OnContextInitialized()
        {
            OnContextInitialized();
        }

        protected virtual void OnContextInitialized()
        {
        }
    }

    public class RequestHandler : IRequestHandler
    {
        bool IRequestHandler.OnBeforeBrowse(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool isRedirect)
        {
            return OnBeforeBrowse(chromiumWebBrowser, browser, frame, request, userGesture, isRedirect);
        }

        bool IRequestHandler.OnOpenUrlFromTab(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, string targetUrl, WindowOpenDisposition targetDisposition, bool userGesture)
        {
            return OnOpenUrlFromTab(chromiumWebBrowser, browser, frame, targetUrl, targetDisposition, userGesture);
        }

        void IRequestHandler.OnRenderProcessTerminated(IWebBrowser chromiumWebBrowser, IBrowser browser, CefTerminationStatus status, int errorCode, string errorMessage)
        {
            OnRenderProcessTerminated(chromiumWebBrowser, browser, status, errorCode, errorMessage);
        }

        protected virtual bool OnBeforeBrowse(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool isRedirect)
        {
            return false;
        }

        protected virtual bool OnOpenUrlFromTab(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, string targetUrl, WindowOpenDisposition targetDisposition, bool userGesture)
        {
            return false;
        }

        protected virtual void OnRenderProcessTerminated(IWebBrowser chromiumWebBrowser, IBrowser browser, CefTerminationStatus status, int errorCode, string errorMessage)
        {
        }
    }

    public class FocusHandler : IFocusHandler
    {
        bool IFocusHandler.OnSetFocus(IWebBrowser chromiumWebBrowser, IBrowser browser, CefFocusSource source)
        {
            return OnSetFocus(chromiumWebBrowser, browser, source);
        }

        protected virtual bool OnSetFocus(IWebBrowser chromiumWebBrowser, IBrowser browser, CefFocusSource source)
        {
            return false;
        }
    }

    public class JsDialogHandler : IJsDialogHandler
    {
        bool IJsDialogHandler.OnBeforeUnloadDialog(IWebBrowser chromiumWebBrowser, IBrowser browser, string messageText, bool isReload, IJsDialogCallback callback)
        {
            return OnBeforeUnloadDialog(chromiumWebBrowser, browser, messageText, isReload, callback);
        }

        protected virtual bool OnBeforeUnloadDialog(IWebBrowser chromiumWebBrowser, IBrowser browser, string messageText, bool isReload, IJsDialogCallback callback)
        {
            return false;
        }
    }

    public class DownloadHandler : IDownloadHandler
    {
        bool IDownloadHandler.OnBeforeDownload(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IBeforeDownloadCallback callback)
        {
            return OnBeforeDownload(chromiumWebBrowser, browser, downloadItem, callback);
        }

        protected virtual bool OnBeforeDownload(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IBeforeDownloadCallback callback)
        {
            return false;
        }
    }
}

namespace CefSharp.WinForms.Host
{
    public class ChromiumHostControl : Control
    {
    }
}

namespace CefSharp.WinForms.Handler
{
    public enum PopupCreation { Continue, Cancel }

    public delegate PopupCreation OnBeforePopupCreatedDelegate(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, string targetUrl, string targetFrameName, WindowOpenDisposition targetDisposition, bool userGesture, IBrowserSettings browserSettings);

    public delegate void OnPopupCreatedDelegate(ChromiumHostControl control, string url);

    public delegate void OnPopupDestroyedDelegate(ChromiumHostControl control, IBrowser browser);

    /// <summary>
    /// Keeps the three delegates; the stand-in browser makes the popup's host control itself.
    /// </summary>
    public class LifeSpanHandler : ILifeSpanHandler
    {
        private OnBeforePopupCreatedDelegate beforePopupCreated;
        private OnPopupCreatedDelegate popupCreated;
        private OnPopupDestroyedDelegate popupDestroyed;

        /// <summary>
        /// The argument is ignored in this stub; CefSharp calls it to make each popup's host
        /// control.
        /// </summary>
        public static LifeSpanHandler Create(Func<ChromiumHostControl> chromiumHostControlCreatedDelegate)
        {
            return new LifeSpanHandler();
        }

        public LifeSpanHandler OnBeforePopupCreated(OnBeforePopupCreatedDelegate handler)
        {
            beforePopupCreated = handler;
            return this;
        }

        public LifeSpanHandler OnPopupCreated(OnPopupCreatedDelegate handler)
        {
            popupCreated = handler;
            return this;
        }

        public LifeSpanHandler OnPopupDestroyed(OnPopupDestroyedDelegate handler)
        {
            popupDestroyed = handler;
            return this;
        }

        public ILifeSpanHandler Build()
        {
            return this;
        }

        PopupCreation ILifeSpanHandler.OnBeforePopup(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, string targetUrl, string targetFrameName, WindowOpenDisposition targetDisposition, bool userGesture, IBrowserSettings browserSettings)
        {
            return beforePopupCreated == null
                ? PopupCreation.Continue
                : beforePopupCreated(chromiumWebBrowser, browser, frame, targetUrl, targetFrameName, targetDisposition, userGesture, browserSettings);
        }

        void ILifeSpanHandler.OnPopupCreated(ChromiumHostControl control, string url)
        {
            if (popupCreated != null)
            {
                popupCreated(control, url);
            }
        }

        void ILifeSpanHandler.OnPopupDestroyed(ChromiumHostControl control, IBrowser browser)
        {
            if (popupDestroyed != null)
            {
                popupDestroyed(control, browser);
            }
        }
    }
}

namespace CefSharp.WinForms
{
    public class ChromiumWebBrowser : Control, IWebBrowser
    {
        private readonly Browser browserObject = new Browser();
        private readonly Frame mainFrame = new Frame();
        private readonly ConcurrentQueue<string> answers = new ConcurrentQueue<string>();
        private readonly ManualResetEvent handleReady = new ManualResetEvent(false);
        private string startAddress;
        private ChromiumHostControl popup;

        public ChromiumWebBrowser(string address)
        {
            startAddress = address;
            // Answers are queued as soon as they are read, so that those given before the start
            // address loads are there for the scripts it runs.
            Thread reader = new Thread(ReadPageEvents);
            reader.IsBackground = true;
            reader.Start();
        }

        public IRequestHandler RequestHandler { get; set; }
        public ILifeSpanHandler LifeSpanHandler { get; set; }
        public IFocusHandler FocusHandler { get; set; }
        public IJsDialogHandler JsDialogHandler { get; set; }
        public IDownloadHandler DownloadHandler { get; set; }

        public event EventHandler<AddressChangedEventArgs> AddressChanged;
        public event EventHandler<LoadErrorEventArgs> LoadError;
        public event EventHandler<FrameLoadStartEventArgs> FrameLoadStart;
        public event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (startAddress != null)
            {
                // Chromium starts asynchronously: the start address loads once the caller is done.
                string url = startAddress;
                startAddress = null;
                BeginInvoke((Action)(() => Navigate(url, "GET")));
            }
            handleReady.Set();
        }

        public void LoadUrl(string url)
        {
            Navigate(url, "GET");
        }

        public void Reload()
        {
            Cef.Log("Reload");
            if (mainFrame.Url != null)
            {
                Navigate(mainFrame.Url, "GET");
            }
        }

        /// <summary>
        /// Back, Forward, Print, ShowDevTools, SetZoomLevel and ExecuteScriptAsync only log in this
        /// stub; CefSharp carries them out in the browser.
        /// </summary>
        public void Back()
        {
            Cef.Log("Back");
        }

        public void Forward()
        {
            Cef.Log("Forward");
        }

        public void Print()
        {
            Cef.Log("Print");
        }

        public void ShowDevTools()
        {
            Cef.Log("ShowDevTools");
        }

        public void SetZoomLevel(double zoomLevel)
        {
            Cef.Log("SetZoomLevel " + zoomLevel.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        public void ExecuteScriptAsync(string script)
        {
            Cef.Log("ExecuteScriptAsync " + script);
        }

        /// <summary>
        /// This stub returns a task that has already finished. CefSharp completes the task only
        /// once the renderer has run the script.
        /// </summary>
        public Task<JavascriptResponse> EvaluateScriptAsync(string script)
        {
            Cef.Log("EvaluateScriptAsync " + script);
            string answer;
            JavascriptResponse response = new JavascriptResponse();
            if (answers.TryDequeue(out answer))
            {
                response.Success = true;
                response.Result = answer;
                Cef.Log("answered " + answer);
            }
            else
            {
                Cef.Log("answered Success=False");
            }
            return Task.FromResult(response);
        }

        /// <summary>
        /// In CefSharp, LoadUrl returns at once and the load events come later on CEF threads.
        /// Here, OnBeforeBrowse and all three events run synchronously inside the call on the UI
        /// thread, reached through a blocking Invoke from other threads. So a handler that calls
        /// LoadUrl or Reload re-enters this method before the current navigation finishes.
        /// </summary>
        private void Navigate(string url, string method)
        {
            if (InvokeRequired)
            {
                Invoke((Action)(() => Navigate(url, method)));
                return;
            }

            Cef.Log("navigate " + method + " " + url);
            Request request = new Request { Url = url, Method = method };
            // This stub always passes userGesture and isRedirect as false.
            if (RequestHandler != null && RequestHandler.OnBeforeBrowse(this, browserObject, mainFrame, request, false, false))
            {
                Cef.Log("navigation cancelled " + url);
                return;
            }

            mainFrame.Url = url;
            Raise(FrameLoadStart, new FrameLoadStartEventArgs { Frame = mainFrame, Url = url });
            Raise(AddressChanged, new AddressChangedEventArgs { Address = url });
            Raise(FrameLoadEnd, new FrameLoadEndEventArgs { Frame = mainFrame, Url = url });
            Cef.Log("loaded " + url);
        }

        private void Raise<T>(EventHandler<T> handler, T args)
        {
            if (handler != null)
            {
                handler(this, args);
            }
        }

        private void ReadPageEvents()
        {
            try
            {
                string line;
                while ((line = Console.In.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (line == "answer" || line.StartsWith("answer "))
                    {
                        answers.Enqueue(line.Substring(6).Trim());
                    }
                    else if (line.Length > 0)
                    {
                        handleReady.WaitOne();
                        string pageEvent = line;
                        BeginInvoke((Action)(() => HandlePageEvent(pageEvent)));
                    }
                }
            }
            catch (Exception ex)
            {
                // The window has closed, or there is no standard input.
                Cef.Log("page events end: " + ex.Message);
            }
        }

        private void HandlePageEvent(string line)
        {
            string[] words = line.Split(new[] { ' ' }, 4, StringSplitOptions.RemoveEmptyEntries);
            string rest = line.Substring(words[0].Length).Trim();
            try
            {
                // Where the handler property a case uses is null, that case throws here and the
                // catch logs it as failed. CefSharp instead falls back to its default behaviour
                // when no handler is set.
                switch (words[0])
                {
                    case "navigate":
                        Navigate(words[1], words.Length > 2 ? words[2] : "GET");
                        break;
                    case "open":
                        WindowOpenDisposition disposition = (WindowOpenDisposition)Enum.Parse(typeof(WindowOpenDisposition), words[2]);
                        bool handled = RequestHandler.OnOpenUrlFromTab(this, browserObject, mainFrame, words[1], disposition, true);
                        Cef.Log("open handled=" + handled);
                        if (!handled)
                        {
                            Navigate(words[1], "GET");
                        }
                        break;
                    case "popup":
                        string popupUrl = words.Length > 1 ? words[1] : "";
                        PopupCreation creation = LifeSpanHandler.OnBeforePopup(this, browserObject, mainFrame, popupUrl, "", WindowOpenDisposition.NewPopup, true, browserObject);
                        Cef.Log("popup " + creation);
                        if (creation == PopupCreation.Continue)
                        {
                            popup = new ChromiumHostControl();
                            LifeSpanHandler.OnPopupCreated(popup, popupUrl);
                            Form window = popup.FindForm();
                            Cef.Log("popup created, window " + (window != null && window.Visible ? "'" + window.Text + "' open" : "none"));
                        }
                        break;
                    case "popup-close":
                        if (popup != null)
                        {
                            LifeSpanHandler.OnPopupDestroyed(popup, new Browser());
                            Cef.Log("popup destroyed, window open=" + (popup.FindForm() != null && popup.FindForm().Visible));
                            popup = null;
                        }
                        break;
                    case "crash":
                        RequestHandler.OnRenderProcessTerminated(this, browserObject, CefTerminationStatus.ProcessCrashed, 1, "render process crashed");
                        break;
                    case "beforeunload":
                        Cef.Log("beforeunload handled=" + JsDialogHandler.OnBeforeUnloadDialog(this, browserObject, rest, false, new Callback()));
                        break;
                    case "focus":
                        CefFocusSource source = (CefFocusSource)Enum.Parse(typeof(CefFocusSource), words[1]);
                        Cef.Log("focus cancelled=" + FocusHandler.OnSetFocus(this, browserObject, source));
                        break;
                    case "download":
                        DownloadItem item = new DownloadItem { Url = words[1], SuggestedFileName = words[2] };
                        Cef.Log("download handled=" + DownloadHandler.OnBeforeDownload(this, browserObject, item, new Callback()));
                        break;
                    case "loaderror":
                        LoadErrorEventArgs error = new LoadErrorEventArgs
                        {
                            Frame = mainFrame,
                            ErrorCode = (CefErrorCode)int.Parse(words[1]),
                            FailedUrl = words[2],
                            ErrorText = words.Length > 3 ? words[3] : ""
                        };
                        Raise(LoadError, error);
                        Cef.Log("loaderror " + error.ErrorCode + " " + error.FailedUrl);
                        break;
                    default:
                        Cef.Log("unknown page event: " + line);
                        break;
                }
            }
            catch (Exception ex)
            {
                Cef.Log("page event " + words[0] + " failed: " + ex.Message);
            }
        }
    }
}
