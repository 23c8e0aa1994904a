/*
 * Backs a WPF settings page that copies values from the AntConfigManager singleton into its
 * controls, writes them back, and pushes some of them to live objects at once. LoadSettings fills
 * the controls while m_Loading is set, and SaveSettings refuses to run while that flag is true.
 * Apart from SaveSettings, most change handlers write their one setting to the configuration
 * straight away. Many of these handlers also tell the AntDownloadManager, the main window or
 * easy.vpn.BO.Misc to apply it. PopulateActionLists rebuilds four combo boxes with localized item
 * text while keeping or restoring their selections.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.Controls;
using ant.download.api;
using lanlevex;
using ninja;

namespace App.Views
{
    /// <summary>
    /// Interaction logic for SettingsPage.xaml
    /// </summary>
    public sealed partial class SettingsPage : UserControl
    {
        /// <summary>
        /// Backing delegate for the SettingsChanged event through the explicit add/remove
        /// accessors; it is raised only by OnSaveAndNotify.
        /// </summary>
        private EventHandler<EventArgs> m_SettingsChanged;
        /// <summary>
        /// Static, so every SettingsPage instance shares one ThemeEditor, created the first time
        /// Edit_ThemeClick runs and reused after that.
        /// </summary>
        private static ThemeEditor s_ThemeEditor;
        /// <summary>
        /// Static in the same way as s_ThemeEditor; LanguageEditorClick creates it once and shows
        /// that same window on each later click.
        /// </summary>
        private static LanguageEditorWindow s_LanguageEditorWindow;
        /// <summary>
        /// True only between the two SetLoading calls in LoadSettings, or whenever a caller sets it
        /// through SetLoading; while it is true SaveSettings does nothing and returns false.
        /// </summary>
        private bool m_Loading = false;

        public SettingsPage()
        {
            this.InitializeComponent();

            // The handler subscribes to Loaded rather than running its work here, so the controls
            // it touches are set up each time the page is loaded into the visual tree.
            this.Loaded += new System.Windows.RoutedEventHandler(OnLoadedSettingsPage);
        }

        public event EventHandler<EventArgs> SettingsChanged
        {
            add { m_SettingsChanged += value; }
            remove { m_SettingsChanged -= value; }
        }

        private void OnLoadedSettingsPage(object sender, System.Windows.RoutedEventArgs e)
        {
            // Restricts the four timeout and retry text boxes to integer input; their TextChanged
            // handlers still fall back to 0 for anything that fails to parse.
            easy.vpn.BO.Misc.SetupIntegerNumericTextBox(timeoutBox);
            easy.vpn.BO.Misc.SetupIntegerNumericTextBox(retriesBox);
            easy.vpn.BO.Misc.SetupIntegerNumericTextBox(maxDownloadsBox);
            easy.vpn.BO.Misc.SetupIntegerNumericTextBox(maxConnectionsBox);

            // The startup check box is filled from GetLogWindowVisible on every load;
            // SetStartupChecked is the other path that sets it.
            startupCheckBox.IsChecked = Singleton<AntConfigManager>.GetInstance().GetLogWindowVisible();
        }

        private void CmbThreadCount_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The combo's values are strings, as LoadSettings writes them with ToString; a
            // non-string or missing selection gives null and the method stops.
            string count = (themeBox.SelectedValue as string);
            if (count == null)
                return;

            int value = 0;
            if (int.TryParse(count, out value))
            {
                // Writes only on a real change, so re-selecting the stored count does not touch
                // the download manager. Example: stored 4, user picks "4", nothing happens; picks
                // "6", both the configuration and AntDownloadManager receive 6.
                if (Singleton<AntConfigManager>.GetInstance().GetMaxConcurrentDownloads() != value)
                {
                    Singleton<AntConfigManager>.GetInstance().SetMaxConcurrentDownloads(value);
                    AntDownloadManager.GetManager().SetMaxConcurrentDownloads(value);
                }
            }
        }

        public bool ShowMessage(string option, string value, MessageDialog.DialogMode type)
        {
            // Shows the dialog over the window that contains this page; OnLocationDeleted uses the
            // bool result as the Yes/No answer.
            return easy.vpn.BO.Misc.ShowMessage(option, value, type, WindowHelper.FindParentWindow(this));
        }

        public bool SaveSettings()
        {
            // Blocks saving while LoadSettings is still filling the controls, which would
            // otherwise write half-loaded values back into the configuration.
            if (IsLoading())
                return false;

            // IsChecked.Value needs a two-state check box: a null IsChecked throws
            // InvalidOperationException here and on every later .Value read. Checked registers the
            // executable for startup under a fixed name, and unchecked removes that same entry.
            if (desktopShortcutCheckBox.IsChecked.Value)
                easy.vpn.BO.Misc.SetStartup(StringTable.Get(-1412736483), easy.vpn.BO.Misc.GetExecutablePath());
            else
                easy.vpn.BO.Misc.RemoveStartup(StringTable.Get(-1412736483));

            Singleton<AntConfigManager>.GetInstance().SetAutoFillDownloadFromClipboard(verifyCheckBox.IsChecked.Value);
            Singleton<AntConfigManager>.GetInstance().SetMonitorClipboard(compressCheckBox.IsChecked.Value);
            Singleton<AntConfigManager>.GetInstance().SetShowAlertsForDownloads(skipExistingCheckBox.IsChecked.Value);
            Singleton<AntConfigManager>.GetInstance().SetStartMinimized(confirmDeleteCheckBox.IsChecked.Value);

            // An enabled limiter with a rate of 0 is rejected. The startup entry and the four
            // flags above have already been written by then, and everything from the limiter on
            // stays unchanged.
            if (rateLimiter.Enabled && rateLimiter.DownloadRate == 0)
            {
                ShowMessage(LanguageEngine.GetManager().GetLocalizedString(StringTable.Get(-1412747401)), LanguageEngine.GetManager().GetLocalizedString(StringTable.Get(-1412739576)), MessageDialog.DialogMode.Ok);
                return false;
            }

            Singleton<AntConfigManager>.GetInstance().MaxDownloadRateEnabled(rateLimiter.Enabled);
            Singleton<AntConfigManager>.GetInstance().SetMaxDownloadRate(rateLimiter.DownloadRate);
            Singleton<AntConfigManager>.GetInstance().SetProxyConfig(shortcutEditor.GetProxyConfig());
            Singleton<AntConfigManager>.GetInstance().SetAutoRemoveCompletedDownloads(useProxyCheckBox.IsChecked.Value);
            // Each list box's text is normalised through FormatExtensionList or FormatHostList
            // before storing, the same formatters LoadSettings uses when showing the stored lists.
            Singleton<AntConfigManager>.GetInstance().SetClipboardMonitorExtensions(easy.vpn.BO.Misc.FormatExtensionList(speedLimitBox.Text));
            Singleton<AntConfigManager>.GetInstance().SetClipboardMediaSites(easy.vpn.BO.Misc.FormatHostList(uploadLimitBox.Text));
            Singleton<AntConfigManager>.GetInstance().SetMonitorIgnoreExtensions(easy.vpn.BO.Misc.FormatExtensionList(speedLimitUnitBox.Text));
            Singleton<AntConfigManager>.GetInstance().SetMonitorIgnoreWebsites(easy.vpn.BO.Misc.FormatHostList(uploadLimitUnitBox.Text));
            Singleton<AntConfigManager>.GetInstance().SetHideNonCompletedDownloadFiles(hidePartialFilesCheckBox.IsChecked.Value);
            Singleton<AntConfigManager>.GetInstance().SetCheckUpdatesOnStartup(retryCheckBox.IsChecked.Value);
            Singleton<AntConfigManager>.GetInstance().SetOfferBetaUpgrades(resumeCheckBox.IsChecked.Value);
            // The scanner program path and its parameters are stored as typed, without formatting;
            // BrowseVirusScannerClick is what formats the path when it is picked through a dialog.
            Singleton<AntConfigManager>.GetInstance().SetVirusScannerProgram(this.pathTextBox.Text);
            Singleton<AntConfigManager>.GetInstance().SetVirusScannerParams(this.tempPathTextBox.Text);
            Singleton<AntConfigManager>.GetInstance().SetEnableMediaParsing(this.pauseCheckBox.IsChecked.Value);
            Singleton<AntConfigManager>.GetInstance().SetShowDownloadComplete(this.sortCheckBox.IsChecked.Value);
            Singleton<AntConfigManager>.GetInstance().SetUseLastModifiedDate(this.hideCheckBox.IsChecked.Value);

            // This must run after SetEnableMediaParsing above, because it reads the value back from
            // the configuration rather than from the check box.
            UpdateWarningVisibility();

            // The default add action is stored only when something is selected. The cast unboxes
            // SelectedValue, so any value that is not an AddMode throws InvalidCastException.
            if (verifyActionBox.SelectedValue != null)
                Singleton<AntConfigManager>.GetInstance().SetDefaultAddDownloadAction((AddMode)verifyActionBox.SelectedValue);

            return true;
        }

        /// <summary>
        /// Public so other code can refresh the warning; it reads the stored media-parsing flag,
        /// not the check box, so it shows what was last saved.
        /// </summary>
        public void UpdateWarningVisibility()
        {
            Visibility visibility = Visibility.Collapsed;
            if (Singleton<AntConfigManager>.GetInstance().GetEnableMediaParsing())
                visibility = Visibility.Visible;

            warningPanel.Visibility = visibility;
        }

        /// <summary>
        /// The main window is updated first and the configuration second. When the main window is
        /// not an dalreVelWindow, only the configuration changes.
        /// </summary>
        private void CheckedStartup(object sender, System.Windows.RoutedEventArgs e)
        {
            if (GetMainWindow() != null)
                GetMainWindow().SetAlwaysOnTop(notifyCheckBox.IsChecked.Value);

            Singleton<AntConfigManager>.GetInstance().SetMainAlwaysOnTop(notifyCheckBox.IsChecked.Value);
        }

        /// <summary>
        /// Returns null when the application's main window is not an dalreVelWindow, which is why
        /// every caller checks for null.
        /// </summary>
        protected draveNo.dalreVelWindow GetMainWindow()
        {
            // The "as" cast yields null rather than throwing for any other window type, including
            // a null MainWindow.
            return Application.Current.MainWindow as draveNo.dalreVelWindow;
        }

        public void LoadSettings()
        {
            // Raises the loading flag so that a SaveSettings call made while the controls are
            // being filled returns false instead of saving partial values. There is no
            // try/finally, so an exception before the final SetLoading(false) leaves the flag set,
            // and SaveSettings then keeps returning false.
            SetLoading(true);

            // Startup state comes from easy.vpn.BO.Misc.GetStartup, not the configuration, which
            // matches SaveSettings writing it through SetStartup and RemoveStartup.
            desktopShortcutCheckBox.IsChecked = easy.vpn.BO.Misc.GetStartup();
            notifyCheckBox.IsChecked = Singleton<AntConfigManager>.GetInstance().GetMainAlwaysOnTop();
            compressCheckBox.IsChecked = Singleton<AntConfigManager>.GetInstance().GetMonitorClipboard();
            skipExistingCheckBox.IsChecked = Singleton<AntConfigManager>.GetInstance().GetShowAlertsForDownloads();
            confirmDeleteCheckBox.IsChecked = Singleton<AntConfigManager>.GetInstance().GetStartMinimized();
            verifyCheckBox.IsChecked = Singleton<AntConfigManager>.GetInstance().GetAutoFillDownloadFromClipboard();
            showTrayCheckBox.IsChecked = Singleton<AntConfigManager>.GetInstance().GetDropWindowVisible();
            uploadSlider.Value = Singleton<AntConfigManager>.GetInstance().GetDropWindowOpacity();
            downloadSlider.Value = Singleton<AntConfigManager>.GetInstance().GetSummaryWindowOpacity();
            minimizeCheckBox.IsChecked = Singleton<AntConfigManager>.GetInstance().GetSummaryWindowVisible();

            // Counts are turned into strings so they match the string values that
            // CmbThreadCount_SelectionChanged and CmbConnectionsChanged parse back. Example: 4 is
            // shown as "4".
            themeBox.SelectedValue = Singleton<AntConfigManager>.GetInstance().GetMaxConcurrentDownloads().ToString();
            fontSizeBox.SelectedValue = Singleton<AntConfigManager>.GetInstance().GetMaxConnections().ToString();
            // The text boxes map to settings as follows: maxDownloadsBox holds the server timeout,
            // timeoutBox the connection timeout, maxConnectionsBox the server retry count and
            // retriesBox the connection retry count. Each box's TextChanged handler writes back
            // the same pairing.
            maxDownloadsBox.Text = Singleton<AntConfigManager>.GetInstance().GetServerTimeout().ToString();
            timeoutBox.Text = Singleton<AntConfigManager>.GetInstance().GetConnectionTimeout().ToString();
            maxConnectionsBox.Text = Singleton<AntConfigManager>.GetInstance().GetServerTimeoutRetry().ToString();
            retriesBox.Text = Singleton<AntConfigManager>.GetInstance().GetConnectionTimeoutRetry().ToString();

            // The limiter's Enabled and DownloadRate are restored separately; SaveSettings later
            // rejects the pair when Enabled is true and DownloadRate is 0.
            rateLimiter.Enabled = Singleton<AntConfigManager>.GetInstance().MaxDownloadRateEnabled();
            rateLimiter.DownloadRate = Singleton<AntConfigManager>.GetInstance().GetMaxDownloadRate();

            shortcutEditor.LoadProxyConfig(Singleton<AntConfigManager>.GetInstance().GetProxyConfig());
            useProxyCheckBox.IsChecked = Singleton<AntConfigManager>.GetInstance().GetAutoRemoveCompletedDownloads();
            speedLimitBox.Text = easy.vpn.BO.Misc.FormatExtensionList(Singleton<AntConfigManager>.GetInstance().GetClipboardMonitorExtensions());
            uploadLimitBox.Text = easy.vpn.BO.Misc.FormatHostList(Singleton<AntConfigManager>.GetInstance().GetClipboardMediaSites());
            speedLimitUnitBox.Text = easy.vpn.BO.Misc.FormatExtensionList(Singleton<AntConfigManager>.GetInstance().GetMonitorIgnoreExtensions());
            uploadLimitUnitBox.Text = easy.vpn.BO.Misc.FormatHostList(Singleton<AntConfigManager>.GetInstance().GetMonitorIgnoreWebsites());
            hidePartialFilesCheckBox.IsChecked = Singleton<AntConfigManager>.GetInstance().GetHideNonCompletedDownloadFiles();

            // ItemsSource is assigned before SelectedValue so the selected value can match an item
            // in the new list; RefreshLanguages repeats the same two steps.
            languageBox.ItemsSource = LanguageEngine.GetManager().GetLanguages();
            languageBox.SelectedValue = LanguageEngine.GetManager().GetCurrentLanguage();

            // Only the item list of downloadFolderBox is set here, from ThemeProvider; its
            // selection is set further down, once the other combo boxes are filled.
            downloadFolderBox.ItemsSource = ThemeProvider.GetManager().GetThemes();
            verifyActionBox.SelectedValue = Singleton<AntConfigManager>.GetInstance().GetDefaultAddDownloadAction();

            retryCheckBox.IsChecked = Singleton<AntConfigManager>.GetInstance().GetCheckUpdatesOnStartup();
            resumeCheckBox.IsChecked = Singleton<AntConfigManager>.GetInstance().GetOfferBetaUpgrades();
            pathTextBox.Text = Singleton<AntConfigManager>.GetInstance().GetVirusScannerProgram();
            tempPathTextBox.Text = Singleton<AntConfigManager>.GetInstance().GetVirusScannerParams();
            pauseCheckBox.IsChecked = Singleton<AntConfigManager>.GetInstance().GetEnableMediaParsing();

            // Each folder list control gets its own key set: disable keys, force keys, and keys
            // that reverse the default add action.
            firstFolderList.LoadSettings(Singleton<AntConfigManager>.GetInstance().GetDisableDNKeys());
            secondFolderList.LoadSettings(Singleton<AntConfigManager>.GetInstance().GetForceDNKeys());
            thirdFolderList.LoadSettings(Singleton<AntConfigManager>.GetInstance().GetReverseDefaultDownloadActionKeys());

            sortCheckBox.IsChecked = Singleton<AntConfigManager>.GetInstance().GetShowDownloadComplete();
            // CmbFileExistsActionChanged writes this same setting, parsing it from a
            // ComboBoxItem's string Tag.
            sortModeBox.SelectedValue = Singleton<AntConfigManager>.GetInstance().GetMaxChecksumFailRestarts();
            downloadFolderBox.SelectedValue = ThemeProvider.GetManager().GetCurrentTheme();
            processActionBox.SelectedValue = Singleton<AntConfigManager>.GetInstance().GetDownloadExistsAction();
            exitActionBox.SelectedValue = Singleton<AntConfigManager>.GetInstance().GetChecksumFailOption();
            completionActionBox.SelectedValue = Singleton<AntConfigManager>.GetInstance().GetDoubleClickAction();
            hideCheckBox.IsChecked = Singleton<AntConfigManager>.GetInstance().GetUseLastModifiedDate();

            // Clears the loading flag so SaveSettings works again.
            SetLoading(false);
        }

        public void PopulateActionLists()
        {
            // Clearing the items drops the current selection, so it is kept here and put back once
            // the two new items exist.
            object action = verifyActionBox.SelectedValue;
            verifyActionBox.Items.Clear();

            // Each item carries its enum value in Tag, and the Cmb*Changed handlers cast item.Tag
            // back to that enum. The shown text is localized on every call, which is why the lists
            // are rebuilt rather than kept.
            verifyActionBox.Items.Add(new ComboBoxItem() { Content = LanguageEngine.GetManager().GetLocalizedString(StringTable.Get(-1412747443)), Tag = AddMode.QuickAdd });
            verifyActionBox.Items.Add(new ComboBoxItem() { Content = LanguageEngine.GetManager().GetLocalizedString(StringTable.Get(-1412747341)), Tag = AddMode.Verify });
            if (action != null)
                verifyActionBox.SelectedValue = action;

            completionActionBox.Items.Clear();
            completionActionBox.Items.Add(new ComboBoxItem() { Content = LanguageEngine.GetManager().GetLocalizedString(StringTable.Get(-1412747296)), Tag = ContextAction.OpenFolder });
            completionActionBox.Items.Add(new ComboBoxItem() { Content = LanguageEngine.GetManager().GetLocalizedString(StringTable.Get(-1412747321)), Tag = ContextAction.ExecuteFile });
            completionActionBox.Items.Add(new ComboBoxItem() { Content = LanguageEngine.GetManager().GetLocalizedString(StringTable.Get(-1412747725)), Tag = ContextAction.ShowProperties });
            // Unlike verifyActionBox, the three other boxes take their selection again from the
            // stored configuration instead of from the selection before clearing.
            completionActionBox.SelectedValue = Singleton<AntConfigManager>.GetInstance().GetDoubleClickAction();

            exitActionBox.Items.Clear();
            exitActionBox.Items.Add(new ComboBoxItem() { Content = LanguageEngine.GetManager().GetLocalizedString(StringTable.Get(-1412747750)), Tag = RestartChoice.Ask });
            exitActionBox.Items.Add(new ComboBoxItem() { Content = LanguageEngine.GetManager().GetLocalizedString(StringTable.Get(-1412747651)), Tag = RestartChoice.Nothing });
            exitActionBox.Items.Add(new ComboBoxItem() { Content = LanguageEngine.GetManager().GetLocalizedString(StringTable.Get(-1412747616)), Tag = RestartChoice.Restart });
            exitActionBox.SelectedValue = Singleton<AntConfigManager>.GetInstance().GetChecksumFailOption();

            processActionBox.Items.Clear();
            processActionBox.Items.Add(new ComboBoxItem() { Content = LanguageEngine.GetManager().GetLocalizedString(StringTable.Get(-1412747641)), Tag = PromptAction.Ask });
            processActionBox.Items.Add(new ComboBoxItem() { Content = LanguageEngine.GetManager().GetLocalizedString(StringTable.Get(-1412747550)), Tag = PromptAction.AddNew });
            processActionBox.Items.Add(new ComboBoxItem() { Content = LanguageEngine.GetManager().GetLocalizedString(StringTable.Get(-1412747583)), Tag = PromptAction.Execute });
            processActionBox.Items.Add(new ComboBoxItem() { Content = LanguageEngine.GetManager().GetLocalizedString(StringTable.Get(-1412747562)), Tag = PromptAction.Restart });
            processActionBox.SelectedValue = Singleton<AntConfigManager>.GetInstance().GetDownloadExistsAction();
        }

        private void SummaryOpacityChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The cast truncates, so a slider value of 72.9 is stored as 72. The configuration is
            // written first because the main window then updates its summary window's opacity from
            // the stored value.
            Singleton<AntConfigManager>.GetInstance().SetSummaryWindowOpacity((int)downloadSlider.Value);
            if (GetMainWindow() != null)
                GetMainWindow().UpdateSummaryWindowOpacity();
        }

        private void DropOpacityChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Same order as SummaryOpacityChanged: store the truncated slider value first, then
            // let the main window, if there is one, update the drop window.
            Singleton<AntConfigManager>.GetInstance().SetDropWindowOpacity((int)uploadSlider.Value);
            if (GetMainWindow() != null)
                GetMainWindow().UpdateDropWindowOpacity();
        }

        private void ServerTimeoutChanged(object sender, TextChangedEventArgs e)
        {
            int value = 0;
            // Any text that fails to parse or is negative stores 0. Examples: "30" stores 30;
            // "-5", "abc", "" and "99999999999" (too large for int) all store 0. ApplyTimeouts
            // runs after every change, on each keystroke.
            if (int.TryParse(maxDownloadsBox.Text, out value) && value >= 0)
                Singleton<AntConfigManager>.GetInstance().SetServerTimeout(value);
            else
                Singleton<AntConfigManager>.GetInstance().SetServerTimeout(0);

            easy.vpn.BO.Misc.ApplyTimeouts();
        }

        private void ServerRetryChanged(object sender, TextChangedEventArgs e)
        {
            int value = 0;
            // Same parsing rule as ServerTimeoutChanged, for the server retry count read from
            // maxConnectionsBox.
            if (int.TryParse(maxConnectionsBox.Text, out value) && value >= 0)
                Singleton<AntConfigManager>.GetInstance().SetServerTimeoutRetry(value);
            else
                Singleton<AntConfigManager>.GetInstance().SetServerTimeoutRetry(0);

            easy.vpn.BO.Misc.ApplyTimeouts();
        }

        private void ConnectionTimeoutChanged(object sender, TextChangedEventArgs e)
        {
            int value = 0;
            // Same parsing rule, for the connection timeout read from timeoutBox.
            if (int.TryParse(timeoutBox.Text, out value) && value >= 0)
                Singleton<AntConfigManager>.GetInstance().SetConnectionTimeout(value);
            else
                Singleton<AntConfigManager>.GetInstance().SetConnectionTimeout(0);

            easy.vpn.BO.Misc.ApplyTimeouts();
        }

        private void ConnectionRetryChanged(object sender, TextChangedEventArgs e)
        {
            int value = 0;
            // Same parsing rule, for the connection retry count read from retriesBox.
            if (int.TryParse(retriesBox.Text, out value) && value >= 0)
                Singleton<AntConfigManager>.GetInstance().SetConnectionTimeoutRetry(value);
            else
                Singleton<AntConfigManager>.GetInstance().SetConnectionTimeoutRetry(0);

            easy.vpn.BO.Misc.ApplyTimeouts();
        }

        private void BrowseVirusScannerClick(object sender, System.Windows.RoutedEventArgs e)
        {
            // The path text box gets whatever FormatProgramPath returns for the chosen file;
            // SaveSettings stores that text later.
            pathTextBox.Text = easy.vpn.BO.Misc.FormatProgramPath(easy.vpn.BO.Misc.SelectProgramFile());
        }

        private void CmbDuplicateActionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A selection change that only removes items has nothing to store.
            if (e.AddedItems.Count == 0)
                return;

            ComboBoxItem item = e.AddedItems[0] as ComboBoxItem;
            if (item == null)
                return;

            // Stores the double-click action straight away, without waiting for SaveSettings.
            Singleton<AntConfigManager>.GetInstance().SetDoubleClickAction((ContextAction)item.Tag);
        }

        public void RefreshSaveLocations()
        {
            // Passes the refresh on to the saveLocations control, which reloads its own list.
            saveLocations.RefreshLocations();
        }

        public void RefreshFolders()
        {
            // Same ItemsSource-then-SelectedValue order as LoadSettings, so the current theme can
            // be matched in the reloaded list.
            downloadFolderBox.ItemsSource = ThemeProvider.GetManager().GetThemes();
            downloadFolderBox.SelectedValue = ThemeProvider.GetManager().GetCurrentTheme();
        }

        public void SetStartupChecked(bool value)
        {
            startupCheckBox.IsChecked = value;
        }

        public void RefreshLanguages()
        {
            languageBox.ItemsSource = LanguageEngine.GetManager().GetLanguages();
            languageBox.SelectedValue = LanguageEngine.GetManager().GetCurrentLanguage();
        }

        private void CmbConnectionsChanged(object sender, SelectionChangedEventArgs e)
        {
            // Same string handling as CmbThreadCount_SelectionChanged, for the connection count in
            // fontSizeBox.
            string value = (fontSizeBox.SelectedValue as string);
            if (value == null)
                return;

            int count = 0;
            if (int.TryParse(value, out count))
            {
                // Writes only when the value differs from the stored one; the download manager is
                // told only then.
                if (Singleton<AntConfigManager>.GetInstance().GetMaxConnections() != count)
                {
                    Singleton<AntConfigManager>.GetInstance().SetMaxConnections(count);
                    AntDownloadManager.GetManager().SetMaxConnections(count);
                }
            }
        }

        private void CmbCompleteActionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count == 0)
                return;

            ComboBoxItem item = e.AddedItems[0] as ComboBoxItem;
            if (item == null)
                return;

            // The cast assumes the item's Tag holds a RestartChoice.
            Singleton<AntConfigManager>.GetInstance().SetChecksumFailOption((RestartChoice)item.Tag);
        }

        private void CmbFileExistsActionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count == 0)
                return;

            ComboBoxItem item = e.AddedItems[0] as ComboBoxItem;
            if (item == null)
                return;

            int enumValue = 0;
            // Tag is parsed as a string here, not cast to an enum. A Tag that is not a string
            // becomes null, TryParse fails, and nothing is stored.
            if (int.TryParse(item.Tag as string, out enumValue))
                Singleton<AntConfigManager>.GetInstance().SetMaxChecksumFailRestarts(enumValue);
        }

        private void CmbDefaultSaveLocationChanged(object sender, SelectionChangedEventArgs e)
        {
            object saveLocation = downloadFolderBox.SelectedValue;
            if (saveLocation == null)
                return;

            // The selected value feeds both the ThemeProvider and the configuration. A value that
            // is not a string passes null to both calls.
            string _dir = saveLocation as string;
            ThemeProvider.GetManager().SetCurrentTheme(_dir);
            Singleton<AntConfigManager>.GetInstance().SetCurrentTheme(_dir);
        }

        private void CmbLanguagesChanged(object sender, SelectionChangedEventArgs e)
        {
            string newLanguage = (sender as ComboBox).SelectedValue as string;
            if (newLanguage != null)
            {
                // The choice is stored first, and then LanguageEngine loads that language.
                Singleton<AntConfigManager>.GetInstance().SetLanguageGuid(newLanguage);
                LanguageEngine.GetManager().LoadLanguage(newLanguage);
            }
        }

        private void Edit_ThemeClick(object sender, System.Windows.RoutedEventArgs e)
        {
            if (s_ThemeEditor == null)
                s_ThemeEditor = new ThemeEditor();

            s_ThemeEditor.Show();
            // The shared editor is centred after Show on every click.
            WindowHelper2.CenterWindow(s_ThemeEditor);
        }

        private void LanguageEditorClick(object sender, System.Windows.RoutedEventArgs e)
        {
            if (s_LanguageEditorWindow == null)
                s_LanguageEditorWindow = new LanguageEditorWindow();

            // Unlike the theme editor, this window is shown without being centred.
            s_LanguageEditorWindow.Show();
        }

        private void Hyperlink_RequestNavigateUrl(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            System.Windows.Documents.Hyperlink httpUpdatesUrl = sender as System.Windows.Documents.Hyperlink;
            // Opens the link's URI through BrowserInfo; sender must be a Hyperlink, since a null
            // cast result would throw when NavigateUri is read.
            lanlevex.api.BrowserInfo.OpenWithBrowser(httpUpdatesUrl.NavigateUri.ToString(), null, true);
        }

        protected void OnSaveRequested(object sender, EventArgs e)
        {
            // The bool result is not used, so a rejected save (loading, or an enabled limiter with
            // a rate of 0) goes unreported here.
            SaveSettings();
        }

        private void ScanCompletedDownloadsClick(object sender, System.Windows.RoutedEventArgs e)
        {
            // Stores the sending check box's state as the show-getting-started flag, straight
            // away.
            Singleton<AntConfigManager>.GetInstance().SetShowGettingStarted((sender as System.Windows.Controls.CheckBox).IsChecked.Value);
        }

        private void CaptureVideoChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            // Stores visibility first, then lets the main window, if any, show or hide its drop
            // window from that stored value.
            Singleton<AntConfigManager>.GetInstance().SetDropWindowVisible((sender as System.Windows.Controls.CheckBox).IsChecked.Value);
            if (GetMainWindow() != null)
                GetMainWindow().UpdateDropWindowVisibility();
        }

        private void CaptureWebChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            // Same order as CaptureVideoChanged, for the summary window.
            Singleton<AntConfigManager>.GetInstance().SetSummaryWindowVisible((sender as System.Windows.Controls.CheckBox).IsChecked.Value);
            if (GetMainWindow() != null)
                GetMainWindow().UpdateSummaryWindowVisibility();
        }

        protected void OnSaveAndNotify(object sender, System.EventArgs e)
        {
            SaveSettings();

            // Subscribers are notified even when SaveSettings returned false.
            if (m_SettingsChanged != null)
                m_SettingsChanged(this, new EventArgs());
        }

        private void Hyperlink_GettingStarted(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            if (GetMainWindow() != null)
                GetMainWindow().ShowGettingStarted();
        }

        protected void OnLocationCleared(object sender, SaveLocationsControl.SaveLocationEventArgs e)
        {
            if (GetMainWindow() != null)
                GetMainWindow().EditSaveLocation(null);
        }

        protected void OnLocationDefaultChosen(object sender, SaveLocationsControl.SaveLocationEventArgs location)
        {
            // Finds the stored location whose GUID matches the event. If none matches,
            // FirstOrDefault gives null and the main window gets the same null that
            // OnLocationCleared passes.
            AntConfigManager.SaveLocation saveLocation = Singleton<AntConfigManager>.GetInstance().SaveLocationCopies().FirstOrDefault(s => s.LocationGUID == location.Guid);

            if (GetMainWindow() != null)
                GetMainWindow().EditSaveLocation(saveLocation);
        }

        protected void OnLocationDeleted(object sender, SaveLocationsControl.SaveLocationEventArgs e)
        {
            // Asks for confirmation first; any answer other than Yes leaves the location in place.
            if (!ShowMessage(LanguageEngine.GetManager().GetLocalizedString(StringTable.Get(-1412731834)), LanguageEngine.GetManager().GetLocalizedString(StringTable.Get(-1412739408)), MessageDialog.DialogMode.YesNo))
                return;

            if (GetMainWindow() != null)
                GetMainWindow().RemoveSaveLocation(e.Guid);
        }

        /// <summary>
        /// Public together with SetLoading so callers outside the page can tell whether, or decide
        /// that, SaveSettings is blocked.
        /// </summary>
        public bool IsLoading()
        {
            return m_Loading;
        }

        public void SetLoading(bool loading)
        {
            m_Loading = loading;
        }

        private void CmbClipboardActionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count == 0)
                return;

            ComboBoxItem item = e.AddedItems[0] as ComboBoxItem;
            if (item == null)
                return;

            // The cast assumes the item's Tag holds a PromptAction, as PopulateActionLists sets
            // for processActionBox.
            Singleton<AntConfigManager>.GetInstance().SetDownloadExistsAction((PromptAction)item.Tag);
        }
    }
}
