/*
 * A WPF control for adding or editing one stored login (domain, username and password) in the
 * shared AntLoginManager singleton. Load fills the fields from an existing entry, or clears them
 * for a new one, and remembers that entry as the edit target. Save rejects empty fields and
 * rejects a domain already stored unless it belongs to the edited entry. On a rename it removes
 * the old entry before storing the values. Close, and a save that passes these checks, raise
 * OnClose so the host can hide the control.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ant.download.api;
using ant.download;

namespace lanlevex {
    /// <summary>
    /// Interaction logic for EditLoginControl.xaml
    /// </summary>
    public partial class EditLoginControl : UserControl {

        public event EventHandler<EventArgs> OnClose;

        /// <summary>
        /// Null means add mode; otherwise this is the edited entry, and its Domain is compared and
        /// deleted in Button_Save.
        /// </summary>
        protected AntLoginManager.AntLoginDetails _editLoginDetails { get; set; }


        public EditLoginControl() {
            InitializeComponent();
        }

        public bool ShowConfirm(String title, String desc, AntConfirmWindow.AntConfirmMode mode) {

            return easy.vpn.BO.Misc.ShowConfirm(title, desc, mode,
                        this.GetParentWindow());
        }

        /// <summary>
        /// Call before each use: passing null clears the fields and puts Save in add mode.
        /// </summary>
        public void Load(AntLoginManager.AntLoginDetails details) {
            _editLoginDetails = details;

            if (details != null) {
                this.EditLoginHost.Text = details.Domain;
                this.EditLoginUsername.Text = details.Username;
                this.EditLoginPassword.Password = details.Password;
            } else {
                this.EditLoginHost.Text = String.Empty;
                this.EditLoginUsername.Text = String.Empty;
                this.EditLoginPassword.Password = String.Empty;
            }

        }

        private void Button_Close(object sender, EventArgs e) {
            if (OnClose != null) {
                OnClose(this, new EventArgs());
            }
        }

        private void Button_Save(object sender, EventArgs e) {
            // validate
            if (this.EditLoginHost.Text.Length == 0) {
                ShowConfirm(title: "Enter Domain", desc: "Please enter the domain/host for this entry",
                    mode: AntConfirmWindow.AntConfirmMode.OK
                );
                return;
            } else if (this.EditLoginUsername.Text.Length == 0) {
                ShowConfirm(title: "Enter Username", desc: "Please enter the username for this entry",
                    mode: AntConfirmWindow.AntConfirmMode.OK
                );
                return;
            } else if (this.EditLoginPassword.Password.Length == 0) {
                ShowConfirm(title: "Enter Password", desc: "Please enter the password for this entry",
                    mode: AntConfirmWindow.AntConfirmMode.OK
                );
                return;
            }

            // The lookup uses the typed domain, so an edited entry whose domain is unchanged finds
            // itself here.
            var existingHost = AntSingleton<AntLoginManager>.Instance.Get(this.EditLoginHost.Text);
            if (existingHost != null) {
                // Example: editing "a.com" without changing it passes; typing "b.com" when "b.com"
                // is already stored stops here.
                if (this._editLoginDetails == null || 
                    (this._editLoginDetails != null && this._editLoginDetails.Domain != this.EditLoginHost.Text)) {
                    // not in edit mode and already have entry

                    ShowConfirm(title: "Duplicate Domain", desc: "You already have login details stored for this domain",
                        mode: AntConfirmWindow.AntConfirmMode.OK
                    );
                    return;
                }
            }

            // On a rename the old domain is deleted first so its entry does not remain alongside
            // the new one.
            if (this._editLoginDetails != null && this._editLoginDetails.Domain != this.EditLoginHost.Text) {
                AntSingleton<AntLoginManager>.Instance.Delete(this._editLoginDetails.Domain);
            }

            AntSingleton<AntLoginManager>.Instance.Set(
                this.EditLoginHost.Text, this.EditLoginUsername.Text, this.EditLoginPassword.Password
            );

            // Raised only after saving; a failed check returns earlier and leaves the control
            // open.
            if (OnClose != null) {
                OnClose(this, new EventArgs());
            }
        }
    }
}
