/*
 * Lets the user give an existing download entry a new address. Setup stores the entry and clears
 * the address box. ConfirmRefreshLink runs from the confirm button or with a url passed in by a
 * caller. It checks the address, probes it through Misc.CheckDownload, and in the callback
 * compares the reported size with the entry's length before passing the new url, headers and
 * referer to AntDownloadManager. A guard flag blocks a second refresh while one is running, and
 * OnClose is raised on cancel or success so the host can dismiss the control.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using easy.vpn.BO;
using ninja;
using ant.download;
using ant.download.api;
using draveNo;
using MahApps.Metro.Controls;
using lanlevex.api;
using MahApps.Metro.Controls.Dialogs;

namespace lanlevex
{
    public partial class RefreshLinkControl : UserControl
    {
        /// <summary>
        /// Raised only by the cancel button and after a successful update, never after an error or
        /// a declined prompt.
        /// </summary>
        public event EventHandler<EventArgs> OnClose;
        public AntDownloadEntry EditingEntry;
        /// <summary>
        /// Set on entry to ConfirmRefreshLink and cleared on each exit path, so a repeated click
        /// while a check is pending does nothing.
        /// </summary>
        private bool _inConfirmRefresh = false;

        public RefreshLinkControl()
        {
            InitializeComponent();
        }

        protected void ConfirmRefreshLink_Click(object sender, EventArgs e)
        {
            ConfirmRefreshLink();
        }

        public bool ShowConfirm(string title, string desc, AntConfirmWindow.AntConfirmMode mode)
        {
            return Misc.ShowConfirm(title, desc, mode, this.GetParentWindow());
        }

        protected dalreVelWindow MainWindow
        {
            get
            {
                return System.Windows.Application.Current.MainWindow as dalreVelWindow;
            }
        }

        protected void RefreshLink_OpenBrowserWindow_Clicked(object sender, EventArgs e)
        {
            if (EditingEntry == null)
                return;

            // A null or empty referer falls back to the entry's current source address.
            var url = (EditingEntry.Referer != null && EditingEntry.Referer.Length > 0) ? EditingEntry.Referer : EditingEntry.Source;

            BrowserInfo.OpenWithBrowser(url, null, true);
        }

        protected void CancelRefreshLink_Click(object sender, EventArgs e)
        {
            if (OnClose != null)
                OnClose(this, new EventArgs());
        }

        public void ConfirmRefreshLink(string url = "", Dictionary<string, string> headers = null, string referer = "")
        {
            // Returns silently when Setup has not supplied an entry or when a refresh is already
            // in progress.
            if (EditingEntry == null || _inConfirmRefresh)
                return;
            _inConfirmRefresh = true;

            // Only a caller-supplied url asks for confirmation; an address typed into the box goes
            // straight to validation.
            if ((url != null && url.Length > 0) && !ShowConfirm(LanguageEngine.GetInstance().TranslationByKey("Message_Confirm"), LanguageEngine.GetInstance().TranslationByKey("Refresh_Confirm"), AntConfirmWindow.AntConfirmMode.YesNo))
            {
                _inConfirmRefresh = false;
                return;
            }

            // A supplied url is written into the box because the validation below and the update
            // in the callback both read the box, not the parameter.
            if (url != null && url.Length > 0)
            {
                this.RefreshLink_Address.Text = url;
            }
            else
            {
                url = this.RefreshLink_Address.Text;
            }

            if (!Misc.IsValidUrl(this.RefreshLink_Address.Text))
            {
                ShowConfirm(LanguageEngine.GetInstance().TranslationByKey("Message_Error"), LanguageEngine.GetInstance().TranslationByKey("Refresh_EnterUrl"), AntConfirmWindow.AntConfirmMode.OK);
                _inConfirmRefresh = false;
                return;
            }

            var username = EditingEntry.Username;
            var password = EditingEntry.Password;
            // Without a referer from the caller the entry keeps its own.
            if (referer == null || referer.Length == 0)
                referer = EditingEntry.Referer;

            var parent = this.GetParentMetroWindow();

            // The guard flag is cleared by this callback, or by the last argument when the check is
            // cancelled or fails.
            Misc.CheckDownload(url, username, password, referer, delegate(AntDownloadStub downloadInfo)
                {
                    _inConfirmRefresh = false;
                    // A link the server does not serve (for example HTTP 404) is not stored.
                    if (downloadInfo.Status != AntDownloadStub.AntDownloadHeaderStatus.OK)
                    {
                        ShowConfirm(LanguageEngine.GetInstance().TranslationByKey("Message_Error"), downloadInfo.ErrorText, AntConfirmWindow.AntConfirmMode.OK);
                        return false;
                    }
                    // Sizes are compared in bytes. For example, an entry of 1000 with a reported
                    // 1200 prompts the user, and answering no returns false with no update and no
                    // close.
                    if (downloadInfo.Info.LengthBytes != EditingEntry.Length)
                    {
                        bool bYes = ShowConfirm(LanguageEngine.GetInstance().TranslationByKey("Message_Confirm"), LanguageEngine.GetInstance().TranslationByKey("Refresh_SizeDifferent"), AntConfirmWindow.AntConfirmMode.YesNo);
                        if (!bYes)
                            return false;
                    }

                    // Headers stay null when the refresh came from the button, because the click
                    // handler passes no arguments.
                    AntDownloadManager.Instance.UpdateDownload(EditingEntry.Guid, new AntDownloadManager.UpdateDownloadInfo
                    {
                        Url = this.RefreshLink_Address.Text,
                        Headers = headers,
                        Referer = referer
                    });

                    if (OnClose != null)
                        OnClose(this, new EventArgs());

                    return true;
                }, 
                parent,
                delegate { _inConfirmRefresh = false; }
            );

        }
        /// <summary>
        /// Must run before any confirm, otherwise EditingEntry is null and ConfirmRefreshLink does
        /// nothing. Clearing the box keeps a previous entry's address from carrying over.
        /// </summary>
        internal void Setup(AntDownloadEntry entry)
        {
            this.EditingEntry = entry;

            this.RefreshLink_Address.Text = string.Empty;
        }
    }
}
