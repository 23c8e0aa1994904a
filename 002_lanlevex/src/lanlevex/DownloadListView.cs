/*
 * A WPF download list whose grid columns the user can show, hide and resize, with the layout
 * stored through AntConfigManager. The constructor collects the columns declared in markup into
 * _columns, keyed by header Tag. LoadConfigColumns then rebuilds the visible set from the stored
 * config. Width changes write the layout back through SaveColumns, and clicking a header opens a
 * menu of show/hide toggles. The code also mirrors the row selection into Selected, toggles pause
 * from a row button and runs an action on double-click.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using WpfLocalization;
using ant.download.BO;
using ant.download.api;

namespace lanlevex
{
	public partial class DownloadListView : DownloadListBase
	{
		/// <summary>
		/// Set while LoadConfigColumns rebuilds the grid, so that width notifications raised by
		/// that rebuild do not save a half-built layout.
		/// </summary>
		private bool _isLoading;

		/// <summary>
		/// Holds every column declared in markup, visible or not, because LoadConfigColumns clears
		/// the view and can only re-add columns found here.
		/// </summary>
		private Dictionary<string, GridViewColumn> _columns = new Dictionary<string, GridViewColumn>();

		public DownloadListView()
		{
			InitializeComponent();
			BaseInit();
			RightClickMenu = List.ContextMenu;
			// Must follow InitializeComponent, since it reads List.View and the headers it
			// created.
			ExtractColumns();
		}

		private void ExtractColumns()
		{
			GridView view = List.View as GridView;
			foreach (GridViewColumn column in view.Columns)
			{
				GridViewColumnHeader header = column.Header as GridViewColumnHeader;
				// A column without a GridViewColumnHeader is not stored in _columns, so
				// LoadConfigColumns never puts it back after clearing the view.
				if (!(header != null))
				{
					continue;
				}
				GridViewColumn col = column;
				((INotifyPropertyChanged)col).PropertyChanged += delegate(object sender, PropertyChangedEventArgs e)
				{
					// ActualWidth changes when the user drags a column edge, so each resize saves
					// the whole visible layout.
					if (e.PropertyName == "ActualWidth" && !_isLoading)
					{
						SaveColumns();
					}
				};
				header.MouseDown += header_MouseDown;
				// Press and release both go to the same handler, which marks the event handled and
				// opens the column menu.
				header.MouseUp += header_MouseDown;
				// If two headers share a Tag, the first column is kept.
				if (!_columns.ContainsKey(header.Tag as string))
				{
					_columns.Add(header.Tag as string, column);
				}
			}
			LoadConfigColumns();
		}

		private void header_MouseDown(object sender, MouseButtonEventArgs e)
		{
			e.Handled = true;
			// Each item's click handler captures this one dictionary, so a toggle edits it in
			// place and writes it back whole.
			Dictionary<string, AntListColumnConfig> dictionary = GetConfigEntries();
			ContextMenu contextMenu = new ContextMenu();
			foreach (KeyValuePair<string, GridViewColumn> entry in _columns)
			{
				// Copied into a local so that each click closure keeps its own column key.
				KeyValuePair<string, GridViewColumn> current = entry;
				MenuItem menuItem = new MenuItem();
				GridViewColumnHeader gridViewColumnHeader = current.Value.Header as GridViewColumnHeader;
				// The Filename column is never offered in the menu, so it cannot be hidden from
				// here.
				if (gridViewColumnHeader == null || !(current.Key != "Filename"))
				{
					continue;
				}
				// A column with no config entry shows unchecked, and clicking it adds an entry
				// with Visible true.
				if (dictionary.ContainsKey(current.Key))
				{
					AntListColumnConfig antListColumnConfig = dictionary[current.Key];
					menuItem.IsChecked = antListColumnConfig.Visible;
				}
				menuItem.Header = gridViewColumnHeader.Content;
				menuItem.Click += delegate
				{
					if (dictionary.ContainsKey(current.Key))
					{
						dictionary[current.Key].Visible = !dictionary[current.Key].Visible;
					}
					else
					{
						dictionary.Add(current.Key, new AntListColumnConfig
						{
							Visible = true
						});
					}
					AntSingleton<AntConfigManager>.Instance.SetGridColumns(dictionary);
					LoadConfigColumns();
				};
				contextMenu.Items.Add(menuItem);
			}
			contextMenu.IsOpen = true;
		}

		private void LoadConfigColumns()
		{
			_isLoading = true;
			try
			{
				GridView gridView = List.View as GridView;
				// Columns are re-added in the config dictionary's enumeration order, not in markup
				// order.
				gridView.Columns.Clear();
				Dictionary<string, AntListColumnConfig> configEntries = GetConfigEntries();
				foreach (KeyValuePair<string, AntListColumnConfig> item in configEntries)
				{
					if (item.Value.Visible && _columns.ContainsKey(item.Key))
					{
						GridViewColumn gridViewColumn = _columns[item.Key];
						// A width of zero or less keeps the width already on the column.
						if (item.Value.Width > 0.0)
						{
							gridViewColumn.Width = item.Value.Width;
						}
						gridView.Columns.Add(gridViewColumn);
					}
				}
			}
			finally
			{
				_isLoading = false;
			}
		}

		private static Dictionary<string, AntListColumnConfig> GetConfigEntries()
		{
			Dictionary<string, AntListColumnConfig> dictionary = AntSingleton<AntConfigManager>.Instance.GetGridColumns();
			// A null or empty config falls back to six columns, all visible and with no width.
			if (dictionary == null || dictionary.Count == 0)
			{
				dictionary = new Dictionary<string, AntListColumnConfig>();
				dictionary.Add("Filename", new AntListColumnConfig
				{
					Visible = true
				});
				dictionary.Add("Size", new AntListColumnConfig
				{
					Visible = true
				});
				dictionary.Add("ETA", new AntListColumnConfig
				{
					Visible = true
				});
				dictionary.Add("Status", new AntListColumnConfig
				{
					Visible = true
				});
				dictionary.Add("Speed", new AntListColumnConfig
				{
					Visible = true
				});
				dictionary.Add("Resume", new AntListColumnConfig
				{
					Visible = true
				});
			}
			return dictionary;
		}

		private void SaveColumns()
		{
			// Only columns now in the view are written, so hidden columns lose their entries and
			// show later as unchecked, missing entries.
			Dictionary<string, AntListColumnConfig> dictionary = new Dictionary<string, AntListColumnConfig>();
			GridView gridView = List.View as GridView;
			foreach (GridViewColumn column in gridView.Columns)
			{
				GridViewColumnHeader gridViewColumnHeader = column.Header as GridViewColumnHeader;
				if (gridViewColumnHeader != null)
				{
					string tag = gridViewColumnHeader.Tag as string;
					if (!dictionary.ContainsKey(tag))
					{
						dictionary.Add(tag, new AntListColumnConfig
						{
							Visible = true,
							Width = column.Width
						});
					}
				}
			}
			AntSingleton<AntConfigManager>.Instance.SetGridColumns(dictionary);
		}

		private void List_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Selected is rebuilt from scratch on every change, skipping items that are not
			// DownloadListData.
			Selected.Clear();
			foreach (object selectedItem in List.SelectedItems)
			{
				DownloadListData downloadListData = selectedItem as DownloadListData;
				if (downloadListData != null)
				{
					Selected.Add(downloadListData);
				}
			}
		}

		/// <summary>
		/// For each guid, in order, the first matching item is selected; the scan repeats over all
		/// items for each guid.
		/// </summary>
		protected override void OnSelectedOrderChanged(List<string> guids)
		{
			List.SelectedItems.Clear();
			foreach (string guid in guids)
			{
				foreach (object item2 in List.ItemsSource)
				{
					DownloadListData downloadListData = item2 as DownloadListData;
					if (downloadListData.Guid == guid)
					{
						List.SelectedItems.Add(downloadListData);
						break;
					}
				}
			}
		}

		protected void Button_TogglePause(object sender, RoutedEventArgs e)
		{
			try
			{
				// The row is found from the clicked button's container, and any exception on the
				// way is swallowed.
				ListViewItem listViewItem = List.ContainerFromElement(sender as Button) as ListViewItem;
				DownloadListData downloadListData = listViewItem.Content as DownloadListData;
				if (downloadListData == null)
				{
					return;
				}
				AntDownloadManager.Instance.TogglePause(downloadListData.Guid);
			}
			catch (Exception)
			{
			}
		}

		private void List_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// Any mouse press that reaches this handler clears the current selection.
			List.SelectedItems.Clear();
		}

		private void List_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			// Only a double click on a row runs the configured action, for that row.
			ListViewItem listViewItem = List.ContainerFromElement(e.OriginalSource as DependencyObject) as ListViewItem;
			// A click outside any row, or on a row whose content is not DownloadListData, gives
			// null and does nothing.
			DownloadListData downloadListData = (listViewItem == null) ? null : (listViewItem.Content as DownloadListData);
			if (downloadListData != null)
			{
				DoubleClickAction(downloadListData.Guid);
			}
		}
	}
}
