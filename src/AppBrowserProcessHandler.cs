/*
 * Once the global request context is ready, turns off the credential service, the password manager
 * and leak detection through SetPref. Each outcome is logged. A missing context or any exception
 * is only logged, so startup goes on.
 */
using System;
using CefSharp;
using CefSharp.Handler;

namespace CefSharp
{
    internal class AppBrowserProcessHandler : BrowserProcessHandler
    {
        protected override void OnContextInitialized()
        {
            try
            {
                IRequestContext context = Cef.GetGlobalRequestContext();
                // Without a global context there is nothing to configure, so the handler logs and
                // returns.
                if (context == null)
                {
                    AppLog.Write("OnContextInitialized - RequestContext is null");
                    return;
                }

                SetPref(context, "credentials_enable_service", false);
                SetPref(context, "profile.password_manager_enabled", false);
                SetPref(context, "profile.password_manager_leak_detection", false);
            }
            catch (Exception ex)
            {
                AppLog.Write("OnContextInitialized - " + ex);
            }
        }

        /// <summary>
        /// Vypíná ukládání hesel nastavením předvoleb kontextu.
        /// </summary>
        private static void SetPref(IRequestContext context, string name, object value)
        {
            string error;
            // The result flag and error text are only logged. Each name is set by its own call, so
            // one failed preference does not stop the others.
            bool ok = context.SetPreference(name, value, out error);
            AppLog.Write("SetPreference " + name + " ok=" + ok + (string.IsNullOrEmpty(error) ? "" : " error=" + error));
        }
    }
}
