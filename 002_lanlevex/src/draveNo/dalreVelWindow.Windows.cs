using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using ant.download.api;
using easy.vpn.BO;
using lanlevex;

namespace draveNo
{
    /// <summary>
    /// The windows that live beside the main window (summary, drop box, log) and the clipboard
    /// monitor. Each window is made once and then shown or hidden; its place is kept in the settings.
    /// </summary>
    public partial class dalreVelWindow
    {
        private AntSummaryWindow _summaryWindow;
        private AntDownloadSummaryData _summary;
        private DispatcherTimer _summaryTimer;
        private TransparentDropWindow _dropBox;
        private global::App.Views.SettingsWindow _logWindow;

        partial void ShowSummary(bool visible)
        {
            if (_summaryWindow == null && visible)
            {
                _summaryWindow = Place(new AntSummaryWindow(), Config.GetSummaryWindow());
                // Made once the languages have loaded, so its first text is translated.
                _summary = new AntDownloadSummaryData();
                _summaryWindow.Summary.DataContext = _summary;
                SetSummaryWindowOpacity();

                // The engine fills the rows, the count and one rate sample a second for the chart.
                _summaryTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
                _summaryTimer.Tick += (s, a) => AntDownloadManager.Instance.UpdateSummary(_summary);
                _summaryTimer.Start();
            }
            if (_summaryWindow != null)
                _summaryWindow.Visibility = visible ? Visibility.Visible : Visibility.Hidden;
        }

        partial void SetSummaryOpacity(double opacity)
        {
            if (_summaryWindow != null)
                _summaryWindow.Opacity = opacity;
        }

        partial void ShowDropBox(bool visible)
        {
            if (_dropBox == null && visible)
            {
                _dropBox = Place(new TransparentDropWindow(), Config.GetDropWindow());
                SetDropBoxOpacity();
            }
            if (_dropBox != null)
                _dropBox.Visibility = visible ? Visibility.Visible : Visibility.Hidden;
        }

        partial void SetDropOpacity(double opacity)
        {
            if (_dropBox != null)
                _dropBox.Opacity = opacity;
        }

        partial void OpenLog()
        {
            if (_logWindow == null)
            {
                try
                {
                    _logWindow = Place(new global::App.Views.SettingsWindow(), Config.GetLogWindow());
                }
                catch (Exception ex)
                {
                    // The log window's layout is named through the hidden string table and may
                    // not load; the program goes on without it.
                    LoggingBO.Instance.Log(ex.Message, 3, ex);
                    return;
                }
            }
            _logWindow.Show();
            _logWindow.Activate();
            Config.SetLogWindowVisible(true);
        }

        /// <summary>Called by the log window when it hides itself.</summary>
        public void syncUI()
        {
            Config.SetLogWindowVisible(false);
        }

        partial void SaveWindowPlaces()
        {
            Keep(_summaryWindow, Config.GetSummaryWindow());
            Keep(_dropBox, Config.GetDropWindow());
            Keep(_logWindow, Config.GetLogWindow());
        }

        /// <summary>Puts the window where it was last; with no stored size it keeps its own.</summary>
        private static T Place<T>(T window, AntConfigManager.WindowRect rect) where T : Window
        {
            if (rect.Width > 0 && rect.Height > 0)
            {
                window.Left = rect.Left;
                window.Top = rect.Top;
                window.Width = rect.Width;
                window.Height = rect.Height;
            }
            return window;
        }

        private static void Keep(Window window, AntConfigManager.WindowRect rect)
        {
            if (window == null)
                return;
            rect.Left = window.Left;
            rect.Top = window.Top;
            rect.Width = window.Width;
            rect.Height = window.Height;
        }

        partial void StartClipboardMonitor()
        {
            ClipboardMonitor.AddClipboardChanged(Clipboard_Changed);
            ClipboardMonitor.StartMonitoring();
        }

        partial void StopClipboardMonitor()
        {
            ClipboardMonitor.RemoveClipboardChanged(Clipboard_Changed);
            ClipboardMonitor.StopMonitoring();
        }

        /// <summary>
        /// Runs on the watcher's thread. While MonitorClipboard is set, a copied link to a media
        /// site opens the add-media screen, and a link to a file with a watched extension opens
        /// the add screen.
        /// </summary>
        private void Clipboard_Changed(ClipboardFormat format, object data)
        {
            string text = data as string;
            if (text == null)
                return;

            string url;
            Misc.ClipboardLink action = Misc.ClipboardLinkAction(text, out url);
            if (action == Misc.ClipboardLink.AddMedia)
                Dispatcher.BeginInvoke(new Action(() => OpenAddMedia(url)));
            else if (action == Misc.ClipboardLink.AddDownload)
                Dispatcher.BeginInvoke(new Action(() => ShowAddDownload(url, null, false, null, "", "", false, false)));
        }
    }
}
