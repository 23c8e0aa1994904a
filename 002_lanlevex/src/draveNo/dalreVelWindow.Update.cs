using System;
using System.Threading.Tasks;
using easy.vpn.BO;
using lanlevex.BO;

namespace draveNo
{
    public partial class dalreVelWindow
    {
        /// <summary>
        /// Asks the update server for the latest version off the UI thread and offers it when it is
        /// newer; says nothing when there is none or the server cannot be reached (the checker logs that).
        /// </summary>
        private void CheckForUpdatesAtStart()
        {
            string appVersion = Config.GetAppVersion();
            Task.Run(() =>
            {
                AutoUpdateChecker.VersionInfo version = AutoUpdateChecker.GetLatestVersion(appVersion);
                if (version != null)
                    Dispatcher.BeginInvoke(new Action(() => Misc.DownloadLatest(this, version, false)));
            });
        }
    }
}
