using System;
using System.Windows.Forms;

namespace FolderSelect
{
    /// <summary>
    /// Folder picker shown modal to a window handle (see WindowWrapper); FileName holds the
    /// chosen folder.
    /// </summary>
    public class FolderSelectDialog
    {
        public string InitialDirectory { get; set; }

        public string FileName { get; private set; }

        public bool ShowDialog(IntPtr hWndOwner)
        {
            using (var dialog = new FolderBrowserDialog())
            {
                dialog.SelectedPath = InitialDirectory ?? string.Empty;
                if (dialog.ShowDialog(new WindowWrapper(hWndOwner)) != DialogResult.OK)
                    return false;
                FileName = dialog.SelectedPath;
                return true;
            }
        }
    }
}
