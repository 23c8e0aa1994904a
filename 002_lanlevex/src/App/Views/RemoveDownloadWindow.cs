using System;
using System.Windows;

namespace App.Views
{

    public sealed class RemoveDownloadWindow : MahApps.Metro.Controls.MetroWindow, System.Windows.Markup.IComponentConnector
    {
        internal lanlevex.RemoveDownloadControl DownloadRemover;
        private bool _contentLoaded;

        public RemoveDownloadWindow()
        {
            this.InitializeComponent();
            this.Loaded += this.OnLoaded;
            this.Unloaded += this.OnUnloaded;
            this.Title = ninja.LanguageEngine.GetInstance().TranslationByKey(StringTable.Get(-1412749278));
        }

        private void OnUnloaded(object sender, RoutedEventArgs args)
        {
            ninja.LanguageEngine.GetInstance().RemoveLanguageChanged(this.OnLanguageChanged);
        }

        private void OnLoaded(object sender, RoutedEventArgs args)
        {
            ninja.LanguageEngine.GetInstance().AddLanguageChanged(this.OnLanguageChanged);
        }

        private void OnLanguageChanged(object sender, ninja.LanguageEngine.LanguageChangedArgs e)
        {
            this.Title = ninja.LanguageEngine.GetInstance().TranslationByKey(StringTable.Get(-1412749278));
        }

        private void l1lilliIililI(object sender, EventArgs e)
        {
            this.Close();
        }

        [System.Diagnostics.DebuggerNonUserCode, System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }

            this._contentLoaded = true;

            var resourceLocator = new Uri(StringTable.Get(-1412749250), UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocator);
        }

        [System.Diagnostics.DebuggerNonUserCode, System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0"), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            if (connectionId == 1)
            {
                this.DownloadRemover = ((lanlevex.RemoveDownloadControl)(target));
                this.DownloadRemover.Removed += this.l1lilliIililI;
                return;
            }
            this._contentLoaded = true;
        }

        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0"), System.Diagnostics.DebuggerNonUserCode]
        internal System.Delegate CreateEventDelegate(System.Type delegateType, string methodName)
        {
            return System.Delegate.CreateDelegate(delegateType, this, methodName);
        }
    }
}
