using ant.download;
using ant.download.api;
using easy.vpn.BO;
using lanlevex;
using lanlevex.BO;
using ninja;

namespace draveNo
{
    /// <summary>
    /// The queue and save-location editors, the shutdown warning and the welcome screen.
    /// </summary>
    public partial class dalreVelWindow
    {
        partial void OpenQueueEditor(AntQueueInfo queue)
        {
            EditQueueWindow editor = new EditQueueWindow { Owner = this };
            editor.Details.Load(queue);
            editor.ShowDialog();

            UpdateDownloadList(true);
            BackToReturnWindow();
        }

        /// <summary>The queue picker beside Start/Stop adds, edits and deletes queues.</summary>
        private void Queue_OnAdd(object sender, DownloadQueueControl.DownloadQueueEventArgs e)
        {
            OpenEditQueue(null);
        }

        private void Queue_OnEdit(object sender, DownloadQueueControl.DownloadQueueEventArgs e)
        {
            OpenEditQueue(e.Entry);
        }

        private void Queue_OnDelete(object sender, DownloadQueueControl.DownloadQueueEventArgs e)
        {
            if (Misc.ShowConfirm(LanguageEngine.GetInstance().TranslationByKey("Message_Confirm"), LanguageEngine.GetInstance().TranslationByKey("EditQueue_ConfirmDelete"), AntConfirmWindow.AntConfirmMode.YesNo, this))
                DeleteQueue(e.Guid);
        }

        partial void OpenLocationEditor(AntConfigManager.SaveLocation location)
        {
            EditCategoryWindow editor = new EditCategoryWindow { Owner = this };
            editor.Details.Load(location);
            editor.ShowDialog();

            UpdateDownloadList(true);
            BackToReturnWindow();
        }

        partial void ShowShutdownWarning(SystemShutdownType type, bool force)
        {
            new ShutdownSystemWarningWindow { ShutdownType = type, Force = force }.Show();
        }

        partial void OpenWelcome()
        {
            new WelcomeWindow { Owner = this }.Show();
        }
    }
}
