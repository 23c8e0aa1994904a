using MahApps.Metro.Controls;
using ninja;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Markup;

namespace App.Views
{
    public sealed class AboutWindow : MetroWindow, IComponentConnector
    {
        private bool _contentLoaded;

        public AboutWindow()
        {
            this.InitializeComponent();

            this.Loaded += new RoutedEventHandler(AboutWindow_Loaded);
            this.Unloaded += new RoutedEventHandler(AboutWindow_Unloaded);
            this.Title = LanguageEngine.GetInstance().TranslationByKey(StringLookup.Get(-1412750834));
        }

        void AboutWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            LanguageEngine.GetInstance().RemoveLanguageChanged(Localise);
        }

        void Localise(object sender, ninja.LanguageEngine.LanguageChangedArgs e)
        {
            this.Title = LanguageEngine.GetInstance().TranslationByKey(StringLookup.Get(-1412750834));
        }

        void AboutWindow_Loaded(object sender, RoutedEventArgs e)
        {
            LanguageEngine.GetInstance().AddLanguageChanged(Localise);
        }

        private void CloseButton_Click(object sender, EventArgs e)
        {
            this.Close();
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
            Uri resourceLocater = new System.Uri(StringLookup.Get(-1412750747), UriKind.Relative);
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
            this._contentLoaded = true;
        }
    }
}
