using CefSharp;
using CefSharp.Handler;

namespace CefSharp
{
    /// <summary>
    /// Zaměření vyvolané navigací se zruší, systémové zaměření projde.
    /// </summary>
    internal class AppFocusHandler : FocusHandler
    {
        protected override bool OnSetFocus(IWebBrowser chromiumWebBrowser, IBrowser browser, CefFocusSource source)
        {
            AppLog.Write("OnSetFocus source=" + source);
            // Returning true cancels the focus change, so only focus with source FocusSourceSystem
            // is taken.
            return source != CefFocusSource.FocusSourceSystem;
        }
    }
}
