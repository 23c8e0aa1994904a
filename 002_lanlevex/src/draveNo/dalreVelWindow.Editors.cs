using ant.download.api;
using lanlevex;
using lanlevex.BO;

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
