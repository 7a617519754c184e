/*
 * Loads a URL in an existing browser control after passing it through IsdsUrl.Rewrite. The load is
 * marshalled to the control's UI thread when the control has a window handle.
 */
using System;
using System.Windows.Forms;
using CefSharp;

namespace CefSharp
{
    internal static class BrowserNavigation
    {
        /// <summary>
        /// Načte upravenou adresu ve stejném prohlížeči; je-li to možné, přes BeginInvoke na vlákně UI.
        /// </summary>
        public static void OpenInSameWindow(IWebBrowser chromiumWebBrowser, string url)
        {
            if (chromiumWebBrowser == null || string.IsNullOrEmpty(url))
            {
                return;
            }

            // Rewriting here as well covers callers that pass the raw target of a tab or popup.
            url = IsdsUrl.Rewrite(url);

            Control control = chromiumWebBrowser as Control;
            System.Action action = delegate()
            {
                try
                {
                    if (!chromiumWebBrowser.IsDisposed)
                    {
                        chromiumWebBrowser.LoadUrl(url);
                    }
                }
                catch (Exception ex)
                {
                    AppLog.Write("OpenInSameWindow - " + ex);
                }
            };

            // BeginInvoke queues the load and returns at once. Without a handle, the load runs
            // synchronously on the calling thread.
            if (control != null && control.IsHandleCreated)
            {
                control.BeginInvoke(action);
            }
            else
            {
                action();
            }
        }
    }
}
