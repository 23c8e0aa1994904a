using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ant.download.api;
using Microsoft.Win32;
using WpfLocalization;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using FolderSelect;
using easy.vpn.BO;

namespace lanlevex
{
    /// <summary>
    /// Interaction logic for AntBrowseBox.xaml
    /// </summary>
    public partial class AntBrowseBox : UserControl
    {
        public AntBrowseBox()
        {
            IsFileBrowser = false;
            IsOpenDialog = true;
            UserChanged = false;
            HasDropdown = true;
            InitializeComponent();
            Loaded += AntBrowseBox_Loaded;

            //Watch for visibility changes, this control is on the out of home tab.
            //Therefore we have to get the data when the control is shown to the user.
            //Alternatively supsres errors caused by views with different contexts.
            IsVisibleChanged += AntBrowseBox_IsVisibleChanged;
        }

        /// <summary>
        /// Runs on both show and hide, refreshing the recent folders each time the dropdown is in
        /// use.
        /// </summary>
        void AntBrowseBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            //Set the data context
            if(HasDropdown)
                FolderDropdown.ItemsSource = AntSingleton<AntConfigManager>.Instance.GetRecentFolders();            
        }

        public event EventHandler<TextChangedEventArgs> TextChanged;
        public bool IsFileBrowser { get; set; }
        public bool IsOpenDialog { get; set; }
        public bool UserChanged { get; set; }
        public bool HasDropdown { get; set; }

        public string Text
        {
            get
            {
                // A file browser always uses the plain textbox, as does a folder browser without a
                // dropdown.
                if (IsFileBrowser || !HasDropdown)
                    return Folder.Text;
                return FolderDropdown.Text;
            }
            set
            {
                // Writes go to the same control reads come from, so Text round-trips.
                if (IsFileBrowser || !HasDropdown)
                    Folder.Text = value;
                else
                    FolderDropdown.Text = value;
            }

        }

        void AntBrowseBox_Loaded(object sender, RoutedEventArgs e)
        {
            //Folder dropdown is visible, the textbox is hidden. Vice versa.
            //Context requires the dependency object that our callback is defined on.

            HasDropdown = HasDropdown && !IsFileBrowser;

            // Exactly one of the dropdown and the textbox is visible at a time.
            FolderDropdown.Visibility = !HasDropdown ? Visibility.Collapsed : Visibility.Visible;
            Folder.Visibility = HasDropdown ? Visibility.Collapsed : Visibility.Visible;

            //Set the data context
            if (HasDropdown)
                FolderDropdown.ItemsSource = AntSingleton<AntConfigManager>.Instance.GetRecentFolders();
        }

        private void Folder_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (TextChanged != null)
            {
                TextChanged(this, e);
            }
        }

        private object LanguageResolveCallback(System.Globalization.CultureInfo culture, System.Globalization.CultureInfo uiCulture, object parameter)
        {
            return global::ninja.LanguageEngine.GetInstance().TranslationByKey(parameter as string);
        }

        /// <summary>
        /// A file browser opens an open or save dialog by IsOpenDialog; otherwise a folder picker
        /// owned by this window.
        /// </summary>
        private void BrowseDefault_Click(object sender, RoutedEventArgs e)
        {
            if (IsFileBrowser)
            {
                FileDialog dialog = null;
                if (IsOpenDialog)
                {
                    dialog = new OpenFileDialog();
                }
                else
                {
                    dialog = new SaveFileDialog();
                }

                // The dialogs start from Folder.Text, which stays empty while the dropdown is in
                // use.
                dialog.FileName = Folder.Text;
                // ShowDialog returns a nullable bool; Value is false when the dialog is dismissed.
                if (dialog.ShowDialog().Value)
                {
                    Text = dialog.FileName;
                    // Marks the value as chosen by the user, same as typing does.
                    UserChanged = true;
                }
            }
            else
            {
                //Get window handle
                WindowInteropHelper wih = new WindowInteropHelper(Window.GetWindow(this));
                // The handle makes the folder picker modal to the window hosting this control.
                IntPtr hWnd = wih.Handle;

                    //Get the root folder
                    FolderSelectDialog _fsd = new FolderSelectDialog();
                    _fsd.InitialDirectory = Text;
                    if (_fsd.ShowDialog(hWnd))
                    {
                        Text = _fsd.FileName;
                        UserChanged = true;
                    }
            }
        }

        /// <summary>
        /// Marking the event handled drops the typed text when it has characters invalid in a
        /// path; pasted text does not pass here.
        /// </summary>
        private void Folder_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = e.Text.IndexOfAny(System.IO.Path.GetInvalidPathChars()) >= 0;
        }

        private void Folder_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            UserChanged = true;
        }
    }
}
