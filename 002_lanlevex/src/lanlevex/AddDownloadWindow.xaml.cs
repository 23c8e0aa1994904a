/*
 * Hosts the Details control in a window. Once loaded, it subscribes to the control's close and
 * title events, so the control can close the window and set its title, then brings the window to
 * the foreground.
 */
using System;
using System.Windows;
using MahApps.Metro.Controls;
using System.Windows.Forms;
using ant.download.api;


namespace lanlevex
{
    public partial class AddDownloadWindow : MetroWindow
    {

        public AddDownloadWindow()
        {
            InitializeComponent();
            Loaded += AddDownloadWindow_Loaded;
        }

        void AddDownloadWindow_Loaded(object sender, RoutedEventArgs e)
        {
            Details.OnClose += AddDownload_OnClose;
            Details.OnSetTitle += AddDownload_OnSetTitle;

            //Foreground the window
            this.ActivateWindow();
        }

        void AddDownload_OnSetTitle(object sender, AddDownloadControl.SetTitleEventArgs e)
        {
            this.Title = e.Title;
        }

        void AddDownload_OnClose(object sender, EventArgs e)
        {
            Close();
        }
    }
}
