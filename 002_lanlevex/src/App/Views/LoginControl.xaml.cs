using ant.download.api;
using easy.vpn.BO;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace App.Views
{
    public sealed class LoginControl : UserControl, IComponentConnector
    {
        public event EventHandler<EventArgs> LoginCompleted2;

        AntLoginManager.AntLoginDetails _login;
        internal TabControl tabs;
        internal TextBox domainBox;
        internal TextBox userNameBox;
        internal PasswordBox passwordBox;
        private bool _contentLoaded;
        public LoginControl()
        {
            InitializeComponent();
        }

        protected AntLoginManager.AntLoginDetails GetCurrentDetails()
        {
            return _login;
        }

        protected void SetCurrentDetails(AntLoginManager.AntLoginDetails details)
        {
            _login = details;
        }

        public bool Authenticate(string header, string message, MessageDialog.DialogMode mode)
        {
            return Misc.ShowAlertDialog(header, message, mode, WindowLocator.FindWindow(this));
        }

        public void ShowDetails(AntLoginManager.AntLoginDetails login)
        {
            this.SetCurrentDetails(login);
            if (login != null)
            {
                domainBox.Text = login.Domain;
                userNameBox.Text = login.Username;
                passwordBox.Password = login.unprotectPwd();
            }
            else
            {
                domainBox.Text = String.Empty;
                userNameBox.Text = String.Empty;
                passwordBox.Password = String.Empty;
            }
        }
        /// <summary>
        /// Add a new FTP Host
        /// </summary>
        void btnAddFTPProviderEventHandler(object sender, RoutedEventArgs e)
        {
            if (domainBox.Text.Length == 0)
            {
                this.Authenticate(Languages.providerRegRequireDomainHeader, Languages.providerRegRequireDomainMessage, MessageDialog.DialogMode.ok);
                return;
            }
            if (userNameBox.Text.Length == 0)
            {
                this.Authenticate(Languages.providerRegRequireUsernameHeader, Languages.providerRegRequireUsernameMessage, MessageDialog.DialogMode.ok);
                return;
            }
            if (passwordBox.Password.Length == 0)
            {
                this.Authenticate(Languages.providerRegRequirePasswordHeader, Languages.providerRegRequirePasswordMessage, MessageDialog.DialogMode.ok);
                return;
            }
            var f = Singleton<AntLoginManager>.GetInstance().getProviderFromDomain(domainBox.Text);
            if (f != null)
            {
                if (GetCurrentDetails() == null || (GetCurrentDetails() != null && GetCurrentDetails().Domain != domainBox.Text))
                {
                    this.Authenticate(Languages.providerRegProvExistHeader, Languages.providerRegProvExistMessage, MessageDialog.DialogMode.ok);
                    return;
                }
            }


            if (GetCurrentDetails() != null && GetCurrentDetails().Domain != domainBox.Text)
                Singleton<AntLoginManager>.GetInstance().deleteConnection(GetCurrentDetails().Domain);
            Singleton<AntLoginManager>.GetInstance().createProvider(domainBox.Text, userNameBox.Text, passwordBox.Password);
            if (this.LoginCompleted2 != null)
                this.LoginCompleted2(this, new EventArgs());
        }

        void btnProviderCancelled(object sender, RoutedEventArgs e)
        {
            if (this.LoginCompleted2 != null)
                LoginCompleted2(this, new EventArgs());
        }



        /// <summary>
        /// InitializeComponent
        /// </summary>
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (_contentLoaded)
                return;

            _contentLoaded = true;
            Uri resourceLocater = new Uri("/easyFTP;component/loginuc.xaml", UriKind.Relative);
            Application.LoadComponent(this, resourceLocater);
        }



        /// <summary>
        /// Connect
        /// </summary>
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [DebuggerNonUserCode]
        [EditorBrowsable(EditorBrowsableState.Never)]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    this.tabs = (TabControl)target;
                    break;
                case 2:
                    this.domainBox = (TextBox)target;
                    break;
                case 3:
                    this.userNameBox = (TextBox)target;
                    break;
                case 4:
                    this.passwordBox = (PasswordBox)target;
                    break;
                case 5:
                    ((Button)target).Click += new RoutedEventHandler(btnAddFTPProviderEventHandler);
                    break;
                case 6:
                    ((Button)target).Click += new RoutedEventHandler(btnProviderCancelled);
                    break;
                default:
                    this._contentLoaded = true;
                    break;
            }
        }
    }
}
