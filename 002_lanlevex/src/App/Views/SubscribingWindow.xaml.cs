/*
 * On load, registers two handlers through ContentHost.AddClosed. One closes this window, and the
 * other copies e.bec() into the title. The window is then passed to WindowHelper2.agh.
 */
namespace App.Views
{
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using MahApps.Metro.Controls;
	
	public sealed partial class SubscribingWindow : MetroWindow
	{
		public SubscribingWindow()
		{
			InitializeComponent();
			this.Loaded += OnLoaded;
		}
		
		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			this.ContentHost.AddClosed(new EventHandler<EventArgs>(OnClosed));
			this.ContentHost.AddClosed(new EventHandler<DownloadPanel.StatusEventArgs>(OnStatusChanged));
			WindowHelper2.agh(this);
		}
		
		private void OnStatusChanged(object sender, DownloadPanel.StatusEventArgs e)
        {
            this.Title = e.bec();
        }

        private void OnClosed(object sender, EventArgs e)
        {
            this.Close();
        }
	}
}
