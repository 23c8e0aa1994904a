using System;
using System.Windows.Forms;

namespace FolderSelect
{
    /// <summary>
    /// Folder picker shown modal to a window given by its handle.
    /// </summary>
    public class FolderSelectDialog
    {
        public string InitialDirectory { get; set; }

        /// <summary>The folder picked.</summary>
        public string FileName { get; private set; }

        public bool ShowDialog(IntPtr hWndOwner)
        {
            using (var dialog = new FolderBrowserDialog { SelectedPath = InitialDirectory ?? string.Empty, ShowNewFolderButton = true })
            {
                if (dialog.ShowDialog(new WindowWrapper(hWndOwner)) != DialogResult.OK) return false;
                FileName = dialog.SelectedPath;
                return true;
            }
        }
    }
}
