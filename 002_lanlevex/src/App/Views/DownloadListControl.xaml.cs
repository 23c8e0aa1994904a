using ant.download.api;
using System.Windows;
using System.Windows.Controls;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Markup;

namespace App.Views
{
    public sealed class DownloadListControl : UserControl, IComponentConnector, IStyleConnector
    {
        internal Border itemBorder;
        internal LineChart chart;
        internal ListBox itemList;
        private bool _contentLoaded;
        public DownloadListControl()
        {
            this.InitializeComponent();
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(DownloadListControl_DataContextChanged);
        }

        void DownloadListControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            DownloadListViewModel vm = this.DataContext as DownloadListViewModel;
            if (vm == null)
                return;

            itemList.ItemsSource = vm.DataList;
        }

        private void FtpDownloadlist_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            itemList.SelectedItem = null;
        }

        protected  void OnDownloadClicked(object sender, RoutedEventArgs e)
        {
            try{
            var item = itemList.ContainerFromElement((sender as Button)) as ListBoxItem;
            var downfile = item.Content as DownloadItem;
            if (downfile != null)
                AntDownloadManager.getInstance().CancelDownloadByGuid(downfile.Guid, null);
            }
            catch (Exception) { }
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
            Uri resourceLocater = new System.Uri("/easyFTP;component/downloadingfile.xaml", UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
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
                    this.itemBorder = (Border)target;
                    break;
                case 2:
                    this.chart = (LineChart)target;
                    break;
                case 3:
                    this.itemList = (ListBox)target;
                    this.itemList.SelectionChanged += new SelectionChangedEventHandler(FtpDownloadlist_SelectionChanged);
                    break;
                default:
                    this._contentLoaded = true;
                    break;
            }
        }

        /// <summary>
        /// Connect
        /// </summary>
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [EditorBrowsable(EditorBrowsableState.Never), DebuggerNonUserCode]
        void IStyleConnector.Connect(int connectionId, object target)
        {
            if (connectionId == 4)
                ((Button)target).Click += new RoutedEventHandler(OnDownloadClicked);
        }
    }
}
