using MahApps.Metro.Controls;
using ninja;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Windows;
using System.Windows.Markup;
using ShellState = ant.download.BO.enums.DownloadExistsActionEnum;

namespace App.Views
{
    public sealed partial class LocalizedWindow : MetroWindow, IComponentConnector
    {
        private ShellState _viewModel;
        private bool _remember = false;
        internal CommandPanel transferManager;
        private bool _contentLoaded;


        public LocalizedWindow()
        {
            InitializeComponent();

            this.Loaded += new System.Windows.RoutedEventHandler(LocalizedWindow_Loaded);
            this.Unloaded += new RoutedEventHandler(LocalizedWindow_Unloaded2);
            transferManager.AddCommandHandler(new EventHandler<CommandArgs>(LocalizedWindow_onCommand));
        }

        void LocalizedWindow_onCommand(object sender, CommandArgs e)
        {
            SetViewModel(e.GetState());
            SetRemember(e.GetRemember());
            this.Close();
        }

        void LocalizedWindow_Unloaded2(object sender, RoutedEventArgs e)
        {
            LanguageEngine.GetInstance().RemoveLanguageChanged(Localise);
        }


        void Localise(object sender, ninja.LanguageEngine.LanguageChangedArgs e)
        {
            this.Title = LanguageEngine.GetInstance().TranslationByKey("wd.title");
        }
        void LocalizedWindow_Loaded(object sender, RoutedEventArgs e)
        {
            LanguageEngine.GetInstance().AddLanguageChanged(Localise);

            this.Title = LanguageEngine.GetInstance().TranslationByKey("wd.title");
        }

        public ShellState GetViewModel()
        {
            return this._viewModel;
        }
        public void SetViewModel(ShellState vm)
        {
            this._viewModel = vm;
        }

        public bool GetRemember()
        {
            return this._remember;
        }
        
        public void SetRemember(bool remember)
        {
            this._remember = remember;
        }



        /// <summary>
        /// InitializeComponent
        /// </summary>
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (this._contentLoaded)
                return;
            this._contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/easyFTP;component/draveNoWindow.xaml", System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        /// <summary>
        /// Connect
        /// </summary>
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCode]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            if (connectionId == 1)
            {
                this.transferManager = (CommandPanel)target;

            }
            else
                this._contentLoaded = true;
        }
    }
}
