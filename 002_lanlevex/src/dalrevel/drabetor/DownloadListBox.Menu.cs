using System.Linq;
using System.Windows;
using ant.download.api;

namespace dalrevel.drabetor
{
    /// <summary>
    /// Menu actions the card list names that the list base does not hold.
    /// </summary>
    public sealed partial class DownloadListBox
    {
        /// <summary>Copies the links of the selected downloads, one a line.</summary>
        private void OnCopyUrlClick(object sender, RoutedEventArgs e)
        {
            if (Selected.Count == 0)
                return;
            Clipboard.SetText(string.Join("\r\n", Selected.Select(d => AntDownloadManager.Instance.Get(d.Guid)).Where(d => d != null).Select(d => d.Source)));
        }

        private void OnSelectAllClick(object sender, RoutedEventArgs e)
        {
            listBox.SelectAll();
        }
    }
}
