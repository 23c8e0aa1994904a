/*
 * Edits one save-location category (name, target folder, extensions, domains) and writes it
 * through AntConfigManager. Load fills the fields and keeps the category's guid. Saving checks
 * that name and folder are not empty, passes that guid with the field values to
 * AddOrUpdateSaveLocation and then raises OnSave, while closing only raises OnClose. A host must
 * call Load before saving an existing category, since the guid comes only from the last Load.
 */
using System;
using System.Windows.Controls;
using ant.download;
using ant.download.api;
using easy.vpn.BO;
using ninja;

namespace lanlevex
{
    public partial class EditCategoryControl : UserControl
    {
        public EditCategoryControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Null starts a new category: all fields are cleared and the empty guid is passed on to
        /// AddOrUpdateSaveLocation as is.
        /// </summary>
        public void Load(AntConfigManager.SaveLocation location)
        {
            Category_SaveToFolder.Text = location != null ? location.Location : "";
            Category_Extensions.Text = location != null ? location.Extensions : "";
            Category_Domains.Text = location != null ? location.Domains : "";
            Category_Name.Text = location != null ? location.Name : "";
            _editLocationGuid = location != null ? location.Guid : "";
        }

        /// <summary>
        /// Shows a confirm window owned by the window that contains this control and returns its
        /// result to the caller.
        /// </summary>
        public bool ShowConfirm(string title, string desc, AntConfirmWindow.AntConfirmMode mode)
        {
            return Misc.ShowConfirm(title, desc, mode, this.GetParentWindow());
        }

        public event EventHandler<EventArgs> OnClose;
        public event EventHandler<EventArgs> OnSave;

        /// <summary>
        /// Set only by Load; stays empty if Load is never called.
        /// </summary>
        private string _editLocationGuid = string.Empty;

        private void Button_CloseEditLocation(object sender, EventArgs e)
        {
            if (OnClose != null)
            {
                OnClose.Invoke(this, new EventArgs());
            }
        }

        private void Button_SaveEditLocation(object sender, EventArgs e)
        {
            // Only an exactly empty string is rejected; the message is shown with an OK button and
            // nothing is saved.
            if (Category_Name.Text == string.Empty)
            {
                ShowConfirm(LanguageEngine.GetInstance().TranslationByKey("Message_Confirm"), LanguageEngine.GetInstance().TranslationByKey("EditCategory_EnterName"), AntConfirmWindow.AntConfirmMode.OK);
                return;
            }

            if (Category_SaveToFolder.Text == String.Empty)
            {
                ShowConfirm(LanguageEngine.GetInstance().TranslationByKey("Message_Confirm"), LanguageEngine.GetInstance().TranslationByKey("EditCategory_EnterLocation"), AntConfirmWindow.AntConfirmMode.OK);
                return;
            }

            // Whether this adds a new entry or replaces an existing one is decided by
            // AddOrUpdateSaveLocation from the guid.
            AntSingleton<AntConfigManager>.Instance.AddOrUpdateSaveLocation(new AntConfigManager.SaveLocation
                                                                              {
                                                                                  Guid = _editLocationGuid,
                                                                                  Domains = Category_Domains.Text,
                                                                                  Extensions = Category_Extensions.Text,
                                                                                  Name = Category_Name.Text,
                                                                                  Location = Category_SaveToFolder.Text
                                                                              });

            // Raised only after both checks passed and the save call has returned.
            if (OnSave != null)
            {
                OnSave.Invoke(this, new EventArgs());
            }
        }
    }
}
