/*
 * Always-open drop target. It accepts dragged text that easy.vpn.BO.Misc.dqh approves, turns that
 * text into a string with Misc.cvy when it is dropped, and hands the string to the main window's
 * cds method. It can be dragged with the left button, swallows right clicks, refuses to close or
 * leave the normal state, and on double-click passes the main window to WindowHelper2.agh.
 */
namespace App.Views
{
	using System;
	using System.ComponentModel;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Media.Animation;
	using MahApps.Metro.Controls;
	using MahApps.Metro.Controls.Dialogs;
	using draveNo;
	using System.Windows.Input;
	
	public sealed partial class DropTargetWindow : MetroWindow
	{
		public DropTargetWindow()
		{
			InitializeComponent();
			
			// Transparency has to be set before the window is first shown, because WPF throws if
			// it changes afterwards.
			this.AllowsTransparency = true;
			this.Closing += OnClosing;
		}
		private void OnClosing(object sender, CancelEventArgs e)
        {
            // Every close request is canceled, so Close() calls and the title-bar button both
            // leave this window open.
            e.Cancel = true;
        }

        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove only works while the left button is down. Other buttons are marked
                // handled, and any exception DragMove raises is ignored.
                if (e.ChangedButton == System.Windows.Input.MouseButton.Left)
                    this.DragMove();
                else
                    e.Handled = true;
            }
            catch (Exception)
            {
            }
        }

        private void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Marking right clicks handled in the tunneling phase stops them from reaching
            // bubbling MouseDown handlers such as OnMouseDown.
            if (e.ChangedButton == System.Windows.Input.MouseButton.Right)
                e.Handled = true;
        }

        private void OnDragEnter(object sender, DragEventArgs e)
        {
            // Rejects drags with no text, and events whose source is the handling element itself.
            // The effect chosen here drives the drag cursor.
            if (!e.Data.GetDataPresent(DataFormats.Text) || sender == e.Source)
            {
                e.Effects = DragDropEffects.None;
                return;
            }

            string strData = e.Data.GetData(DataFormats.Text).ToString();
            if (!easy.vpn.BO.Misc.dqh(strData))
            {
                e.Effects = DragDropEffects.None;
                return;
            }

            e.Effects = DragDropEffects.Move;
        }

        private void OnDrop(object sender, DragEventArgs e)
        {
            string strData = e.Data.GetData(DataFormats.Text).ToString();
            string strUrl = easy.vpn.BO.Misc.cvy(strData);

            // When cvy returns an empty string, the drop ends without touching the main window.
            if (strUrl == string.Empty)
                return;

            dalreVelWindow antWindow = System.Windows.Application.Current.MainWindow as dalreVelWindow;
            // Assumes the main window is an dalreVelWindow; any other type makes antWindow null.
            antWindow.cds(strUrl, null, false, null, string.Empty, string.Empty, false, false);
        }

        private void OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            dalreVelWindow antWindow = System.Windows.Application.Current.MainWindow as dalreVelWindow;
            WindowHelper2.agh(antWindow);
        }

        private void OnStateChanged(object sender, EventArgs e)
        {
            // Any minimize or maximize is reverted to Normal at once.
            this.WindowState = WindowState.Normal;
        }
	}
}
