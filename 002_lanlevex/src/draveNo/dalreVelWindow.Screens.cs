using System;
using System.Collections.Generic;
using System.Windows;
using ant.download;
using ant.download.api;
using easy.vpn.BO;
using lanlevex;
using MahApps.Metro.Controls;
using ninja;

namespace draveNo
{
    /// <summary>
    /// The add and edit screen, the refresh-link window, the remove dialog, the stored logins and the settings.
    /// </summary>
    public partial class dalreVelWindow
    {
        partial void OpenAddDownload(string url, Dictionary<string, string> headers, bool straightToVerify, string filename, string referer, string options, bool isMedia, bool ignoreDuplicate)
        {
            AddDownloadWindow window = new AddDownloadWindow();
            window.Details.StartUrl = url;
            window.Details.Headers = headers;
            window.Details.StarightToVerify = straightToVerify;
            window.Details.Filename = filename;
            window.Details.Referer = referer;
            window.Details.Options = options;
            window.Details.IsMedia = isMedia;
            window.Details.IgnoreDuplicate = ignoreDuplicate;
            // The control's Loaded runs Reset, which starts the add flow with these values.
            window.Show();
        }

        partial void OpenEditDownload(AntDownloadEntry entry)
        {
            AddDownloadWindow window = new AddDownloadWindow();
            window.Details.EditingEntry = entry;
            window.Show();
        }

        partial void OpenRefreshLink(AntDownloadEntry entry)
        {
            RefreshLinkControl control = new RefreshLinkControl();
            MetroWindow window = new MetroWindow { Content = control, SizeToContent = SizeToContent.WidthAndHeight, Owner = this };
            control.Setup(entry);
            control.OnClose += (s, a) => window.Close();
            window.Show();
        }

        partial void OpenRemoveDownloads(DeleteDownloadEventArgs e)
        {
            global::App.Views.RemoveDownloadWindow window;
            try
            {
                window = new global::App.Views.RemoveDownloadWindow();
            }
            catch (Exception)
            {
                // The dialog's layout is named through the hidden string table and cannot be
                // loaded; a plain confirmation removes the downloads with the stored remove choices
                // (DeleteData; ShredData and ShredPasses through the engine).
                if (!Misc.ShowConfirm(LanguageEngine.GetInstance().TranslationByKey("Message_Confirm"), LanguageEngine.GetInstance().TranslationByKey("Menu_ConfirmDelete"), AntConfirmWindow.AntConfirmMode.YesNo, this))
                    return;

                DeleteDownloads(e, Config.GetDeleteData());
                return;
            }

            window.DownloadRemover.LoadSettings(e);
            window.Owner = this;
            window.ShowDialog();
            UpdateDownloadList(false);
        }

        partial void OpenLogins()
        {
            new global::App.Views.LoginWindow { Owner = this }.Show();
        }

        partial void OpenSettings()
        {
            new lanlevex.SettingsWindow { Owner = this }.ShowDialog();
        }
    }
}
