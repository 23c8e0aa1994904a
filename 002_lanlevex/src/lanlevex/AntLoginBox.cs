/*
 * A WPF control for picking a stored login by domain, editing its username and password, and
 * raising LoginRequested when the login button is clicked. The domain list comes from the
 * AntLoginManager singleton and always starts with a translated "no login" entry at index 0.
 * Picking that entry clears the fields, and picking a stored login fills them and ticks
 * RememberMe. Typing in either field enables the login button, while loading, resetting, copying
 * and selection changes leave it disabled. GetUsername and GetPassword return empty text unless
 * RememberMe is ticked, so reloads and copies keep credentials only in that case.
 */
using ant.download.api;
using Microsoft.Win32;
using ninja;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace lanlevex
{
    public sealed partial class AntLoginBox : UserControl
    {
        public event EventHandler<CredentialRequestArgs> LoginRequested;

        private bool _credentialsVisible;

        public AntLoginBox()
        {
            CredentialsVisible = false;

            InitializeComponent();

            SetLoginEnabled(false);

            // A language change rebuilds the list so the placeholder entry shows its new
            // translation, keeping the current selection by passing it back in.
            LanguageEngine.GetInstance().AddLanguageChanged(new EventHandler<LanguageEngine.LanguageChangedArgs>(OnLanguageChanged));
            this.Loaded += OnLoaded;

        }

        #region Properties

        /// <summary>
        /// While false, UpdateCredentialsPanel leaves CredentialsPanel alone. The setter does not
        /// refresh the panel; that happens on Loaded, RememberMe clicks and selection changes.
        /// </summary>
        public bool CredentialsVisible
        {
            get
            {
                return _credentialsVisible;
            }
            set
            {
                _credentialsVisible = value;
            }
        }

        #endregion

        #region Event handlers

        private object LocalizationCallback(System.Globalization.CultureInfo culture, System.Globalization.CultureInfo uiCulture, object parameter)
        {
            return LanguageEngine.GetInstance().TranslationByKey(parameter as string);
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            UpdateCredentialsPanel();
        }

        private void OnLanguageChanged(object sender, LanguageEngine.LanguageChangedArgs e)
        {
            LoadDomains(DomainBox.SelectedValue as string);
        }

        public void Reset()
        {
            LoadDomains(String.Empty);
            UsernameBox.Text = String.Empty;
            PasswordInput.Password = String.Empty;
            RememberMe.IsChecked = false;
            // Clearing the boxes fires their change handlers, which enable the button, so it is
            // disabled again last.
            SetLoginEnabled(false);
        }

        public void SetLoginEnabled(bool enableLoginBtn)
        {
            LoginButton.IsEnabled = enableLoginBtn;
        }

        public string GetUsername()
        {
            // Assumes a two-state checkbox: a null IsChecked makes .Value throw
            // InvalidOperationException.
            if (RememberMe.IsChecked.Value == false)
            {
                return String.Empty;
            }

            return UsernameBox.Text;
        }

        public string GetPassword()
        {
            if (RememberMe.IsChecked.Value == false)
            {
                return String.Empty;
            }

            return PasswordInput.Password;
        }

        /// <summary>
        /// LoadDomains can select the placeholder, whose SelectionChanged handler clears the fields
        /// and unticks RememberMe, so the values are captured first and written back afterwards.
        /// </summary>
        public void ReloadPreservingInput()
        {
            var username = GetUsername();
            var password = GetPassword();
            var chkbuf = RememberMe.IsChecked;

            LoadDomains(String.Empty);
            UsernameBox.Text = username;
            PasswordInput.Password = password;
            RememberMe.IsChecked = chkbuf;
        }

        public void LoadDomains( string domain )
        {
            // Sorting happens before the placeholder is inserted, so it stays first whatever its
            // text: stored domains "b","a" give [no login, a, b].
            var logins = Singleton<AntLoginManager>.GetInstance().GetLogins().OrderBy(i => i.Domain).ToList();
            logins.Insert(0, new AntLoginManager.AntLoginDetails { Domain = LanguageEngine.GetInstance().TranslationByKey("antlogin.noantlogin") });

            DomainBox.ItemsSource = logins;

            if (domain != null && domain.Length > 0)
                DomainBox.SelectedValue = domain;

            // Covers both no requested domain and one that matched nothing, falling back to the
            // placeholder.
            if (DomainBox.SelectedValue == null)
                DomainBox.SelectedIndex = 0;

        }

        #endregion

        #region Event handlers: UI

        private void LoginButton_Click(object sender, RoutedEventArgs e)
        {
            CredentialRequestArgs args = new CredentialRequestArgs();
            args.Username(UsernameBox.Text);
            args.Password(PasswordInput.Password);

            if (LoginRequested != null)
            {
                LoginRequested(this, args);
            }

            // Checked only after every subscriber has run; any handler that asked for suppression
            // disables the button.
            if (args.SuppressLoginRequest() == true)
            {
                SetLoginEnabled(false);
            }
        }

        #endregion

        #region Go-between for settings window access

        internal void CopyFrom(AntLoginBox other)
        {
            if (other == null)
            {
                return;
            }

            // The domain is loaded before the fields are set because the selection change would
            // overwrite them. Credentials copy only when the other box has RememberMe ticked.
            LoadDomains(other.DomainBox.SelectedValue as string);
            UsernameBox.Text = other.GetUsername();
            PasswordInput.Password = other.GetPassword();
            RememberMe.IsChecked = other.RememberMe.IsChecked.Value;
            SetLoginEnabled(false);
        }

        internal void SelectDomain(string domain)
        {
            if (domain == null)
                return;

            AntLoginManager.AntLoginDetails details = Singleton<AntLoginManager>.GetInstance().FindLogin(domain);
            if (details != null)
            {
                // Uses the stored Domain string; a host with no stored login gets "no login".
                DomainBox.SelectedValue = details.Domain;
            }
            else
            {
                // An unknown domain selects the placeholder, which also clears the credential
                // fields.
                DomainBox.SelectedIndex = 0;
            }
        }

        #endregion

        /// <summary>
        /// Fires for programmatic text changes too, which is why callers that fill the fields
        /// disable the button afterwards.
        /// </summary>
        private void UsernameBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetLoginEnabled(true);
        }

        private void PasswordInput_PasswordChanged(object sender, RoutedEventArgs e)
        {
            SetLoginEnabled(true);
        }

        private void RememberMe_Click(object sender, RoutedEventArgs e)
        {
            UpdateCredentialsPanel();
        }

        private void UpdateCredentialsPanel()
        {
            if (CredentialsVisible == false)
                return;

            CredentialsPanel.Visibility = RememberMe.IsChecked.Value ? Visibility.Visible : Visibility.Collapsed;
        }

        private void DomainBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox box = sender as ComboBox;

            if (box.SelectedItem == null)
                return;

            // Index 0 is always the inserted "no login" entry.
            if (box.SelectedIndex == 0)
            {
                RememberMe.IsChecked = false;
                UsernameBox.Text = String.Empty;
                PasswordInput.Password = String.Empty;
            }
            else
            {
                AntLoginManager.AntLoginDetails details = box.SelectedItem as AntLoginManager.AntLoginDetails;
                if (details == null)
                    return;

                RememberMe.IsChecked = true;
                UsernameBox.Text = details.Username;
                PasswordInput.Password = details.GetPassword();
            }

            UpdateCredentialsPanel();
            // The assignments above enabled the button through the change handlers, so a selection
            // alone never leaves login enabled.
            SetLoginEnabled(false);
        }

        #region Event argument classes

        public sealed partial class CredentialRequestArgs : EventArgs
        {
            #region Properties

            private string _username;
            private string _password;
            /// <summary>
            /// A subscriber sets this to ask LoginButton_Click to disable the login button after
            /// the event.
            /// </summary>
            private bool _suppressLoginRequest;

            #endregion

            #region Construction

            public CredentialRequestArgs()
            {
                // Each new request starts unsuppressed.
                SuppressLoginRequest(false);
            }

            #endregion
        }

        #endregion
    }
}
