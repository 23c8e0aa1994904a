using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using MahApps.Metro.Controls;
using ant.download.api;
using lanlevex;
using lanlevex.api;
using ninja;
using App.Views;

namespace draveNo
{
    /// <summary>
    /// The main window. It sets the program going (language, theme, log, download engine, browser
    /// monitor, clipboard monitor, summary window and drop box), shows the download list and opens
    /// every other screen. The other windows reach it through Application.Current.MainWindow.
    /// Each screen's opener sits in a partial file next to this one (dalreVelWindow.*.cs); the
    /// partial methods declared here do nothing while that file is not part of the build.
    /// </summary>
    public partial class dalreVelWindow : MetroWindow
    {
        /// <summary>
        /// Raised after queues or save locations change, so that open screens reload their pickers.
        /// </summary>
        public event EventHandler<EventArgs> OnListUpdated;

        /// <summary>
        /// The window that asked for a queue or save-location editor; it is brought back to the
        /// front when the editor closes.
        /// </summary>
        public MetroWindow ReturnWindow { get; set; }

        private DownloadList.ListStyle _listStyle;

        private readonly ModeToggleControl ListStyleToggle = new ModeToggleControl();

        public dalreVelWindow()
        {
            InitializeComponent();

            LoggingBO.Instance.Dispatcher = Dispatcher;

            // Language: the built-in one plus the files in the user's language folder.
            LanguageEngine.GetInstance().SetLanguageFolder(Path.Combine(AntHelpers.UserDataFolder, "languages"));
            LanguageEngine.GetInstance().RegisterDispatcher(Dispatcher);
            LanguageEngine.GetInstance().Reload();
            LanguageEngine.GetInstance().SelectLanguage(Config.GetLanguageGuid());

            // Raises OnThemeChanged, which builds the themed brushes and icons (App.ChangeMergedResources).
            ThemeChanger.Instance.SetTheme(Config.GetCurrentTheme());

            // A first start has no stored size yet and keeps the size and place of the XAML.
            AntConfigManager.WindowRect rect = Config.GetMainWindow();
            if (rect.Width > 0 && rect.Height > 0)
            {
                Left = rect.Left;
                Top = rect.Top;
                Width = rect.Width;
                Height = rect.Height;
            }
            Topmost = Config.GetMainAlwaysOnTop();
            if (Config.GetStartMinimized())
                WindowState = WindowState.Minimized;

            // Raises ModeChanged, which puts the list of that style in place.
            _listStyle = Config.DefaultListStyle();
            ListStyleToggle.leftButton.Content = new System.Windows.Controls.Image { Width = 16, Height = 16 };
            ListStyleToggle.rightButton.Content = new System.Windows.Controls.Image { Width = 16, Height = 16 };
            ((FrameworkElement)ListStyleToggle.leftButton.Content).SetResourceReference(System.Windows.Controls.Image.SourceProperty, "Images_List_List");
            ((FrameworkElement)ListStyleToggle.rightButton.Content).SetResourceReference(System.Windows.Controls.Image.SourceProperty, "Images_List_Grid");
            ListStyleToggle.ModeChanged += ListStyleToggle_ModeChanged;
            ListStyleHost.Content = ListStyleToggle;
            ListStyleToggle.Mode(_listStyle);
        }

        private static AntConfigManager Config
        {
            get { return AntSingleton<AntConfigManager>.Instance; }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            StartEngine();
            StartBrowserMonitor();
            StartClipboardMonitor();
            ShowHideSummary();
            ShowHideDropBox();
            if (Config.GetLogWindowVisible())
                OpenLog();

            if (Config.GetShowGettingStarted())
                ShowWelcomeScreen();

            if (Config.GetCheckUpdatesOnStartup())
                CheckForUpdatesAtStart();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Tells the summary window that its closing is the program's, so it keeps its setting.
            Config.Loaded(true);

            StopClipboardMonitor();
            StopBrowserMonitor();
            StopEngine();
            SaveWindowPlaces();

            AntConfigManager.WindowRect rect = Config.GetMainWindow();
            rect.Left = RestoreBounds.Left;
            rect.Top = RestoreBounds.Top;
            rect.Width = RestoreBounds.Width;
            rect.Height = RestoreBounds.Height;
            Config.Save();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // The summary window and the drop box cancel their own closing, so they are closed here.
            Application.Current.Shutdown();
        }

        #region List style
        private void ListStyleToggle_ModeChanged(object sender, ModeToggleControl.ModeChangedEventArgs e)
        {
            // Each style keeps its own window size.
            if (IsLoaded && e.Mode() != _listStyle)
            {
                Config.WindowSize(_listStyle, new AntConfigManager.WindowRect { Left = Left, Top = Top, Width = Width, Height = Height });
                AntConfigManager.WindowRect size = Config.WindowSize(e.Mode());
                if (size != null)
                {
                    Width = size.Width;
                    Height = size.Height;
                }
            }

            _listStyle = e.Mode();
            Config.ApplyListStyle(_listStyle);
            ShowList(_listStyle);
            UpdateDownloadList(true);
        }

        /// <summary>Puts the grid (DownloadListView) or the card list (DownloadListBox) in ListHost.</summary>
        partial void ShowList(DownloadList.ListStyle style);
        #endregion

        #region Toolbar
        private void Toolbar_Add_Click(object sender, RoutedEventArgs e)
        {
            ShowAddDownload(null, null, false, null, "", "", false, false);
        }

        private void Toolbar_AddMedia_Click(object sender, RoutedEventArgs e)
        {
            OpenAddMedia(null);
        }

        private void Toolbar_StartQueue_Click(object sender, RoutedEventArgs e)
        {
            StartQueue(true);
        }

        private void Toolbar_StopQueue_Click(object sender, RoutedEventArgs e)
        {
            StartQueue(false);
        }

        private void Toolbar_Log_Click(object sender, RoutedEventArgs e)
        {
            OpenLog();
        }

        private void Toolbar_Password_Click(object sender, RoutedEventArgs e)
        {
            OpenLogins();
        }

        private void Toolbar_Settings_Click(object sender, RoutedEventArgs e)
        {
            OpenSettings();
        }

        /// <summary>AddMediaWindow; a URL (from the clipboard) is loaded at once.</summary>
        partial void OpenAddMedia(string url);
        partial void StartQueue(bool start);
        partial void OpenLog();
        partial void OpenLogins();
        partial void OpenSettings();
        #endregion

        #region Members the other screens call
        /// <summary>
        /// Opens the add-download screen. The arguments go to the AddDownloadControl properties of
        /// the same order: StartUrl, Headers, StarightToVerify, Filename, Referer, Options, IsMedia,
        /// IgnoreDuplicate.
        /// </summary>
        public void ShowAddDownload(string url, System.Collections.Generic.Dictionary<string, string> headers, bool straightToVerify, string filename, string referer, string options, bool isMedia, bool ignoreDuplicate)
        {
            OpenAddDownload(url, headers, straightToVerify, filename, referer, options, isMedia, ignoreDuplicate);
        }

        /// <summary>Reloads the download list from the engine; true also reloads the queue picker and tells the open pickers.</summary>
        public void UpdateDownloadList(bool notify)
        {
            FillList();
            if (notify)
                QueueSelector.ReloadCurrent();

            if (notify && OnListUpdated != null)
                OnListUpdated(this, new EventArgs());
        }

        /// <summary>Opens the queue editor; null adds a new queue.</summary>
        public void OpenEditQueue(AntQueueInfo queue)
        {
            OpenQueueEditor(queue);
        }

        public void DeleteQueue(string guid)
        {
            RemoveQueue(guid);
            UpdateDownloadList(true);
        }

        /// <summary>Opens the save-location editor; null adds a new location.</summary>
        public void OpenEditLocation(AntConfigManager.SaveLocation location)
        {
            OpenLocationEditor(location);
        }

        public void DeleteLocation(string guid)
        {
            Config.RemoveSaveLocation(guid);
            UpdateDownloadList(true);
        }

        /// <summary>Called by the language editor after it changed the languages; the open settings screen follows.</summary>
        public void ReloadLanguages()
        {
            LanguageEngine.GetInstance().Reload();
            LanguageEngine.GetInstance().SelectLanguage(Config.GetLanguageGuid());

            foreach (Window w in OwnedWindows)
            {
                lanlevex.SettingsWindow settings = w as lanlevex.SettingsWindow;
                if (settings != null)
                    settings.Details.ReloadLanguages();
            }
        }

        public void SetSummaryWindowOpacity()
        {
            SetSummaryOpacity(Config.GetSummaryWindowOpacity() / 100.0);
        }

        public void SetDropBoxOpacity()
        {
            SetDropOpacity(Config.GetDropWindowOpacity() / 100.0);
        }

        public void ShowHideDropBox()
        {
            ShowDropBox(Config.GetDropWindowVisible());
        }

        public void ShowHideSummary()
        {
            ShowSummary(Config.GetSummaryWindowVisible());
        }

        public void ShowWelcomeScreen()
        {
            OpenWelcome();
        }

        /// <summary>Brings back the window that opened an editor, once the editor is done.</summary>
        private void BackToReturnWindow()
        {
            if (ReturnWindow != null)
                ReturnWindow.ActivateWindow();
            ReturnWindow = null;
        }

        partial void OpenAddDownload(string url, System.Collections.Generic.Dictionary<string, string> headers, bool straightToVerify, string filename, string referer, string options, bool isMedia, bool ignoreDuplicate);
        partial void FillList();
        partial void OpenQueueEditor(AntQueueInfo queue);
        partial void RemoveQueue(string guid);
        partial void OpenLocationEditor(AntConfigManager.SaveLocation location);
        partial void SetSummaryOpacity(double opacity);
        partial void SetDropOpacity(double opacity);
        partial void ShowDropBox(bool visible);
        partial void ShowSummary(bool visible);
        partial void OpenWelcome();
        #endregion

        #region Services
        partial void StartEngine();
        partial void StopEngine();
        partial void StartBrowserMonitor();
        partial void StopBrowserMonitor();
        partial void StartClipboardMonitor();
        partial void StopClipboardMonitor();
        /// <summary>Stores where the summary window, the drop box and the log window are.</summary>
        partial void SaveWindowPlaces();
        #endregion
    }
}
