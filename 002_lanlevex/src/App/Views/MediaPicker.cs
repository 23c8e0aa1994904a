using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Data;
using ant.download.api;

namespace App.Views
{
    /// <summary>
    /// The list of media streams in the add-media window: one row per stream with its title,
    /// format, resolution, audio bitrate and size; one row can be selected.
    /// </summary>
    public class MediaPicker : UserControl
    {
        public MediaPicker()
        {
            GridView view = new GridView();
            foreach (string column in new[] { "Title", "Extension", "Resolution", "AudioBitrate", "Length" })
            {
                view.Columns.Add(new GridViewColumn() { Header = column, DisplayMemberBinding = new Binding(column) });
            }
            ListControl = new ListView() { View = view, SelectionMode = SelectionMode.Single };
            Content = ListControl;
        }

        public ListView ListControl { get; private set; }

        /// <summary>
        /// Shows the entries and selects the first one.
        /// </summary>
        public void updateListView(List<AntMediaEntry> entries)
        {
            ListControl.ItemsSource = entries;
            ListControl.SelectedIndex = entries.Count > 0 ? 0 : -1;
        }

        public AntMediaEntry getSelectedItem()
        {
            return ListControl.SelectedItem as AntMediaEntry;
        }
    }
}
