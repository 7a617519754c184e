/*
 * Builds the popup life-span handler. A popup with a real target URL is cancelled, and its address
 * is loaded in the opener through BrowserNavigation. A popup with no URL or about:blank is created
 * and hosted in its own form, and that form is closed again when the popup browser is destroyed.
 */
using System;
using System.Windows.Forms;
using CefSharp;
using CefSharp.WinForms;
using CefSharp.WinForms.Handler;
using CefSharp.WinForms.Host;

namespace CefSharp
{
    internal static class PopupLifeSpan
    {
        public static ILifeSpanHandler Create(Form owner)
        {
            return LifeSpanHandler.Create(null)
                .OnBeforePopupCreated(delegate(
                    IWebBrowser wb,
                    IBrowser browser,
                    IFrame frame,
                    string targetUrl,
                    string targetFrameName,
                    WindowOpenDisposition targetDisposition,
                    bool userGesture,
                    IBrowserSettings browserSettings)
                {
                    AppLog.Write(
                        "OnBeforePopupCreated disp=" + targetDisposition + " gesture=" + userGesture
                        + " url=" + targetUrl);

                    // Popup s adresou se otevře ve stejném okně.
                    if (!string.IsNullOrEmpty(targetUrl)
                        && !string.Equals(targetUrl, "about:blank", StringComparison.OrdinalIgnoreCase))
                    {
                        BrowserNavigation.OpenInSameWindow(wb, targetUrl);
                        // Cancel stops the popup browser from being created. The load in the
                        // opener has already been queued or run.
                        return PopupCreation.Cancel;
                    }

                    // Continue lets the popup be created, and it is then hosted in OnPopupCreated
                    // below.
                    return PopupCreation.Continue;
                })
                .OnPopupCreated(delegate(ChromiumHostControl control, string url)
                {
                    // Popup bez adresy se zobrazí v samostatném okně.
                    try
                    {
                        AppLog.Write("OnPopupCreated url=" + url);
                        // Each such popup gets a new 1100 by 850 form, centred on screen, with the
                        // hosting control filling it.
                        Form popupForm = new Form();
                        popupForm.Text = "Přihlášení";
                        popupForm.Width = 1100;
                        popupForm.Height = 850;
                        popupForm.StartPosition = FormStartPosition.CenterScreen;
                        popupForm.ShowInTaskbar = true;
                        control.Dock = DockStyle.Fill;
                        popupForm.Controls.Add(control);
                        // With a live owner the form is shown as an owned window; otherwise it is
                        // shown unowned.
                        if (owner != null && !owner.IsDisposed)
                        {
                            popupForm.Show(owner);
                        }
                        else
                        {
                            popupForm.Show();
                        }
                    }
                    catch (Exception ex)
                    {
                        AppLog.Write("OnPopupCreated - " + ex);
                    }
                })
                .OnPopupDestroyed(delegate(ChromiumHostControl control, IBrowser popupBrowser)
                {
                    try
                    {
                        AppLog.Write("OnPopupDestroyed");
                        // FindForm returns null when the control was never placed in a form, for
                        // example after OnPopupCreated failed. In that case nothing is closed.
                        Form popupForm = control.FindForm();
                        if (popupForm != null && !popupForm.IsDisposed)
                        {
                            // The control is removed first because Close disposes a modeless form
                            // together with its child controls. Removing it leaves the control
                            // itself undisposed.
                            popupForm.Controls.Remove(control);
                            popupForm.Close();
                        }
                    }
                    catch (Exception ex)
                    {
                        AppLog.Write("OnPopupDestroyed - " + ex);
                    }
                })
                .Build();
        }
    }
}
