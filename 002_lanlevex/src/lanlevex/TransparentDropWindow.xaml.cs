/*
 * Small transparent window that acts as a drop target for URLs. Dragged text is accepted only when
 * Misc.IsValidUrl passes, and a drop passes the result of Misc.GetUrl to the main window's
 * ShowAddDownload. Left-button drags move the window, right clicks are swallowed, and a double
 * click activates the main window. Close requests and minimize or maximize are undone.
 */
using System.ComponentModel;
using System.Windows.Controls;
using easy.vpn.BO;
using MahApps.Metro.Controls;
using System;
using System.Windows;
using System.Windows.Input;
using draveNo;

namespace lanlevex
{
    public partial class TransparentDropWindow
    {
        public TransparentDropWindow()
        {
            InitializeComponent();
			AllowsTransparency = true;
			Closing += TransparentDropWindow_Closing;
        }

		private void TransparentDropWindow_Closing(object sender, CancelEventArgs e)
		{
			// Every close request is cancelled, so Close() never takes this window down.
			e.Cancel = true;
		}

		private void MetroWindow_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// DragMove throws if the left button is no longer down when it runs; the empty catch
			// ignores that.
			try
			{
				if (e.ChangedButton == MouseButton.Left)
				{
					DragMove();
				}
				else
				{
					e.Handled = true;
				}
			}
			catch (Exception)
			{
			}
		}

		private void MetroWindow_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			if (e.ChangedButton == MouseButton.Right)
			{
				// Handling right presses in the preview stage stops them before the window or its
				// children see them.
				e.Handled = true;
			}
		}

		private void MetroWindow_DragEnter(object sender, DragEventArgs e)
		{
			if (!e.Data.GetDataPresent(DataFormats.Text) || sender == e.Source)
			{
				e.Effects = DragDropEffects.None;
				return;
			}

			string s = e.Data.GetData(DataFormats.Text).ToString();

			if (!Misc.IsValidUrl(s))
			{
				e.Effects = DragDropEffects.None;
				return;
			}

			// Move is the only effect offered, and only for text that passes the URL check.
			e.Effects = DragDropEffects.Move;
		}

		private void MetroWindow_Drop(object sender, DragEventArgs e)
		{
			if (!e.Data.GetDataPresent(DataFormats.Text))
				return;
			var s = e.Data.GetData(DataFormats.Text).ToString();
			string url = Misc.GetUrl(s);
			// An empty result from GetUrl means no usable URL, so the drop is ignored.
			if (url == string.Empty)
				return;

			// Assumes the main window is an dalreVelWindow; any other type gives null and the call
			// throws.
			dalreVelWindow mw = Application.Current.MainWindow as dalreVelWindow;
			mw.ShowAddDownload(url, null, false, null, "", "", false, false);
		}

		private void MetroWindow_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			dalreVelWindow myMainWindow = Application.Current.MainWindow as dalreVelWindow;
			myMainWindow.ActivateWindow();
		}

		private void MetroWindow_StateChanged(object sender, EventArgs e)
		{
			// Any minimize or maximize is reverted at once, keeping the window in its normal
			// state.
			WindowState = WindowState.Normal;
		}
    }
}
