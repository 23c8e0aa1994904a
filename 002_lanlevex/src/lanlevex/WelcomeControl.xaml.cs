/*
 * A welcome panel that, each time it loads, fills in the version label, the getting-started
 * checkbox and the language picker from the config manager and the language engine. Changes the
 * user makes to the checkbox or the language are written back to config at once. The close button
 * only raises OnClose, so the host decides what closing means. The update check shows a progress
 * dialog, asks the checker for the latest version, closes the dialog, and starts a download on the
 * UI thread when a version comes back.
 */
using ant.download.api;
using lanlevex.api;
using lanlevex.BO;
using easy.vpn.BO;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using ninja;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;

namespace lanlevex
{
    /// <summary>
    /// Interaction logic for WelcomeControl.xaml
    /// </summary>
    public partial class WelcomeControl : UserControl
    {
        public WelcomeControl()
        {
            InitializeComponent();

            this.Loaded += WelcomeControl_Loaded;
        }

        void WelcomeControl_Loaded(object sender, RoutedEventArgs e)
        {
            // For example, a version of "1.2" on platform "x64" shows as "1.2 (x64)".
            VersionNumber.Text = string.Format("{0} ({1})", Misc.AppVersionFull, Misc.Platform);

            ShowGettingStartedChecked.IsChecked = AntSingleton<AntConfigManager>.Instance.GetShowGettingStarted();
            Welcome_Language.ItemsSource = LanguageEngine.GetInstance().GetLanguages();
            // Setting SelectedValue after ItemsSource picks the matching item; this can fire
            // Settings_Language_SelectionChanged, which stores and selects the same guid again.
            Welcome_Language.SelectedValue = LanguageEngine.GetInstance().GetSelectedGuid();
        }

        public event EventHandler<EventArgs> OnClose;
        protected void Button_Close(object sender, EventArgs e)
        {
            if (OnClose != null)
            {
                // Handlers get this control as sender and null event args.
                OnClose(this, null);
            }
        }

        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            Hyperlink hyperlink = sender as Hyperlink;
            // The target comes from the clicked link's NavigateUri, so this handler expects to be
            // attached to Hyperlink elements.
            BrowserInfo.OpenWithBrowser(hyperlink.NavigateUri.ToString(), null, true);
        }

        private void Settings_Language_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string guid = (sender as ComboBox).SelectedValue as string;
            // A null value means nothing is selected, and then neither config nor the engine is
            // changed.
            if (guid != null)
            {
                AntSingleton<AntConfigManager>.Instance.SetLanguageGuid(guid);
                LanguageEngine.GetInstance().SelectLanguage(guid);
            }
        }

        private void ShowGettingStartedChecked_Click(object sender, RoutedEventArgs e)
        {
            // Saved on each click, so the choice lasts beyond this panel.
            AntSingleton<AntConfigManager>.Instance.SetShowGettingStarted((sender as CheckBox).IsChecked.Value);
        }

        private void Button_CheckForUpdates(object sender, EventArgs e)
        {
            var parent = this.GetParentMetroWindow();
            parent.ShowProgressAsync(LanguageEngine.GetInstance().TranslationByKey("Misc_PleaseWait"), LanguageEngine.GetInstance().TranslationByKey("Status_UpdateCheck"), false)
                .ContinueWith((p2) =>
                {
                    // The continuation runs once the dialog is shown, and Result is that dialog's
                    // controller.
                    var controller = p2.Result;
                    controller.SetCancelText(LanguageEngine.GetInstance().TranslationByKey("Button_Cancel"));

                    // The lookup runs while the dialog is still open, so the user sees the wait
                    // message throughout.
                    AutoUpdateChecker.VersionInfo version = AutoUpdateChecker.GetLatestVersion(AntSingleton<AntConfigManager>.Instance.GetAppVersion());

                    controller.CloseAsync();

                    if (version != null)
                    {
                        // Starting the download is posted to this control's dispatcher because the
                        // continuation may not be on the UI thread.
                        this.Dispatcher.BeginInvoke(
                            new Action(() =>
                            {
                                Misc.DownloadLatest(parent, version, true);
                            })
                        );
                    }
                });
        }

    }
}
