/*
 * Keeps browsing in one window. Main-frame GET navigations are passed through IsdsUrl.Rewrite, tab
 * and window openings are loaded in place through BrowserNavigation, and a terminated renderer
 * triggers a reload. Exceptions in these callbacks are logged, and the default result is returned.
 */
using System;
using CefSharp;
using CefSharp.Handler;

namespace CefSharp
{
    /// <summary>
    /// Přepisuje navigaci na adresy ISDS a odkazy do nových oken otevírá ve stejném okně.
    /// Po pádu render procesu stránku znovu načte.
    /// </summary>
    internal class AppRequestHandler : RequestHandler
    {
        protected override bool OnBeforeBrowse(
            IWebBrowser chromiumWebBrowser,
            IBrowser browser,
            IFrame frame,
            IRequest request,
            bool userGesture,
            bool isRedirect)
        {
            try
            {
                // Only a valid main frame is considered. Subframes, and requests that
                // CanRewriteBrowse refuses (non-GET, not absolute, ATS or form paths), continue
                // unchanged.
                if (frame != null && frame.IsValid && frame.IsMain
                    && request != null
                    && IsdsUrl.CanRewriteBrowse(request.Method, request.Url))
                {
                    string rewritten = IsdsUrl.Rewrite(request.Url);
                    // Only a changed URL cancels this navigation and starts a new one. Loading an
                    // unchanged URL would arrive here again with the same outcome.
                    if (!string.Equals(rewritten, request.Url, StringComparison.Ordinal))
                    {
                        AppLog.Write("OnBeforeBrowse rewrite " + request.Method + " " + request.Url + " -> " + rewritten);
                        BrowserNavigation.OpenInSameWindow(chromiumWebBrowser, rewritten);
                        // True cancels the original navigation. The rewritten URL is loaded by the
                        // separate call above.
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                AppLog.Write("OnBeforeBrowse - " + ex);
            }

            return false;
        }

        protected override bool OnOpenUrlFromTab(
            IWebBrowser chromiumWebBrowser,
            IBrowser browser,
            IFrame frame,
            string targetUrl,
            WindowOpenDisposition targetDisposition,
            bool userGesture)
        {
            AppLog.Write("OnOpenUrlFromTab disposition=" + targetDisposition + " url=" + targetUrl);

            // Uložení na disk se jen zruší, nové karty a okna se otevřou ve stejném okně.
            if (targetDisposition == WindowOpenDisposition.NewForegroundTab
                || targetDisposition == WindowOpenDisposition.NewBackgroundTab
                || targetDisposition == WindowOpenDisposition.NewPopup
                || targetDisposition == WindowOpenDisposition.NewWindow
                || targetDisposition == WindowOpenDisposition.SaveToDisk)
            {
                if (targetDisposition != WindowOpenDisposition.SaveToDisk)
                {
                    BrowserNavigation.OpenInSameWindow(chromiumWebBrowser, targetUrl);
                }

                return true;
            }

            // Other dispositions, such as the current tab, are left for CEF to handle by returning
            // false.
            return false;
        }

        protected override void OnRenderProcessTerminated(
            IWebBrowser chromiumWebBrowser,
            IBrowser browser,
            CefTerminationStatus status,
            int errorCode,
            string errorMessage)
        {
            AppLog.Write("RenderProcessTerminated status=" + status + " errorCode=" + errorCode + " message=" + errorMessage);

            try
            {
                // The reload targets the same control. A null or disposed browser is skipped, and
                // a reload failure is only logged.
                if (chromiumWebBrowser != null && !chromiumWebBrowser.IsDisposed)
                {
                    chromiumWebBrowser.Reload();
                }
            }
            catch (Exception ex)
            {
                AppLog.Write("RenderProcessTerminated reload - " + ex);
            }
        }
    }
}
