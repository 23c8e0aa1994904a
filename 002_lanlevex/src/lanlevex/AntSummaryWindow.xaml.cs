/*
 * A window that hides instead of closing and can be dragged with the left mouse button. Closing is
 * cancelled and the window is only hidden, so the same instance can be shown again. The hidden
 * state is written to AntConfigManager only when Loaded() returns false. Presses of other mouse
 * buttons are marked handled. A double-click activates the main window when it is a
 * dalreVelWindow.
 */
using System;
using MahApps.Metro.Controls;
using System.Windows;
using System.Windows.Input;
using ant.download.api;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using ninja;
using draveNo;
using System.ComponentModel;

namespace lanlevex
{
    /// <summary>
    /// Interaction logic for AntSummaryWindow.xaml
    /// </summary>
    public partial class AntSummaryWindow : MetroWindow
    {
        public AntSummaryWindow()
        {
            InitializeComponent();
            this.MouseDown += new MouseButtonEventHandler(MetroWindow_MouseDown);
            this.Closing += new System.ComponentModel.CancelEventHandler(AntSummaryWindow_Closing);
        }

        void AntSummaryWindow_Closing(object sender, CancelEventArgs e)
        {
            // Cancelling the close keeps this instance alive, so a later show can reuse it instead
            // of needing a new window.
            e.Cancel = true;
            Visibility = System.Windows.Visibility.Hidden;
            if (!AntSingleton<AntConfigManager>.Instance.Loaded())
                AntSingleton<AntConfigManager>.Instance.SetSummaryWindowVisible(false);
        }

        private void MetroWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws if the left button is no longer down when it runs, and any exception
            // here is discarded.
            try
            {
                if (e.ChangedButton == MouseButton.Left)
                    DragMove();
                else
                    e.Handled = true;
            }
            catch (Exception ) {}
        }
        private void MetroWindow_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Marked handled so the double-click does not bubble further; does nothing when the
            // main window is not an dalreVelWindow.
            e.Handled = true;
            dalreVelWindow dalreVel = Application.Current.MainWindow as dalreVelWindow;
            if (dalreVel == null)
                return;
            dalreVel.ActivateWindow();
        }
    }
}
