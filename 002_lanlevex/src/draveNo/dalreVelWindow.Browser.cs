using System;
using System.IO;
using ant.download.BO.enums;
using easy.vpn.BO;
using lanlevex.api;
using lanlevex.BO;

namespace draveNo
{
    /// <summary>
    /// Downloads that the browser add-ons post to the local server (AddDownloadMonitorServer). The
    /// window decides by the settings whether it takes each link (add screen, quick add or verify)
    /// or leaves the download to the browser (Response.Success = false).
    /// </summary>
    public partial class dalreVelWindow
    {
        partial void StartBrowserMonitor()
        {
            AddDownloadMonitorServer.OnAddDownload += Monitor_OnAddDownload;
            AddDownloadMonitorServer.StartAll();
        }

        partial void StopBrowserMonitor()
        {
            AddDownloadMonitorServer.OnAddDownload -= Monitor_OnAddDownload;
            AddDownloadMonitorServer.StopAll();
        }

        /// <summary>
        /// Raised on the server's thread, which answers the browser with e.Response once this
        /// returns; the decision (and the key state it reads) is made on the UI thread.
        /// </summary>
        private void Monitor_OnAddDownload(object sender, AddDownloadMonitorEventArgs e)
        {
            Dispatcher.Invoke(new Action(() => TakeBrowserDownload(e)));
        }

        private void TakeBrowserDownload(AddDownloadMonitorEventArgs e)
        {
            // The force keys, or a download the user sent on purpose, take it whatever the
            // browser, ignore lists and disable keys say. "All browsers" takes every browser's.
            bool force = e.Request.UserInitiated || KeysPressed(Config.GetForceDNKeys());
            if (!force && (!(Config.GetAllBrowsersEnabled() || Config.IsBrowserEnabled(e.Browser)) || KeysPressed(Config.GetDisableDNKeys())))
            {
                e.Response.Success = false;
                return;
            }

            bool quickAdd = Config.GetDefaultAddDownloadAction() == DefaultAddDownloadMode.QuickAdd;
            if (KeysPressed(Config.GetReverseDefaultDownloadActionKeys()))
                quickAdd = !quickAdd;

            bool taken = false;
            foreach (AddDownloadRequest.LinkEntry link in e.Request.links ?? new AddDownloadRequest.LinkEntry[0])
            {
                if (!force && IsIgnored(link))
                    continue;

                ShowAddDownload(link.url, link.HeadersToDictionary(), quickAdd, link.filename, link.referer, link.options, false, false);
                taken = true;
            }

            e.Response.Success = taken;
        }

        /// <summary>An enabled selector with its keys held; one with no key ticked is not pressed.</summary>
        private static bool KeysPressed(KeyPressConfig keys)
        {
            return keys != null && keys.Enabled && keys.Keys.Count > 0 && KeyPressManager.IsPressed(keys);
        }

        /// <summary>A link whose site or file extension is on the settings' ignore lists stays with the browser.</summary>
        private static bool IsIgnored(AddDownloadRequest.LinkEntry link)
        {
            Uri uri;
            if (!Uri.TryCreate(link.url, UriKind.Absolute, out uri))
                return false;

            string extension = Path.GetExtension(string.IsNullOrEmpty(link.filename) ? uri.AbsolutePath : link.filename).TrimStart('.');
            return Misc.InList(Config.GetMonitorIgnoreWebsites(), site => Misc.IsSubDomain(uri.Host, site))
                || Misc.InList(Config.GetMonitorIgnoreExtensions(), ext => Misc.MatchesKeyword(extension, ext));
        }
    }
}
