using System;
using System.Windows.Forms;

namespace CefSharp
{
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            // Form1 reads its command line itself.
            Application.Run(new Form1());

            // InitBrowser turns ShutdownOnExit off, so CEF is shut down here once the window has
            // closed, then the cache and the runtime folder are cleaned up.
            Cef.Shutdown();
            CefCachePath.Cleanup();
            AppPaths.CleanupRuntimeDirectory();
        }
    }
}
