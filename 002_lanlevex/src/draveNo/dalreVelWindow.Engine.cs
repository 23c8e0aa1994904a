using System;
using System.Linq;
using ant.download;
using ant.download.api;
using easy.vpn.BO;
using lanlevex.BO;
using ninja;

namespace draveNo
{
    /// <summary>
    /// The main window and the download engine: the engine starts with the window, its events come
    /// back on the UI thread, the toolbar starts and stops the queue chosen beside its buttons, and
    /// closing saves the list.
    /// </summary>
    public partial class dalreVelWindow
    {
        partial void StartEngine()
        {
            AntDownloadManager manager = AntDownloadManager.Instance;
            manager.OnListUpdated += Engine_OnListUpdated;
            manager.OnProgress += Engine_OnDownloadChanged;
            manager.OnDownloadCompleted += Engine_OnDownloadChanged;
            manager.OnDownloadError += Engine_OnDownloadChanged;
            manager.OnChecksumFailed += Engine_OnChecksumFailed;
            manager.OnShutdownRequested += Engine_OnShutdownRequested;
            manager.OnExitRequested += Engine_OnExitRequested;

            // The main queue (empty Guid) stays as the toolbar left it last time.
            if (!Config.GetQueueRunning())
                manager.StopQueue(string.Empty);

            UpdateDownloadList(true);
        }

        partial void StopEngine()
        {
            AntDownloadManager manager = AntDownloadManager.Instance;
            manager.OnListUpdated -= Engine_OnListUpdated;
            manager.OnProgress -= Engine_OnDownloadChanged;
            manager.OnDownloadCompleted -= Engine_OnDownloadChanged;
            manager.OnDownloadError -= Engine_OnDownloadChanged;
            manager.OnChecksumFailed -= Engine_OnChecksumFailed;
            manager.OnShutdownRequested -= Engine_OnShutdownRequested;
            manager.OnExitRequested -= Engine_OnExitRequested;
            manager.Dispose();
        }

        /// <summary>The queue chosen beside the buttons, or every queue for its "all" row.</summary>
        partial void StartQueue(bool start)
        {
            string chosen = QueueSelector.SelectedGuid ?? string.Empty;
            foreach (AntQueueInfo queue in AntDownloadManager.Instance.ListQueues().Where(q => QueueSelector.IsAllSelected || q.Guid == chosen))
            {
                if (start)
                    AntDownloadManager.Instance.StartQueue(queue.Guid);
                else
                    AntDownloadManager.Instance.StopQueue(queue.Guid);
            }

            // The main queue's state is kept for the next start.
            if (QueueSelector.IsAllSelected || chosen.Length == 0)
                Config.SetQueueRunning(start);
        }

        partial void RemoveQueue(string guid)
        {
            AntDownloadManager.Instance.DeleteQueue(guid);
        }

        private void Engine_OnListUpdated(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() => UpdateDownloadList(true)));
        }

        private void Engine_OnDownloadChanged(object sender, AntDownloadManager.DownloadEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() => RefreshEntry(e.Entry)));
        }

        /// <summary>A finished file whose checksum does not match (setting Ask): restarted if the user says yes.</summary>
        private void Engine_OnChecksumFailed(object sender, AntDownloadManager.DownloadEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (Misc.ShowConfirm(LanguageEngine.GetInstance().TranslationByKey("Message_Confirm"), e.Entry.Error + "\n\n" + LanguageEngine.GetInstance().TranslationByKey("Menu_ConfirmRestart"), AntConfirmWindow.AntConfirmMode.YesNo, this))
                    AntDownloadManager.Instance.Restart(e.Guid);
            }));
        }

        /// <summary>A finished queue asks to turn the computer off: the warning counts down first.</summary>
        private void Engine_OnShutdownRequested(object sender, AntDownloadManager.ShutdownRequestEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() => ShowShutdownWarning(e.ShutdownType, e.Force)));
        }

        private void Engine_OnExitRequested(object sender, AntDownloadManager.QueueEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(Close));
        }

        /// <summary>Updates the list row of one download.</summary>
        partial void RefreshEntry(AntDownloadEntry entry);

        /// <summary>Shows ShutdownSystemWarningWindow, which shuts down when its countdown ends.</summary>
        partial void ShowShutdownWarning(SystemShutdownType type, bool force);
    }
}
