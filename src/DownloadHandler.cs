using CefSharp;

namespace CefSharp
{
    /// <summary>
    /// Stahování pokračuje pod navrženým názvem souboru a s dialogem pro uložení.
    /// </summary>
    internal class DownloadHandler : CefSharp.Handler.DownloadHandler
    {
        protected override bool OnBeforeDownload(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IBeforeDownloadCallback callback)
        {
            AppLog.Write("OnBeforeDownload url=" + downloadItem.Url + " name=" + downloadItem.SuggestedFileName);
            callback.Continue(downloadItem.SuggestedFileName, true);
            return true;
        }
    }
}
