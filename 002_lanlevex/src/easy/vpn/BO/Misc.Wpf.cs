using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ant.download;
using lanlevex.BO;
using MahApps.Metro.Controls;
using ninja;

namespace easy.vpn.BO
{
    /// <summary>
    /// The Misc members that open windows or read the clipboard (WPF).
    /// </summary>
    public static partial class Misc
    {
        /// <summary>Shows the confirm dialog over owner; true unless the user chose Cancel or No.</summary>
        public static bool ShowConfirm(string title, string desc, AntConfirmWindow.AntConfirmMode mode, Window owner)
        {
            AntConfirmWindow confirm = new AntConfirmWindow { Title = title, Description = desc, ConfirmMode = mode };
            if (owner != null && owner.IsLoaded)
            {
                confirm.Owner = owner;
                confirm.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            confirm.ShowDialog();
            return !confirm.Cancelled;
        }

        /// <summary>Lets the text box take digits only (typed or pasted).</summary>
        /// <remarks>Named handlers, no lambdas: lambdas of a partial class share one generated class, and WPF
        /// delegate types in it would keep the other Misc members from loading where WPF is absent.</remarks>
        public static void SetupTextAsNumeric(TextBox textBox)
        {
            textBox.PreviewTextInput += NumericTextInput;
            DataObject.AddPastingHandler(textBox, NumericPasting);
        }

        static void NumericTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsDigits(e.Text);
        }

        static void NumericPasting(object sender, DataObjectPastingEventArgs e)
        {
            if (!e.DataObject.GetDataPresent(typeof(string)) || !IsDigits((string)e.DataObject.GetData(typeof(string))))
                e.CancelCommand();
        }

        static bool IsDigits(string text)
        {
            foreach (char c in text)
                if (!char.IsDigit(c)) return false;
            return true;
        }

        /// <summary>The clipboard text, or "" when it holds none or cannot be read.</summary>
        public static string getClipboardText()
        {
            try
            {
                return Clipboard.ContainsText() ? Clipboard.GetText() : string.Empty;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>The first URL in the clipboard text, or "".</summary>
        public static string GetClipboardUrl()
        {
            return GetUrl(getClipboardText());
        }

        /// <summary>Lets the user pick a program file; "" when cancelled.</summary>
        public static string BrowseFile(string initialDir)
        {
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog { InitialDirectory = initialDir, CheckFileExists = true };
            return dialog.ShowDialog() == true ? dialog.FileName : string.Empty;
        }

        /// <summary>Offers a newer version and opens its download page; tells when there is none if askAlways.</summary>
        public static void DownloadLatest(MetroWindow parent, AutoUpdateChecker.VersionInfo version, bool askAlways)
        {
            LanguageEngine lang = LanguageEngine.GetInstance();
            if (!version.IsNewer)
            {
                if (askAlways)
                    ShowConfirm(lang.TranslationByKey("Message_Confirm"), lang.TranslationByKey("Update_NoNewVersion"), AntConfirmWindow.AntConfirmMode.OK, parent);
                return;
            }
            if (ShowConfirm(lang.TranslationByKey("Message_Confirm"), Format(lang.TranslationByKey("Update_NewVersion"), version.Version), AntConfirmWindow.AntConfirmMode.YesNo, parent))
                lanlevex.api.BrowserInfo.OpenWithBrowser(version.Url, null, false);
        }
    }
}
