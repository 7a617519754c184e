using CefSharp;
using CefSharp.Handler;

namespace CefSharp
{
    /// <summary>
    /// Dialog beforeunload se potvrdí automaticky, takže odchod ze stránky proběhne bez dotazu.
    /// </summary>
    internal class AppJsDialogHandler : JsDialogHandler
    {
        protected override bool OnBeforeUnloadDialog(IWebBrowser chromiumWebBrowser, IBrowser browser, string messageText, bool isReload, IJsDialogCallback callback)
        {
            AppLog.Write("OnBeforeUnloadDialog reload=" + isReload + " " + messageText);
            // Continue(true) confirms leaving, and returning true marks the dialog as handled, so
            // none is shown. This applies to reloads too.
            callback.Continue(true);
            return true;
        }
    }
}
