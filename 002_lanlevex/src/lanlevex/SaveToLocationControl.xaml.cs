using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ant.download.api;
using easy.vpn.BO;

namespace lanlevex
{
    /// <summary>
    /// Where a download is saved: a save location (category) picked from the settings, the folder
    /// (filled from the category) and the file name. The +, ... and - buttons ask the host to add,
    /// edit or delete the selected category.
    /// </summary>
    public partial class SaveToLocationControl : UserControl
    {
        public event EventHandler<SaveLocationsControl.SaveLocationEventArgs> OnAdd;
        public event EventHandler<SaveLocationsControl.SaveLocationEventArgs> OnEdit;
        public event EventHandler<SaveLocationsControl.SaveLocationEventArgs> OnDelete;

        bool _editMode;
        bool _reloading;
        string _downloadUrl;
        AntDownloadStub _downloadInfo;

        public SaveToLocationControl()
        {
            InitializeComponent();
        }

        public string FolderText
        {
            get { return Folder.Text; }
            set { Folder.Text = value; }
        }

        public string FilenameText
        {
            get { return Filename.Text; }
            set { Filename.Text = value; }
        }

        public string SelectedGuid
        {
            get { return Category.SelectedValue as string; }
        }

        /// <summary>The URL check's answer; UpdateDestFilename takes the file name from it.</summary>
        public AntDownloadStub CurrentDownloadInfo
        {
            set { _downloadInfo = value; }
        }

        public string DownloadUrl
        {
            set { _downloadUrl = value; }
        }

        /// <summary>
        /// In edit mode the folder is the download's own; reloading the categories does not
        /// replace it.
        /// </summary>
        public void SetEditMode(bool mode)
        {
            _editMode = mode;
        }

        public void Reset()
        {
            _downloadInfo = null;
            _downloadUrl = null;
            FolderText = string.Empty;
            FilenameText = string.Empty;
            Folder.UserChanged = false;
            Reload(null);
        }

        public void ReloadCurrent()
        {
            Reload(SelectedGuid);
        }

        /// <summary>
        /// Rebuilds the category list and selects guid; an unknown or null guid selects the general
        /// location (else the first).
        /// </summary>
        public void Reload(string guid)
        {
            var locations = AntSingleton<AntConfigManager>.Instance.SaveLocationCopies();
            _reloading = true;
            try
            {
                Category.ItemsSource = locations;
                Category.SelectedValue = guid;
                if (Category.SelectedIndex == -1)
                {
                    var general = locations.FirstOrDefault(l => l.IsGeneral);
                    if (general != null)
                        Category.SelectedValue = general.Guid;
                    if (Category.SelectedIndex == -1 && locations.Count > 0)
                        Category.SelectedIndex = 0;
                }
            }
            finally
            {
                _reloading = false;
            }
            // The folder follows the category unless the user typed one or an edited download
            // keeps its own.
            ApplyCategoryFolder();
        }

        public void CopyFrom(SaveToLocationControl other)
        {
            if (other == null)
                return;

            Reload(other.SelectedGuid);
            if (!string.IsNullOrEmpty(other.FolderText))
                FolderText = other.FolderText;
            Folder.UserChanged = other.Folder.UserChanged;
            if (!string.IsNullOrEmpty(other.FilenameText))
                FilenameText = other.FilenameText;
        }

        /// <summary>
        /// Takes the file name the server sent, else the last part of the URL's path, and picks
        /// the category for the URL's domain or, failing that, for the file's extension.
        /// </summary>
        public void UpdateDestFilename()
        {
            string name = null;
            string url = _downloadUrl;
            if (_downloadInfo != null && _downloadInfo.Info != null)
            {
                name = _downloadInfo.Info.ContentDispositionFilename;
                url = _downloadInfo.Info.FinalLocation ?? _downloadInfo.Info.Location ?? url;
            }

            Uri uri;
            if (string.IsNullOrEmpty(name) && url != null && Uri.TryCreate(url, UriKind.Absolute, out uri))
                name = Uri.UnescapeDataString(Path.GetFileName(uri.AbsolutePath));

            FilenameText = Misc.SafeFilename(name ?? string.Empty);

            var config = AntSingleton<AntConfigManager>.Instance;
            string guid = config.GuidForUrl(_downloadUrl);
            if (string.IsNullOrEmpty(guid))
                guid = config.GuidForFileExtension(FilenameText);
            if (!string.IsNullOrEmpty(guid))
                Reload(guid);
        }

        void ApplyCategoryFolder()
        {
            var location = Category.SelectedItem as AntConfigManager.SaveLocation;
            if (location == null || _editMode || Folder.UserChanged)
                return;
            FolderText = location.Location;
        }

        private void Category_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var location = Category.SelectedItem as AntConfigManager.SaveLocation;
            bool canChange = location != null && !location.IsGeneral && !string.IsNullOrEmpty(location.Guid);
            EditButton.IsEnabled = canChange;
            DeleteButton.IsEnabled = canChange;

            // A category the user picks sets its folder, also over a typed one.
            if (!_reloading && location != null)
            {
                Folder.UserChanged = false;
                FolderText = location.Location;
            }
        }

        void Raise(EventHandler<SaveLocationsControl.SaveLocationEventArgs> handler)
        {
            if (handler != null)
                handler(this, new SaveLocationsControl.SaveLocationEventArgs { Guid = SelectedGuid });
        }

        private void ButtonAdd_Click(object sender, RoutedEventArgs e)
        {
            Raise(OnAdd);
        }

        private void ButtonEdit_Click(object sender, RoutedEventArgs e)
        {
            Raise(OnEdit);
        }

        private void ButtonDelete_Click(object sender, RoutedEventArgs e)
        {
            Raise(OnDelete);
        }
    }
}
