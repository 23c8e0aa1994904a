/*
 * A WPF user control that shows the application's settings: it fills its controls from the shared
 * AntConfigManager singleton and writes them back. Load raises _settingsLoading, rebuilds the
 * translated combo boxes through SetupCombos and then fills every control; Save refuses to run
 * while that flag is set and copies checkbox, text and rate values back. Many controls skip Save:
 * combo selections, timeout boxes, transparency sliders and several checkboxes store their value
 * as soon as they change. Where a main window or AntDownloadManager is involved, these handlers
 * also push the change to it. Button_CloseSettings saves and then raises OnClose, and the Reload
 * methods refresh lists after themes, languages or save locations change elsewhere.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;
using ant.download.api;
using ant.download.BO.enums;
using ant.download;
using easy.vpn.BO;
using ninja;
using lanlevex.api;
using ant;
using MahApps.Metro.Controls;

namespace lanlevex
{
    /// <summary>
    /// Interaction logic for SettingsControl.xaml
    /// </summary>
    public partial class SettingsControl : UserControl
    {
        #region private properties
        /// <summary>
        /// True only while Load runs, so Save returns false during that span. The SelectionChanged
        /// and TextChanged handlers do not read this flag and still run when Load assigns values;
        /// they store the same value that was just read.
        /// </summary>
        public bool _settingsLoading { get; set; }
        /// <summary>
        /// Null when the application's main window is not an dalreVelWindow, so every caller checks
        /// before using it.
        /// </summary>
        protected draveNo.dalreVelWindow MainWindow { get { return Application.Current.MainWindow as draveNo.dalreVelWindow; } }
        /// <summary>
        /// Static, so every SettingsControl instance shares one editor window: the first click
        /// creates it and later clicks show the same object again.
        /// </summary>
        static ThemeEditor _themeEditor;
        /// <summary>
        /// Shared across instances in the same way as _themeEditor, created lazily on the first
        /// editor button click.
        /// </summary>
        static LanguageEditorWindow _languageEditor;

        #endregion

        #region Main Events

        /// <summary>
        /// Raised by Button_CloseSettings after Save, whether or not Save reported valid input.
        /// </summary>
        public event EventHandler<EventArgs> OnClose;
        #endregion

        #region Main Code
        public SettingsControl()
        {
            InitializeComponent();
            // Numeric setup and the log checkbox are handled in Loaded, after the XAML controls
            // exist, instead of in the constructor.
            this.Loaded += new RoutedEventHandler(SettingsControl_Loaded);
        }

        void SettingsControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Applied to the four timeout boxes whose TextChanged handlers parse integers from
            // this text.
            Misc.SetupTextAsNumeric(ConnectionTimeout);
            Misc.SetupTextAsNumeric(ConnectionTimeoutRetry);
            Misc.SetupTextAsNumeric(ServerTimeout);
            Misc.SetupTextAsNumeric(ServerTimeoutRetry);
            // Runs on every Loaded event, so the checkbox is re-read from config each time the
            // control is loaded into the visual tree, separately from Load.
            ShowLogWindow.IsChecked = AntSingleton<AntConfigManager>.Instance.GetLogWindowVisible();
        }

        private void MaxDownloadsCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The `as string` cast yields null if the selected value is not a string, and the
            // handler then does nothing.
            string num = this.MaxDownloadsCombo.SelectedValue as string;
            if (num == null)
                return;
            
            int max = 0;
            if (int.TryParse(num, out max))
            {
                // Storing and applying happen only on a real change. When Load assigns the stored
                // value, for example "3", the parsed 3 equals the stored 3 and nothing is written.
                // A user change to "5" stores 5 and also sets AntDownloadManager.MaxDownloads
                // right away.
                if (AntSingleton<AntConfigManager>.Instance.GetMaxConcurrentDownloads() != max)
                {
                    AntSingleton<AntConfigManager>.Instance.SetMaxConcurrentDownloads(max);
                    AntDownloadManager.Instance.MaxDownloads = max;
                }
            }
        }

        public bool ShowConfirm(string title, string desc, AntConfirmWindow.AntConfirmMode mode)
        {
            // The dialog is owned by the window that contains this control, found through
            // GetParentWindow.
            return Misc.ShowConfirm(title, desc, mode, this.GetParentWindow());
        }

        //saves settings and returns true if use has them all right
        public bool Save()
        {
            // Returns false without storing anything, so a Save triggered while Load is filling
            // controls cannot write half-loaded values back.
            if (_settingsLoading)
                return false;

            // Registers or removes autostart under the fixed name "lanlevex", using the same name
            // in both branches so one call undoes the other.
            if (StartWithWindows.IsChecked.Value)
                Misc.SetAutoStart("lanlevex", Misc.AutoStartPath);
            else
                Misc.UnSetAutoStart("lanlevex");

            AntSingleton<AntConfigManager>.Instance.SetAutoFillDownloadFromClipboard(AutofillClipboard.IsChecked.Value);
            AntSingleton<AntConfigManager>.Instance.SetMonitorClipboard(MonitorClipboard.IsChecked.Value);
            AntSingleton<AntConfigManager>.Instance.SetShowAlertsForDownloads(AlertWhenDownloadsFinish.IsChecked.Value);
            AntSingleton<AntConfigManager>.Instance.SetStartMinimized(StartMinimized.IsChecked.Value);

            //download rate, rate required; an invalid rate is not stored, the other settings still are
            bool rateValid = !(Settings_DownloadRate.Enabled && Settings_DownloadRate.DownloadRate == 0);
            // Worked cases: rate enabled with value 0 shows the error and leaves both rate
            // settings unchanged. Rate disabled with value 0 is valid and stores enabled=false
            // with rate 0. Enabled with 500 stores both.
            if (!rateValid)
            {
                // OK-only dialog whose title and text come from the language engine; Save carries
                // on with the remaining settings afterwards.
                ShowConfirm(LanguageEngine.GetInstance().TranslationByKey("Header_Settings"), LanguageEngine.GetInstance().TranslationByKey("Settings_RateError"), AntConfirmWindow.AntConfirmMode.OK);
            }
            else
            {
                AntSingleton<AntConfigManager>.Instance.MaxDownloadRateEnabled(Settings_DownloadRate.Enabled);
                AntSingleton<AntConfigManager>.Instance.SetMaxDownloadRate(Settings_DownloadRate.DownloadRate);
            }
            AntSingleton<AntConfigManager>.Instance.SetProxyConfig(Settings_ProxySettings.Get());
            AntSingleton<AntConfigManager>.Instance.SetAutoRemoveCompletedDownloads(AutoRemoveCompletedDownloads.IsChecked.Value);
            // Extension and website lists pass through the same Misc.Clean* helpers that Load
            // applies when reading them, so text is stored and shown in one cleaned form.
            AntSingleton<AntConfigManager>.Instance.SetClipboardMonitorExtensions(Misc.CleanExtensions(MonitorClipboardExtensions.Text));
            AntSingleton<AntConfigManager>.Instance.SetClipboardMediaSites(Misc.CleanWebsites(MonitorClipboardMediaSites.Text));
            AntSingleton<AntConfigManager>.Instance.SetMonitorIgnoreExtensions(Misc.CleanExtensions(MonitorIgnoreExtensions.Text));
            AntSingleton<AntConfigManager>.Instance.SetMonitorIgnoreWebsites(Misc.CleanWebsites(MonitorIgnoreSites.Text));
            AntSingleton<AntConfigManager>.Instance.SetHideNonCompletedDownloadFiles(HideNonCompletedDownloadFiles.IsChecked.Value);
            AntSingleton<AntConfigManager>.Instance.SetCheckUpdatesOnStartup(CheckUpdatesOnStartup.IsChecked.Value);
            AntSingleton<AntConfigManager>.Instance.SetOfferBetaUpgrades(OfferBetaUpgrades.IsChecked.Value);
            AntSingleton<AntConfigManager>.Instance.SetVirusScannerProgram(Settings_VirusScanner.Text);
            AntSingleton<AntConfigManager>.Instance.SetVirusScannerParams(Settings_VirusParams.Text);
            AntSingleton<AntConfigManager>.Instance.SetEnableMediaParsing(Settings_EnableMediaParsing.IsChecked.Value);
            AntSingleton<AntConfigManager>.Instance.SetShowDownloadComplete(Settings_ShowDownloadComplete.IsChecked.Value);
            AntSingleton<AntConfigManager>.Instance.SetUseLastModifiedDate(Settings_UseLastModifiedDate.IsChecked.Value);
            AntSingleton<AntConfigManager>.Instance.SetLogWindowVisible(ShowLogWindow.IsChecked.Value);
            AntSingleton<AntConfigManager>.Instance.SetShowGettingStarted(ShowGettingStarted.IsChecked.Value);
            // Runs after SetEnableMediaParsing above, so the media panel's visibility follows the
            // value Save just stored.
            SetMediaEnabled();

            // Skipped when nothing is selected. Otherwise the selected value is cast straight to
            // DefaultAddDownloadMode, so it must be the enum held in the item's Tag, as
            // SetupCombos builds it.
            if (DefaultBrowserAddAction.SelectedValue != null)
                AntSingleton<AntConfigManager>.Instance.SetDefaultAddDownloadAction((DefaultAddDownloadMode)DefaultBrowserAddAction.SelectedValue);
            // Reports only the rate check; every other setting has already been stored whether
            // this is true or false.
            return rateValid;
        }

        /// <summary>
        /// Reads the stored flag rather than the checkbox, so the panel matches persisted config:
        /// Visible when media parsing is enabled, Collapsed otherwise.
        /// </summary>
        public void SetMediaEnabled()
        {
            var v = Visibility.Collapsed;
            if (AntSingleton<AntConfigManager>.Instance.GetEnableMediaParsing())
                v = Visibility.Visible;

            this.MonitorMediaSettings.Visibility = v;
        }

        private void AlwaysOnTop_Click(object sender, RoutedEventArgs e)
        {
            // The window change applies only when a main window of the expected type exists, but
            // the setting is persisted in either case.
            if (this.MainWindow != null)
                MainWindow.Topmost = AlwaysOnTop.IsChecked.Value;

            AntSingleton<AntConfigManager>.Instance.SetMainAlwaysOnTop(AlwaysOnTop.IsChecked.Value);
        }

        public void Load()
        {
            // Raised before any control is filled and cleared at the end, so Save stays blocked
            // for the whole load.
            _settingsLoading = true;
            // Combos are rebuilt first so that the SelectedValue assignments further down have
            // items to match.
            SetupCombos();
            //general
            StartWithWindows.IsChecked = Misc.IsAutoStart();
            AlwaysOnTop.IsChecked = AntSingleton<AntConfigManager>.Instance.GetMainAlwaysOnTop();
            ShowGettingStarted.IsChecked = AntSingleton<AntConfigManager>.Instance.GetShowGettingStarted();
            MonitorClipboard.IsChecked = AntSingleton<AntConfigManager>.Instance.GetMonitorClipboard();
            AlertWhenDownloadsFinish.IsChecked = AntSingleton<AntConfigManager>.Instance.GetShowAlertsForDownloads();
            StartMinimized.IsChecked = AntSingleton<AntConfigManager>.Instance.GetStartMinimized();
            AutofillClipboard.IsChecked = AntSingleton<AntConfigManager>.Instance.GetAutoFillDownloadFromClipboard();
            ShowDropBox.IsChecked = AntSingleton<AntConfigManager>.Instance.GetDropWindowVisible();
            // Setting a slider's Value does raise ValueChanged when the value differs, so the
            // transparency handlers run here and write the same opacity back and refresh the main
            // window.
            DropTransparency.Value = AntSingleton<AntConfigManager>.Instance.GetDropWindowOpacity();
            SummaryTransparency.Value = AntSingleton<AntConfigManager>.Instance.GetSummaryWindowOpacity();
            ShowSummary.IsChecked = AntSingleton<AntConfigManager>.Instance.GetSummaryWindowVisible();

            //speed
            MaxDownloadsCombo.SelectedValue = AntSingleton<AntConfigManager>.Instance.GetMaxConcurrentDownloads().ToString();
            MaxConnectionsCombo.SelectedValue = AntSingleton<AntConfigManager>.Instance.GetMaxConnections().ToString();

            // Assigning Text fires the TextChanged handlers, which parse it, store the same number
            // again and call ApplyNetworkTimeouts.
            ServerTimeout.Text = AntSingleton<AntConfigManager>.Instance.GetServerTimeout().ToString();
            ConnectionTimeout.Text = AntSingleton<AntConfigManager>.Instance.GetConnectionTimeout().ToString();

            ServerTimeoutRetry.Text = AntSingleton<AntConfigManager>.Instance.GetServerTimeoutRetry().ToString();
            ConnectionTimeoutRetry.Text = AntSingleton<AntConfigManager>.Instance.GetConnectionTimeoutRetry().ToString();

            Settings_DownloadRate.Enabled = AntSingleton<AntConfigManager>.Instance.MaxDownloadRateEnabled();
            Settings_DownloadRate.DownloadRate = AntSingleton<AntConfigManager>.Instance.GetMaxDownloadRate();

            // The proxy control is handed the stored config object, and Save reads it back through
            // Settings_ProxySettings.Get().
            Settings_ProxySettings.Load(AntSingleton<AntConfigManager>.Instance.GetProxyConfig());

            AutoRemoveCompletedDownloads.IsChecked = AntSingleton<AntConfigManager>.Instance.GetAutoRemoveCompletedDownloads();
            this.MonitorClipboardExtensions.Text = Misc.CleanExtensions(AntSingleton<AntConfigManager>.Instance.GetClipboardMonitorExtensions());
            this.MonitorClipboardMediaSites.Text = Misc.CleanWebsites(AntSingleton<AntConfigManager>.Instance.GetClipboardMediaSites());
            this.MonitorIgnoreExtensions.Text = Misc.CleanExtensions(AntSingleton<AntConfigManager>.Instance.GetMonitorIgnoreExtensions());
            this.MonitorIgnoreSites.Text = Misc.CleanWebsites(AntSingleton<AntConfigManager>.Instance.GetMonitorIgnoreWebsites());
            this.HideNonCompletedDownloadFiles.IsChecked = AntSingleton<AntConfigManager>.Instance.GetHideNonCompletedDownloadFiles();

            // Filling ItemsSource and then SelectedValue leaves the current language selected; the
            // language handler then stores the same guid and re-selects it in the engine.
            this.Settings_Language.ItemsSource = LanguageEngine.GetInstance().GetLanguages();
            this.Settings_Language.SelectedValue = LanguageEngine.GetInstance().GetSelectedGuid();

            this.Settings_Theme.ItemsSource = ThemeChanger.Instance.List();
            this.DefaultBrowserAddAction.SelectedValue = AntSingleton<AntConfigManager>.Instance.GetDefaultAddDownloadAction();
            CheckUpdatesOnStartup.IsChecked = AntSingleton<AntConfigManager>.Instance.GetCheckUpdatesOnStartup();
            OfferBetaUpgrades.IsChecked = AntSingleton<AntConfigManager>.Instance.GetOfferBetaUpgrades();
            this.Settings_VirusScanner.Text = AntSingleton<AntConfigManager>.Instance.GetVirusScannerProgram();
            this.Settings_VirusParams.Text = AntSingleton<AntConfigManager>.Instance.GetVirusScannerParams();
            this.Settings_EnableMediaParsing.IsChecked = AntSingleton<AntConfigManager>.Instance.GetEnableMediaParsing();
            // The three key-combination controls get their stored config through SetConfig; Save
            // writes none of them back.
            this.DisableDNKeys.SetConfig(AntSingleton<AntConfigManager>.Instance.GetDisableDNKeys());
            this.ForceDNKeys.SetConfig(AntSingleton<AntConfigManager>.Instance.GetForceDNKeys());
            this.ReverseDefaultAddKeys.SetConfig(AntSingleton<AntConfigManager>.Instance.GetReverseDefaultDownloadActionKeys());
            this.Settings_ShowDownloadComplete.IsChecked = AntSingleton<AntConfigManager>.Instance.GetShowDownloadComplete();
            // Stored as a string for matching; MaxChecksumFailRestarts_SelectionChanged later
            // parses the item's Tag to get the integer.
            this.MaxChecksumFailRestarts.SelectedValue = AntSingleton<AntConfigManager>.Instance.GetMaxChecksumFailRestarts().ToString();
            // Selected after ItemsSource was set above; the theme handler then re-applies the
            // current theme and stores it.
            Settings_Theme.SelectedValue = ThemeChanger.Instance.CurrentGuid;
            this.DuplicateDownloadAction.SelectedValue = AntSingleton<AntConfigManager>.Instance.GetDownloadExistsAction();
            this.ChecksumFailAction.SelectedValue = AntSingleton<AntConfigManager>.Instance.GetChecksumFailOption();
            DoubleClickAction.SelectedValue = AntSingleton<AntConfigManager>.Instance.GetDoubleClickAction();
            this.Settings_UseLastModifiedDate.IsChecked = AntSingleton<AntConfigManager>.Instance.GetUseLastModifiedDate();
            // If any call above throws, this line is never reached and Save keeps returning false.
            _settingsLoading = false;
        }

        public void SetupCombos()
        {
            // Clearing Items drops the current selection, so the value is kept here and restored
            // after the items are rebuilt.
            var val = this.DefaultBrowserAddAction.SelectedValue;
            this.DefaultBrowserAddAction.Items.Clear();

            // Each item shows translated text and carries its enum in Tag. Rebuilding through here
            // refreshes the labels in the current language.
            this.DefaultBrowserAddAction.Items.Add(new ComboBoxItem() { Content = LanguageEngine.GetInstance().TranslationByKey("Settings_BrowserAction_QuickAdd"), Tag = DefaultAddDownloadMode.QuickAdd });
            this.DefaultBrowserAddAction.Items.Add(new ComboBoxItem() { Content = LanguageEngine.GetInstance().TranslationByKey("Settings_BrowserAction_AddWithoutConfirm"), Tag = DefaultAddDownloadMode.Verify });
            if (val != null)
                this.DefaultBrowserAddAction.SelectedValue = val;

            // Clearing raises SelectionChanged with only removed items; the handler sees
            // AddedItems.Count == 0 and returns, so the stored action is not overwritten.
            DoubleClickAction.Items.Clear();
            DoubleClickAction.Items.Add(new ComboBoxItem() { Content = LanguageEngine.GetInstance().TranslationByKey("General_DoubleClick_OpenFolder"), Tag = DoubleClickActionEnum.OpenFolder });
            DoubleClickAction.Items.Add(new ComboBoxItem() { Content = LanguageEngine.GetInstance().TranslationByKey("General_DoubleClick_ExecuteIfFinished"), Tag = DoubleClickActionEnum.ExecuteFile });
            DoubleClickAction.Items.Add(new ComboBoxItem() { Content = LanguageEngine.GetInstance().TranslationByKey("General_DoubleClick_ShowProperties"), Tag = DoubleClickActionEnum.ShowProperties });
            // Re-selects from stored config rather than the previous UI selection, unlike
            // DefaultBrowserAddAction above.
            DoubleClickAction.SelectedValue = AntSingleton<AntConfigManager>.Instance.GetDoubleClickAction();

            ChecksumFailAction.Items.Clear();
            ChecksumFailAction.Items.Add(new ComboBoxItem() { Content = LanguageEngine.GetInstance().TranslationByKey("General_ChecksumAction_Ask"), Tag = ChecksumFailOptionsEnum.Ask });
            ChecksumFailAction.Items.Add(new ComboBoxItem() { Content = LanguageEngine.GetInstance().TranslationByKey("General_ChecksumAction_Nothing"), Tag = ChecksumFailOptionsEnum.Nothing });
            ChecksumFailAction.Items.Add(new ComboBoxItem() { Content = LanguageEngine.GetInstance().TranslationByKey("General_ChecksumAction_Restart"), Tag = ChecksumFailOptionsEnum.Restart });
            ChecksumFailAction.SelectedValue = AntSingleton<AntConfigManager>.Instance.GetChecksumFailOption();

            DuplicateDownloadAction.Items.Clear();
            DuplicateDownloadAction.Items.Add(new ComboBoxItem() { Content = LanguageEngine.GetInstance().TranslationByKey("Download_Duplicate_Ask"), Tag = DownloadExistsActionEnum.Ask });
            DuplicateDownloadAction.Items.Add(new ComboBoxItem() { Content = LanguageEngine.GetInstance().TranslationByKey("Download_Duplicate_Add"), Tag = DownloadExistsActionEnum.AddNew });
            DuplicateDownloadAction.Items.Add(new ComboBoxItem() { Content = LanguageEngine.GetInstance().TranslationByKey("Menu_ExecuteFile"), Tag = DownloadExistsActionEnum.Execute });
            DuplicateDownloadAction.Items.Add(new ComboBoxItem() { Content = LanguageEngine.GetInstance().TranslationByKey("Download_Duplicate_Restart"), Tag = DownloadExistsActionEnum.Restart });
            DuplicateDownloadAction.SelectedValue = AntSingleton<AntConfigManager>.Instance.GetDownloadExistsAction();
        }

        private void SummaryTransparency_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The slider's double is truncated to an int before storing, so 37.8 is stored as 37;
            // the main window then reapplies opacity from config.
            AntSingleton<AntConfigManager>.Instance.SetSummaryWindowOpacity((int)SummaryTransparency.Value);
            if (this.MainWindow != null)
                MainWindow.SetSummaryWindowOpacity();
        }

        private void DropTransparency_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Same flow as the summary slider: truncate, store, then let the main window refresh
            // its drop box opacity.
            AntSingleton<AntConfigManager>.Instance.SetDropWindowOpacity((int)DropTransparency.Value);
            if (this.MainWindow != null)
                MainWindow.SetDropBoxOpacity();
        }

        /// <summary>
        /// Text that is empty, not a number or negative stores 0. For example "abc" gives 0, "-5"
        /// gives 0 and "30" gives 30. Each change is applied at once through ApplyNetworkTimeouts.
        /// </summary>
        private void ServerTimeout_TextChanged(object sender, TextChangedEventArgs e)
        {
            int t = 0;
            // TryParse fails on empty or non-numeric text and leaves t at 0; the `t >= 0` test
            // sends negatives to the else branch.
            if (int.TryParse(this.ServerTimeout.Text, out t) && t >= 0)
                AntSingleton<AntConfigManager>.Instance.SetServerTimeout(t);
            else
                AntSingleton<AntConfigManager>.Instance.SetServerTimeout(0);

            // Called after the value is stored, so the static apply step sees the new number.
            AntConfigManager.ApplyNetworkTimeouts();
        }

        private void ServerTimeoutRetry_TextChanged(object sender, TextChangedEventArgs e)
        {
            int t = 0;
            // Same rule as the server timeout box, for the retry value. Each keystroke stores at
            // once: typing "-5" stores 0 after "-" and again after "-5".
            if (int.TryParse(this.ServerTimeoutRetry.Text, out t) && t >= 0)
                AntSingleton<AntConfigManager>.Instance.SetServerTimeoutRetry(t);
            else
                AntSingleton<AntConfigManager>.Instance.SetServerTimeoutRetry(0);

            AntConfigManager.ApplyNetworkTimeouts();
        }

        private void ConnectionTimeout_TextChanged(object sender, TextChangedEventArgs e)
        {
            int t = 0;
            // Same parsing and zero fallback, for the connection timeout; "30 " with a trailing
            // space fails TryParse and stores 0.
            if (int.TryParse(this.ConnectionTimeout.Text, out t) && t >= 0)
                AntSingleton<AntConfigManager>.Instance.SetConnectionTimeout(t);
            else
                AntSingleton<AntConfigManager>.Instance.SetConnectionTimeout(0);

            AntConfigManager.ApplyNetworkTimeouts();
        }

        private void ConnectionTimeoutRetry_TextChanged(object sender, TextChangedEventArgs e)
        {
            int t = 0;
            // Same parsing and zero fallback, for the connection retry value, followed by the same
            // apply step.
            if (int.TryParse(this.ConnectionTimeoutRetry.Text, out t) && t >= 0)
                AntSingleton<AntConfigManager>.Instance.SetConnectionTimeoutRetry(t);
            else
                AntSingleton<AntConfigManager>.Instance.SetConnectionTimeoutRetry(0);

            AntConfigManager.ApplyNetworkTimeouts();
        }

        private void ButtonVirusBrowse_Click(object sender, RoutedEventArgs e)
        {
            // Browsing starts in the 32-bit Program Files folder, and the result replaces the
            // scanner path text; Save persists it later.
            Settings_VirusScanner.Text = Misc.BrowseFile(Misc.ProgramFilesx86());
        }

        private void DoubleClickAction_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing or rebuilding the items fires this with nothing added; returning here keeps
            // the stored choice unchanged.
            if (e.AddedItems.Count == 0)
                return;

            // The enum is read from the item's Tag, which SetupCombos set to a
            // DoubleClickActionEnum value, and stored right away without waiting for Save.
            var v = e.AddedItems[0] as ComboBoxItem;
            if (v != null)
                AntSingleton<AntConfigManager>.Instance.SetDoubleClickAction((DoubleClickActionEnum)v.Tag);
        }

        public void ReloadLocations()
        {
            // Delegates to the embedded save-locations control so it re-reads the list after a
            // location is added, edited or deleted.
            this.Settings_SaveLocations.RefreshLocations();
        }

        public void ReloadThemes()
        {
            // Replacing ItemsSource clears the selection, so the current theme guid is selected
            // again straight after.
            this.Settings_Theme.ItemsSource = ThemeChanger.Instance.List();
            this.Settings_Theme.SelectedValue = ThemeChanger.Instance.CurrentGuid;
        }

        public void SetLogWindowVisible(bool visible)
        {
            // Sets the checkbox only; the value is persisted on the next Save.
            this.ShowLogWindow.IsChecked = visible;
        }

        public void ReloadLanguages()
        {
            // Same refill-then-reselect order as ReloadThemes, so the combo ends on the engine's
            // selected language.
            Settings_Language.ItemsSource = LanguageEngine.GetInstance().GetLanguages();
            Settings_Language.SelectedValue = LanguageEngine.GetInstance().GetSelectedGuid();
        }

        private void MaxConnectionsCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Mirrors MaxDownloadsCombo_SelectionChanged: a non-string value returns early, and an
            // unchanged number writes nothing.
            string max = this.MaxConnectionsCombo.SelectedValue as string;
            if (max == null)
                return;

            int ma = 0;
            if (int.TryParse(max, out ma))
            {
                if (AntSingleton<AntConfigManager>.Instance.GetMaxConnections() != ma)
                {
                    AntSingleton<AntConfigManager>.Instance.SetMaxConnections(ma);
                    // A changed value is pushed to AntDownloadManager straight after it is stored,
                    // so new limits apply without waiting for Save.
                    AntDownloadManager.Instance.MaxConnections = ma;
                }
            }
        }

        private void ChecksumFailAction_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count == 0)
                return;

            // Tag holds a ChecksumFailOptionsEnum set by SetupCombos; the choice is stored as soon
            // as it is picked.
            var v = e.AddedItems[0] as ComboBoxItem;
            if (v != null)
                AntSingleton<AntConfigManager>.Instance.SetChecksumFailOption((ChecksumFailOptionsEnum)v.Tag);
        }

        private void MaxChecksumFailRestarts_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count == 0)
                return;

            var v = e.AddedItems[0] as ComboBoxItem;
            if (v != null)
            {
                int max = 0;
                // Unlike the other combos, the Tag here is expected to be a string; a non-string
                // Tag gives null, TryParse fails and nothing is stored.
                if (int.TryParse(v.Tag as string, out max))
                    AntSingleton<AntConfigManager>.Instance.SetMaxChecksumFailRestarts(max);
            }
        }

        #region Theme/Languages
        private void Settings_Theme_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Reassigning ItemsSource briefly clears the selection, and this check skips that null
            // state so no empty theme is applied.
            if (this.Settings_Theme.SelectedValue == null)
                return;

            string g = this.Settings_Theme.SelectedValue as string;
            // The theme is applied before it is stored, both using the same guid string.
            ThemeChanger.Instance.SetTheme(g);
            AntSingleton<AntConfigManager>.Instance.SetCurrentTheme(g);
        }

        private void Settings_Language_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Reads from the sender, so the handler relies on being attached to a ComboBox; a null
            // or non-string value is ignored.
            string g = (sender as ComboBox).SelectedValue as string;
            if (g != null)
            {
                AntSingleton<AntConfigManager>.Instance.SetLanguageGuid(g);
                // The guid is stored first and then the engine switches to that language.
                LanguageEngine.GetInstance().SelectLanguage(g);
            }
        }

        private void Button_ThemeEditor_Click(object sender, RoutedEventArgs e)
        {
            if (_themeEditor == null)
                _themeEditor = new ThemeEditor();

            _themeEditor.Show();
            // Show displays the shared editor, and ActivateWindow brings it forward if it was
            // already open.
            _themeEditor.ActivateWindow();
        }

        private void Button_LanguageEditor_Click(object sender, RoutedEventArgs e)
        {
            if (_languageEditor == null)
                _languageEditor = new LanguageEditorWindow();

            // Only Show is called here, with no activation step as for the theme editor.
            _languageEditor.Show();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Hyperlink link = sender as Hyperlink;
            // The link's target URI is opened through BrowserInfo instead of letting the hyperlink
            // navigate by itself.
            BrowserInfo.OpenWithBrowser(link.NavigateUri.ToString(), null, true);
        }
        #endregion
        #endregion

        #region Settings Handlers
        protected void SaveSettings_Click(object sender, EventArgs e)
        {
            // The result of Save is not checked here; a rate error has already been shown to the
            // user inside Save.
            this.Save();
        }

        /// <summary>
        /// Load fills this box from the stored value.
        /// </summary>
        private void ShowGettingStartedChecked_Click(object sender, RoutedEventArgs e)
        {
            // Stored at once on click; Save also writes this checkbox, so both paths store the
            // same value.
            AntSingleton<AntConfigManager>.Instance.SetShowGettingStarted((sender as CheckBox).IsChecked.Value);
        }

        private void ShowDropBox_Click(object sender, RoutedEventArgs e)
        {
            // The visibility is stored first, so ShowHideDropBox reads the new setting when it
            // updates the drop box.
            AntSingleton<AntConfigManager>.Instance.SetDropWindowVisible((sender as CheckBox).IsChecked.Value);
            if (this.MainWindow != null)
                MainWindow.ShowHideDropBox();
        }

        private void ShowSummary_Click(object sender, RoutedEventArgs e)
        {
            // Same store-then-refresh order as the drop box toggle, for the summary window.
            AntSingleton<AntConfigManager>.Instance.SetSummaryWindowVisible((sender as CheckBox).IsChecked.Value);
            if (this.MainWindow != null)
                MainWindow.ShowHideSummary();
        }

        protected void Button_CloseSettings(object sender, EventArgs e)
        {
            // Settings are saved before listeners are told the control is closing, so they see the
            // updated config.
            this.Save();
            if (OnClose != null)
                OnClose(this, new EventArgs());
        }

        private void Hyperlink_ShowWelcome(object sender, RequestNavigateEventArgs e)
        {
            if (this.MainWindow != null)
                MainWindow.ShowWelcomeScreen();
        }
        #endregion

        #region Locations
        protected void OnAddSaveLocation(object sender, SaveLocationsControl.SaveLocationEventArgs args)
        {
            // Passing null asks the main window's location editor for a new entry rather than an
            // existing one.
            if (this.MainWindow != null)
                MainWindow.OpenEditLocation(null);
        }

        protected void OnEditSaveLocation(object sender, SaveLocationsControl.SaveLocationEventArgs args)
        {
            // Looks up the location by Guid among SaveLocationCopies; when no copy matches, loc is
            // null and the call below behaves like adding a new location.
            AntConfigManager.SaveLocation loc = AntSingleton<AntConfigManager>.Instance.SaveLocationCopies().Where(p => p.Guid == args.Guid).FirstOrDefault();
            if (this.MainWindow != null)
                MainWindow.OpenEditLocation(loc);
        }

        protected void OnDeleteSaveLocation(object sender, SaveLocationsControl.SaveLocationEventArgs args)
        {
            // Deletion goes ahead only when the user answers yes in the translated confirmation
            // dialog.
            if (!ShowConfirm(LanguageEngine.GetInstance().TranslationByKey("Message_Confirm"), LanguageEngine.GetInstance().TranslationByKey("EditCategory_ConfirmDelete"), AntConfirmWindow.AntConfirmMode.YesNo))
                return;

            if (this.MainWindow != null)
                MainWindow.DeleteLocation(args.Guid);
        }
        #endregion

        private void DuplicateDownloadAction_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count == 0)
                return;

            // Same pattern as the other enum combos: the DownloadExistsActionEnum comes from the
            // item's Tag and is stored immediately.
            var v = e.AddedItems[0] as ComboBoxItem;
            if (v != null)
                AntSingleton<AntConfigManager>.Instance.SetDownloadExistsAction((DownloadExistsActionEnum)v.Tag);
        }
    }
}
