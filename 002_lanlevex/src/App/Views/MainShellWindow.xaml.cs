using ant.download.api;
using MahApps.Metro.Controls;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

namespace App.Views
{
    public sealed class MainShellWindow : MetroWindow, IComponentConnector
    {
        internal DownloadListControl contentView;
        private bool _contentLoaded;

        public MainShellWindow()
        {
            this.InitializeComponent();

            this.Closing += new System.ComponentModel.CancelEventHandler(MainShellWindow_Closing);
            this.MouseDown += new System.Windows.Input.MouseButtonEventHandler(MainShellWindow_MouseDown);
        }

        void MainShellWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = true;
            this.Visibility = System.Windows.Visibility.Hidden;
            if (!Singleton<AntConfigManager>.GetInstance().Loaded())
                Singleton<AntConfigManager>.GetInstance().SetSummaryWindowVisible(false);
        }

        private void MainShellWindow_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                if (e.ChangedButton == System.Windows.Input.MouseButton.Left)
                    this.DragMove();
                else
                    e.Handled = true;
            }
            catch (Exception)
            {
            }
        }

        private void MetroWindow_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;

            var mainWin = Application.Current.MainWindow as draveNo.dalreVelWindow;
            if (mainWin == null)
                return;

            WindowRegistry.RestoreWindow(mainWin);
        }



        /// <summary>
        /// InitializeComponent
        /// </summary>
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (this._contentLoaded)
                return;
            this._contentLoaded = true;
            Uri resourceLocator = new System.Uri("/easyFTP;component/easyftpwindow.xaml", UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocator);
        }

        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [DebuggerNonUserCode]
        internal Delegate CreateEventDelegate(Type delegateType, string handler)
        {
            return System.Delegate.CreateDelegate(delegateType, this, handler);
        }

        /// <summary>
        /// Connect
        /// </summary>
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [EditorBrowsable(EditorBrowsableState.Never), DebuggerNonUserCode]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    ((MainShellWindow)target).MouseDoubleClick += new System.Windows.Input.MouseButtonEventHandler(MetroWindow_MouseDoubleClick);
                    return;
                case 2:
                    this.contentView = (DownloadListControl)target;
                    return;
                default:
                    this._contentLoaded = true;
                    return;
            }
        }
    }
}
