#pragma warning disable 1591

namespace lanlevex
{
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Markup;
    using System.Windows.Navigation;
    using System.Windows.Media.Animation;
    using System.Linq;
    using WpfLocalization;
    using global::App.Views;
    using lanlevex.api;
    using BrowserKind = lanlevex.api.BrowserEnum;
    
    
    /// <summary>
    /// InstallPluginList
    /// </summary>
    public sealed class InstallPluginList : UserControl, IComponentConnector, IStyleConnector
    {

        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        internal System.Windows.Controls.ItemsControl pluginList;

        private bool contentLoaded;

        public InstallPluginList()
        {
            this.InitializeComponent();
            this.Loaded += new RoutedEventHandler(this.OnLoaded);
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.pluginList.ItemsSource = from info in BrowserInfo.GetKnownBrowsers()
                                          where info.InstallLink != null && info.InstallLink.Length > 0
                                          select info;
        }

        private void OnInstallLinkNavigate(object sender, RequestNavigateEventArgs e)
        {
            var browser = sender as Hyperlink;
            BrowserKind type = (BrowserKind)browser.Tag;
            BrowserInfo.OpenWithBrowser(browser.NavigateUri.ToString(), new BrowserKind?(type), true);
        }

        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent()
        {
            if (this.contentLoaded)
            {
                return;
            }
            this.contentLoaded = true;
            System.Uri resourceLocater = new System.Uri(StringTable.Get(-1412745964), System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            if (connectionId == 1)
            {
                this.pluginList = ((System.Windows.Controls.ItemsControl)(target));
            }
            else
            {
                this.contentLoaded = true;
            }
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IStyleConnector.Connect(int connectionId, object target)
        {
            if (connectionId == 2)
            {
                ((System.Windows.Documents.Hyperlink)(target)).RequestNavigate += new System.Windows.Navigation.RequestNavigateEventHandler(this.OnInstallLinkNavigate);
            }
        }
    }
}
