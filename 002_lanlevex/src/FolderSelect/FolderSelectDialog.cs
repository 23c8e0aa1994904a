using System;
using System.Windows.Forms;

namespace FolderSelect
{
    /// <summary>
<<<<<<< HEAD
    /// Folder picker shown modal to a window handle (see WindowWrapper); FileName holds the
    /// chosen folder.
=======
    /// Folder picker shown modal to a window given by its handle.
>>>>>>> s9
    /// </summary>
    public class FolderSelectDialog
    {
        public string InitialDirectory { get; set; }

<<<<<<< HEAD
=======
        /// <summary>The folder picked.</summary>
>>>>>>> s9
        public string FileName { get; private set; }

        public bool ShowDialog(IntPtr hWndOwner)
        {
<<<<<<< HEAD
            using (var dialog = new FolderBrowserDialog())
            {
                dialog.SelectedPath = InitialDirectory ?? string.Empty;
                if (dialog.ShowDialog(new WindowWrapper(hWndOwner)) != DialogResult.OK)
                    return false;
=======
            using (var dialog = new FolderBrowserDialog { SelectedPath = InitialDirectory ?? string.Empty, ShowNewFolderButton = true })
            {
                if (dialog.ShowDialog(new WindowWrapper(hWndOwner)) != DialogResult.OK) return false;
>>>>>>> s9
                FileName = dialog.SelectedPath;
                return true;
            }
        }
    }
}
