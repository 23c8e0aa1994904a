/*
 * Login management window. It keeps its title translated and reacts to events from LoginPanel. A
 * saved or cleared login is shown in SessionView, with a status flyout. A confirmed removal
 * deletes the stored login by domain, refreshes the main window's download list and reloads the
 * panel. The language handler is added on Loaded and removed on Unloaded, so each load is paired
 * with one unload.
 */
namespace App.Views
{
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using ant.download.api;
	using MahApps.Metro.Controls;
	
	public sealed partial class LoginWindow : MetroWindow
	{
		public LoginWindow()
		{
			InitializeComponent();
			
			this.Loaded += OnLoaded;
			this.Unloaded += OnUnloaded;
		}

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            ninja.LanguageEngine.GetInstance().RemoveLanguageChanged(new EventHandler<ninja.LanguageEngine.LanguageChangedArgs>(OnLanguageChanged));
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // The title is set here as well as in OnLanguageChanged, so it is already translated
            // before any language change happens.
            ninja.LanguageEngine.GetInstance().AddLanguageChanged(new EventHandler<ninja.LanguageEngine.LanguageChangedArgs>(OnLanguageChanged));

            this.Title = ninja.LanguageEngine.GetInstance().TranslationByKey("Login");
            this.LoginPanel.Reload();
        }
		 private void OnLanguageChanged(object sender, ninja.LanguageEngine.LanguageChangedArgs e)
        {
            this.Title = ninja.LanguageEngine.GetInstance().TranslationByKey("Login");
        }

        private void OnLoginSaved(object sender, LoginPanelControl.LoginRequestedArgs e)
        {
            this.ShowSaveResult(e.Login);
        }

        private void ShowSaveResult(AntLoginManager.AntLoginDetails paramAntLoginDetails)
        {
            string strHeader = ninja.LanguageEngine.GetInstance().TranslationByKey("Saved Successfully");
            
            // A null login means the saved info was cleared. SessionView.Load still receives the
            // null.
            if(paramAntLoginDetails == null)
                strHeader = ninja.LanguageEngine.GetInstance().TranslationByKey("Saving Removed");

            this.SessionView.Load(paramAntLoginDetails);
            this.StatusFlyout.Header = strHeader;
            this.StatusFlyout.IsOpen = true;
        }
        
        private void OnLoginRemoveRequested(object sender, LoginPanelControl.LoginRequestedArgs e)
        {
            // Nothing is deleted unless ShowConfirm returns true for the Yes/No prompt.
            if (easy.vpn.BO.Misc.ShowConfirm(ninja.LanguageEngine.GetInstance().TranslationByKey("Confirm action"), ninja.LanguageEngine.GetInstance().TranslationByKey("This action will remove the saved login info from storage"), ant.download.AntConfirmWindow.AntConfirmMode.YesNo, this) == false)
                return;

            // Deletion is keyed by the login's domain, so e.Login must be non-null here.
            Singleton<AntLoginManager>.GetInstance().Delete(e.Login.Domain);

            // GetMainWindow returns null when the main window is of another type, and in that case
            // the list refresh is skipped.
            if (this.GetMainWindow() != null)
                this.GetMainWindow().UpdateDownloadList(true);

            this.LoginPanel.Reload();
        }

        private void OnCloseRequested(object sender, EventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// Null when the application's main window is not an dalreVelWindow, so callers check for it.
        /// </summary>
        protected draveNo.dalreVelWindow GetMainWindow()
        {
            return System.Windows.Application.Current.MainWindow as draveNo.dalreVelWindow;
        }

        private void OnLoginCleared(object sender, EventArgs e)
        {
            this.ShowSaveResult(null);
        }

        private void OnLoginCompleted(object sender, EventArgs e)
        {
            // Once login completes, the panel is reloaded and the status flyout is closed.
            this.LoginPanel.Reload();
            this.StatusFlyout.IsOpen = false;
        }
	}
}
