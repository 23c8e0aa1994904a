/*
 * Lists downloads in a grid view where users can sort by clicking a column header and choose
 * visible columns from a right-click menu. Column visibility and widths are saved through
 * AntConfigManager. The constructor's order matters: InitializeColumns indexes every tagged column
 * declared in markup before ApplyColumnSettings clears the grid and re-adds only the visible ones.
 * A width change on a column saves the current layout, except while a rebuild is running.
 * Selection changes are copied into SelectedDownloads for the base view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ant.download.BO;
using ant.download.api;

namespace App.Views {
  public sealed partial class DownloadListView : DownloadViewBase {
    /// <summary>
    /// Tag of the column last sorted ascending, or null after a descending sort, so repeated clicks
    /// on one header alternate direction.
    /// </summary>
    private string sortedColumnTag;
    /// <summary>
    /// True while ApplyColumnSettings rebuilds the grid, so that width changes caused by the
    /// rebuild are not saved back.
    /// </summary>
    private bool updatingColumns;
    /// <summary>
    /// Holds every tagged column, including columns later removed from the grid, so they can be
    /// shown again; for a repeated tag, the first column is kept.
    /// </summary>
    private Dictionary<string, GridViewColumn> columnsByTag = new Dictionary<string, GridViewColumn>();

    public DownloadListView() {
      this.InitializeComponent();
      this.InitializeView();
      this.PrepareContextMenu(this.listView.ContextMenu);
      this.InitializeColumns();
    }

    private void InitializeColumns() {
      // Runs before any rebuild, so it sees every column declared in markup.
      foreach (GridViewColumn column in (this.listView.View as GridView).Columns) {
        GridViewColumnHeader header = column.Header as GridViewColumnHeader;
        if (header != null) {
          ((INotifyPropertyChanged) column).PropertyChanged += new PropertyChangedEventHandler(this.Column_PropertyChanged);
          header.MouseRightButtonDown += new MouseButtonEventHandler(this.ColumnHeader_MouseRightButton);
          header.MouseRightButtonUp += new MouseButtonEventHandler(this.ColumnHeader_MouseRightButton);
          header.MouseLeftButtonDown += new MouseButtonEventHandler(this.ColumnHeader_MouseLeftButtonDown);
          if (!this.columnsByTag.ContainsKey(header.Tag as string))
            this.columnsByTag.Add(header.Tag as string, column);
        }
      }

      this.ApplyColumnSettings();
    }

    private void ColumnHeader_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
      string tag = (string) (sender as GridViewColumnHeader).Tag;
      string sortProperty = (string) null;
      // Maps a header tag to the bound property it sorts by; an unknown tag leaves null and the
      // click is ignored.
      switch (tag) {
        case "wYBaqDqHETpYQEbpYBgFCThXtaYY":
          sortProperty = "speedLeft";
          break;
        case "ueqIYNTKqXCcIKzqOMcDQjD":
          sortProperty = "ueqIYNTKqXCcIKzqOMcDQjD";
          break;
        case "qXEnUDflqKBJOuFzvphqfLnRgcGlpgBMd":
          sortProperty = "processLeft";
          break;
        case "vIdyWH":
          sortProperty = "Size";
          break;
        case "CVdkWX":
          sortProperty = "ProgressStr";
          break;
        case "lwtBmpQZiGsxAvCWZSFl":
          sortProperty = "Name";
          break;
        case "IiXerIO":
          sortProperty = "percentStr";
          break;
      }
      if (sortProperty == null)
        return;
      ListSortDirection direction = ListSortDirection.Ascending;
      // Example: the first click on a header sorts ascending and records its tag, a second click
      // sorts descending and clears the tag, and a third click sorts ascending again; clicking a
      // different header always starts ascending.
      if (this.sortedColumnTag == tag) {
        this.sortedColumnTag = (string) null;
        direction = ListSortDirection.Descending;
      } else
        this.sortedColumnTag = tag;
      ICollectionView collectionView = this.listView.ItemsSource as ICollectionView;
      // Only one sort key is active at a time.
      collectionView.SortDescriptions.Clear();
      collectionView.SortDescriptions.Add(new SortDescription(sortProperty, direction));
    }

    private void ColumnHeader_MouseRightButton(object sender, MouseButtonEventArgs e) {
      ColumnMenuContext menuContext = new ColumnMenuContext();
      menuContext.owner = this;
      // Wired to both the press and the release of the right button; each builds a fresh menu from
      // the saved settings.
      e.Handled = true;
      menuContext.settings = LoadColumnSettings();
      ContextMenu contextMenu = new ContextMenu();
      foreach (KeyValuePair<string, GridViewColumn> openedColumn in this.columnsByTag) {
        ColumnMenuItemContext itemContext = new ColumnMenuItemContext();
        itemContext.menuContext = menuContext;
        itemContext.column = openedColumn;
        MenuItem menuItem = new MenuItem();
        GridViewColumnHeader header = itemContext.column.Value.Header as GridViewColumnHeader;
        // The column tagged ueqIYNTKqXCcIKzqOMcDQjD is left out of the menu, so it cannot be
        // hidden here; columns with no saved entry appear unchecked.
        if (header != null && itemContext.column.Key != "ueqIYNTKqXCcIKzqOMcDQjD") {
          if (itemContext.menuContext.settings.ContainsKey(itemContext.column.Key)) {
            GridColumn columnConfig = itemContext.menuContext.settings[itemContext.column.Key];
            menuItem.IsChecked = columnConfig.Visible;
          }
          menuItem.Header = header.Content;
          // Each item gets its own context holding its column, plus the settings loaded once for
          // this menu.
          menuItem.Click += new RoutedEventHandler(itemContext.OnClick);
          contextMenu.Items.Add((object) menuItem);
        }
      }
      contextMenu.IsOpen = true;
    }

    private void ApplyColumnSettings() {
      this.updatingColumns = true;
      try {
        GridView view = this.listView.View as GridView;
        // Columns are re-added in the saved dictionary's order; hidden entries and tags with no
        // known column are skipped.
        view.Columns.Clear();
        foreach (KeyValuePair<string, GridColumn> keyValuePair in LoadColumnSettings()) {
          if (keyValuePair.Value.Visible && this.columnsByTag.ContainsKey(keyValuePair.Key)) {
            GridViewColumn column = this.columnsByTag[keyValuePair.Key];
            // A saved width of zero or less keeps the column's current width.
            if (keyValuePair.Value.Width > 0.0)
              column.Width = keyValuePair.Value.Width;
            view.Columns.Add(column);
          }
        }
      } finally {
        // Cleared in finally so that later width changes are still saved if the rebuild throws.
        this.updatingColumns = false;
      }
    }

    private static Dictionary<string, GridColumn> LoadColumnSettings() {
      Dictionary<string, GridColumn> dictionary = Singleton<AntConfigManager>.GetInstance().GetGridColumns();
      // Missing or empty settings fall back to all seven tagged columns visible, with width 0 so
      // the markup widths stay.
      if (dictionary == null || dictionary.Count == 0) {
        dictionary = new Dictionary<string, GridColumn>();
        dictionary.Add("ueqIYNTKqXCcIKzqOMcDQjD", new GridColumn() {
          Visible = true
        });
        dictionary.Add("wYBaqDqHETpYQEbpYBgFCThXtaYY", new GridColumn() {
          Visible = true
        });
        dictionary.Add("lwtBmpQZiGsxAvCWZSFl", new GridColumn() {
          Visible = true
        });
        dictionary.Add("CVdkWX", new GridColumn() {
          Visible = true
        });
        dictionary.Add("vIdyWH", new GridColumn() {
          Visible = true
        });
        dictionary.Add("qXEnUDflqKBJOuFzvphqfLnRgcGlpgBMd", new GridColumn() {
          Visible = true
        });
        dictionary.Add("IiXerIO", new GridColumn() {
          Visible = true
        });
      }
      return dictionary;
    }

    private void SaveColumnSettings() {
      Dictionary<string, GridColumn> conf = new Dictionary<string, GridColumn>();
      // Only columns now in the grid are stored, all marked visible, so a hidden column is simply
      // absent and stays hidden when the settings are next applied.
      foreach (GridViewColumn column in (this.listView.View as GridView).Columns) {
        GridViewColumnHeader header = column.Header as GridViewColumnHeader;
        if (header != null) {
          string tag = header.Tag as string;
          if (!conf.ContainsKey(tag))
            conf.Add(tag, new GridColumn() {
              Visible = true,
              Width = column.Width
            });
        }
      }

      Singleton<AntConfigManager>.GetInstance().SetGridColumns(conf);
    }

    private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e) {
      // Rebuilt from scratch on every change, skipping items that are not DownloadListData.
      this.SelectedDownloads.Clear();
      foreach (object selectedItem in this.listView.SelectedItems) {
        DownloadListData downloadListData = selectedItem as DownloadListData;
        if (downloadListData != null)
          this.SelectedDownloads.Add(downloadListData);
      }
    }

    protected override void SelectDownloads(List<string> selectGuids) {
      this.listView.SelectedItems.Clear();
      // For each guid, the first matching item is selected; guids with no match select nothing.
      foreach (string selectGuid in selectGuids) {
        foreach (object itemsSource in this.listView.ItemsSource) {
          DownloadListData downloadListData = itemsSource as DownloadListData;
          if (downloadListData.Guid == selectGuid) {
            this.listView.SelectedItems.Add((object) downloadListData);
            break;
          }
        }
      }
    }

    protected void ItemButton_Click(object sender, RoutedEventArgs e) {
      try {
        // Walks from the clicked button to its row container to get the row's data; any exception
        // here is ignored.
        DownloadListData data = ((ListViewItem) this.listView.ContainerFromElement((DependencyObject) (Button) sender)).Content as DownloadListData;
        if (data == null)
          return;
        AntDownloadManager.GetInstance().ToggleDownload(data.Guid, new bool?());
      } catch (Exception) {}
    }

    private void ListView_MouseDown(object sender, MouseButtonEventArgs e) {
      this.listView.SelectedItems.Clear();
    }

    private void Column_PropertyChanged(object sender, PropertyChangedEventArgs e) {
      // Saves only Width changes made outside a rebuild.
      if (!(e.PropertyName == "Width") || this.updatingColumns)
        return;
      this.SaveColumnSettings();
    }

    /// <summary>
    /// Shared by all items of one open column menu.
    /// </summary>
    private sealed class ColumnMenuContext {
      public Dictionary<string, GridColumn> settings;
      public DownloadListView owner;
    }

    private sealed partial class ColumnMenuItemContext {
      /// <summary>
      /// The tag and column that this menu item shows or hides.
      /// </summary>
      public KeyValuePair<string, GridViewColumn> column;
      public ColumnMenuContext menuContext;
    }
  }
}
