/*
 * Provides a window for browsing and editing the languages held by LanguageEngine.Instance(). A
 * combo box picks a language by its Guid. Its name, culture and description fill three text boxes,
 * and its text entries become TextEntryItem rows in a list view. UpdateEntryVisibility sets each
 * row's IsActive flag from the search text and the untranslated-only radio, and typing is
 * debounced by a 500 ms DispatcherTimer before ApplyFilter runs. Import and delete go through the
 * engine and then RefreshLanguages, as do save and new through SaveLanguage and OnNewClick.
 * RefreshLanguages rebinds the combo box and calls the main window's UpdateInterface. Closing only
 * hides the window, so one instance keeps its state between showings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using MahApps.Metro.Controls;
using Microsoft.Win32;
using ninja;

using draveNo;
namespace App.Views
{
	/// <summary>
	/// Interaction logic for LanguageEditorWindow.xaml
	/// </summary>
	public sealed partial class LanguageEditorWindow : MetroWindow
	{
		#region Properties

		/// <summary>
		/// The pending search timer. OnSearchTextChanged replaces it on each text change and
		/// OnSearchTimerTick sets it to null after firing, so a non-null value means a filter run
		/// is still waiting.
		/// </summary>
		private System.Windows.Threading.DispatcherTimer searchTimer = new System.Windows.Threading.DispatcherTimer();

		#endregion

		#region Constructor

		public LanguageEditorWindow()
		{
			InitializeComponent();
			Closing += OnClosing;
			Loaded += OnLoaded;
			// UpdateEntryVisibility treats SearchPlaceholder text, compared in lower case, as "no
			// search", and the focus handlers swap it in and out of the box.
			SearchTextBox.Text = SearchPlaceholder;
		}

		#endregion
		#region Constants

		/// <summary>
		/// Static, so it is looked up once and shared by all the handlers that compare the box text
		/// against it.
		/// </summary>
		protected static string SearchPlaceholder = StringLookup.Get(-1412745796);

		#endregion

		private void OnLoaded(object sender, System.Windows.RoutedEventArgs e)
		{
			RefreshLanguages();
		}

		private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Cancelling the close and collapsing the window keeps this instance alive, with its
			// selection and rows, for the next time it is shown.
			e.Cancel = true;
			this.Visibility = Visibility.Collapsed;
		}

		public void RefreshLanguages()
		{
			// Rebinding ItemsSource can drop the selection, so the old selected value is captured
			// first and restored by value. For example, if the selected language was just deleted,
			// restoring its id matches nothing, SelectedValue stays null, and the check below
			// falls back to DefaultId().
			var selectedId = LanguageComboBox.SelectedValue;
			LanguageComboBox.ItemsSource = LanguageEngine.Instance().GetAvailableLanguages();
			if (selectedId == null)
			{
				LanguageComboBox.SelectedValue = LanguageEngine.Instance().DefaultId();
			}
			else
			{
				LanguageComboBox.SelectedValue = selectedId;
			}

			if (LanguageComboBox.SelectedValue == null)
			{
				LanguageComboBox.SelectedValue = LanguageEngine.Instance().DefaultId();
			}

			var mainWindow = Application.Current.MainWindow as dalreVelWindow;
			// Runs after every refresh, including the one on load, so the main window updates its
			// interface whenever the language list changes.
			mainWindow.UpdateInterface();
		}

		private void OnLanguageSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// A pure deselection adds no items; the header fields and rows are then left as they
			// were.
			if (e.AddedItems.Count == 0)
			{
				return;
			}

			LanguageEngine.LanguageInfo language = e.AddedItems[0] as LanguageEngine.LanguageInfo;
			if (language == null)
			{
				return;
			}

			// A read-only language locks the name, culture and description boxes, and the same
			// flag is copied into every row's ReadOnly.
			NameTextBox.IsReadOnly = language.IsReadOnly();
			NameTextBox.Text = language.Name;
			CultureTextBox.IsReadOnly = language.IsReadOnly();
			CultureTextBox.Text = language.Culture();
			DescriptionTextBox.Text = language.Description();
			DescriptionTextBox.IsReadOnly = language.IsReadOnly();

			// Rows are filtered with the current search text as they are built, so switching
			// language keeps the active search.
			string searchText = SearchTextBox.Text.ToLower();

			var entries = LanguageEngine.Instance().GetLanguage(language.Guid);
			var items = new List<TextEntryItem>();
			foreach (var entry in entries)
			{
				var item = new TextEntryItem { Entry = entry, IsActive = true, ReadOnly = language.IsReadOnly() };
				UpdateEntryVisibility(searchText, item);
				items.Add(item);
			}

			// A List<TextEntryItem> is assigned on purpose, because SaveLanguage and
			// OnEntryKeyDown cast ItemsSource back to that type.
			EntriesListView.ItemsSource = items;
		}

		private void OnSearchTimerTick(object sender, System.EventArgs e)
		{
			// Stopping and dropping the timer makes it fire once per pause in typing.
			searchTimer.Stop();
			searchTimer = null;
			ApplyFilter();
		}

		private void ApplyFilter()
		{
			string searchText = SearchTextBox.Text.ToLower();
			if (EntriesListView == null || EntriesListView.ItemsSource == null)
			{
				return;
			}
			int matchCount = 0;
			var itemsSource = EntriesListView.ItemsSource;
			// Detaching and reattaching the same collection makes the list view re-read every item
			// after the IsActive flags change.
			EntriesListView.ItemsSource = null;
			foreach (TextEntryItem item in itemsSource)
			{
				UpdateEntryVisibility(searchText, item);
				if (item.IsActive)
				{
					matchCount++;
				}
			}

			EntriesListView.ItemsSource = itemsSource;
			MatchCountTextBlock.Text = string.Format(StringLookup.Get(-1412745836), matchCount);
		}

		/// <summary>
		/// The checks run in a fixed order: the untranslated filter first, then the placeholder,
		/// then substring matches. With untranslated-only checked, an entry whose Translated is
		/// "Hallo" is hidden whatever the search. With it unchecked, a search for "hal" shows that
		/// entry through Translated even if neither Id nor Value contains it.
		/// </summary>
		private void UpdateEntryVisibility(string searchText, TextEntryItem item)
		{
			var untranslatedOnly = UntranslatedOnlyRadio.IsChecked.Value;
			// An entry counts as untranslated only when Translated is exactly the empty string.
			if (untranslatedOnly && item.Entry.Translated != string.Empty)
			{
				item.IsActive = false;
				return;
			}

			// An empty search box also shows every row, because Contains("") is true for each
			// field.
			if (searchText == SearchPlaceholder.ToLower())
			{
				item.IsActive = true;
				return;
			}

			bool matches = false;
			// Both sides are lowercased, so the match ignores case; a hit in any of id, source
			// value or translation is enough.
			matches |= item.Entry.Id().ToLower().Contains(searchText);
			matches |= item.Entry.Value.ToLower().Contains(searchText);
			matches |= item.Entry.Translated.ToLower().Contains(searchText);
			item.IsActive = matches;
		}

		private void OnSearchTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
		{
			// Each change restarts the 500 ms wait. Typing "abc" quickly creates three timers,
			// stops the first two, and runs the filter once, 500 ms after the "c".
			if (searchTimer != null)
			{
				searchTimer.Stop();
				searchTimer = null;
			}

			searchTimer = new System.Windows.Threading.DispatcherTimer();
			searchTimer.Tick += OnSearchTimerTick;
			searchTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
			searchTimer.Start();
		}

		private void OnExportClick(object sender, System.Windows.RoutedEventArgs e)
		{
			bool accepted = true;

			string languageId = LanguageComboBox.SelectedValue as string;
			if (languageId == null)
			{
				return;
			}

			LanguageEngine.LanguageInfo language = System.Linq.Enumerable.FirstOrDefault(LanguageEngine.Instance().GetAvailableLanguages(), info => info.Guid == languageId);
			if (language == null)
			{
				return;
			}

			SaveFileDialog saveFileDialog = new SaveFileDialog();
			// The language name is offered as the default file name.
			saveFileDialog.FileName = language.Name;
			saveFileDialog.DefaultExt = StringLookup.Get(-1412745756);
			saveFileDialog.Filter = StringLookup.Get(-1412745744);

			bool? result = saveFileDialog.ShowDialog();

			// ShowDialog returns bool?, and comparing it with true rejects both a cancel (false)
			// and null.
			if (result != accepted)
			{
				return;
			}

			LanguageEngine.Instance().ExportLanguage(languageId, saveFileDialog.FileName);
		}

		private void OnImportClick(object sender, RoutedEventArgs e)
		{
			OpenFileDialog openFileDialog = new OpenFileDialog();
			// A cancelled dialog returns false and ends the import.
			if (openFileDialog.ShowDialog().Value == false)
			{
				return;
			}

			// Import errors are shown in a message box rather than propagated. RefreshLanguages is
			// skipped when the import fails.
			try
			{
				LanguageEngine.Instance().ImportLanguage(openFileDialog.FileName);
				RefreshLanguages();
			}
			catch (System.Exception ex)
			{
				System.Windows.MessageBox.Show(ex.Message, StringLookup.Get(-1412745772), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
			}
		}

		private void OnNewClick(object sender, RoutedEventArgs e)
		{
			LanguageEngine.LanguageInfo language = LanguageEngine.Instance().CreateLanguage();
			// The refresh must come first, because SelectedValue can only pick the new Guid once
			// that language is in ItemsSource.
			RefreshLanguages();
			LanguageComboBox.SelectedValue = language.Guid;
		}

		private void OnSaveClick(object sender, RoutedEventArgs e)
		{
			SaveLanguage();
		}

		private void OnDeleteClick(object sender, RoutedEventArgs e)
		{
			string languageId = LanguageComboBox.SelectedValue as string;
			if (languageId == null)
			{
				return;
			}

			LanguageEngine.LanguageInfo language = System.Linq.Enumerable.FirstOrDefault(LanguageEngine.Instance().GetAvailableLanguages(), info => info.Guid == languageId);
			// Read-only languages cannot be deleted; the click is ignored silently.
			if (language.IsReadOnly())
			{
				return;
			}

			MessageBoxResult result = System.Windows.MessageBox.Show(StringLookup.Get(-1412746200), StringLookup.Get(-1412746210), System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question);
			// Any answer other than Yes cancels the delete.
			if (result != MessageBoxResult.Yes)
			{
				return;
			}

			LanguageEngine.Instance().DeleteLanguage(languageId);
			RefreshLanguages();
		}

		/// <summary>
		/// Copies the header boxes into the LanguageInfo, gathers the entries from the rows, hands
		/// both to SetLanguage, persists with Save and then refreshes.
		/// </summary>
		private void SaveLanguage()
		{
			string languageId = LanguageComboBox.SelectedValue as string;
			if (languageId == null)
			{
				return;
			}

			var language = System.Linq.Enumerable.FirstOrDefault(LanguageEngine.Instance().GetAvailableLanguages(), info => info.Guid == languageId);
			language.Name = NameTextBox.Text;
			language.Culture(CultureTextBox.Text);
			language.Description(DescriptionTextBox.Text);
			// If ItemsSource is not a List<TextEntryItem>, SetLanguage and Save are skipped after
			// the header values have been assigned.
			var items = EntriesListView.ItemsSource as List<TextEntryItem>;
			if (items == null)
			{
				return;
			}

			var entries = new List<LanguageEngine.TextEntry>();
			// Every row is collected, hidden ones included, so an active filter never drops
			// entries from the saved language.
			foreach (var item in items)
			{
				entries.Add(item.Entry);
			}

			LanguageEngine.Instance().SetLanguage(language, entries);
			LanguageEngine.Instance().Save();
			RefreshLanguages();
		}

		private void OnCultureTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
		{

		}

		private void OnDescriptionTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
		{

		}

		private void OnNameTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
		{

		}

		private void OnEntriesSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			// The selection is cleared at once, so rows never stay highlighted; editing happens in
			// the row text boxes.
			EntriesListView.SelectedValue = null;
		}

		private void OnSearchLostFocus(object sender, RoutedEventArgs e)
		{
			// An empty box gets SearchPlaceholder back when it loses focus.
			if (SearchTextBox.Text.Length == 0)
			{
				SearchTextBox.Text = SearchPlaceholder;
			}
		}

		private void OnSearchGotFocus(object sender, RoutedEventArgs e)
		{
			// The box is cleared on focus only while it holds SearchPlaceholder, so real search
			// text is kept.
			if (SearchTextBox.Text == SearchPlaceholder)
			{
				SearchTextBox.Text = string.Empty;
			}
		}

		private void OnFilterChecked(object sender, RoutedEventArgs e)
		{
			// Changing the filter radio re-filters immediately, without waiting for the timer.
			ApplyFilter();
		}

		private void OnEntryKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			switch (e.Key)
			{
				case Key.Tab:
				case Key.Return:
					// Marking Tab and Return handled stops their default handling. Every other key
					// passes through untouched.
					e.Handled = true;
					int targetIndex, index;
					List<TextEntryItem> items;
					var backwards = false;
					// Either Shift key reverses the direction.
					if (ShortcutCatalog.IsKeyPressed(Key.LeftShift, false) || ShortcutCatalog.IsKeyPressed(Key.RightShift, false))
					{
						backwards = true;
					}

					// The row's data item is found by walking from the focused text box up to its
					// ListBoxItem container.
					var currentItem = ((System.Windows.Controls.ListBoxItem)EntriesListView.ContainerFromElement((System.Windows.Controls.TextBox)sender)).Content as TextEntryItem;

					items = EntriesListView.ItemsSource as List<TextEntryItem>;

					if (items == null || currentItem == null)
					{
						return;
					}

					// The current row is found by reference in the bound list.
					for (index = 0; index < items.Count; index++)
					{
						if (items[index] == currentItem)
						{
							targetIndex = index;

							// Rows collapsed by the search or filter are skipped.
							do
							{
								if (backwards)
								{
									targetIndex--;
								}
								else
								{
									targetIndex++;
								}
							}
							while (targetIndex >= 0 && targetIndex < items.Count && !items[targetIndex].IsActive);

							// A target past either list end falls back to the current index, so
							// focus stays put.
							if (targetIndex < 0)
							{
								targetIndex = index;
							}

							if (targetIndex >= items.Count)
							{
								targetIndex = index;
							}

							if (index == targetIndex)
							{
								return;
							}

							List<System.Windows.Controls.TextBox> textBoxes;
							ListViewItem container = EntriesListView.ItemContainerGenerator.ContainerFromIndex(targetIndex) as ListViewItem;
							// Searches the target row's visual tree for TextBoxes carrying the
							// name from StringLookup and focuses the first one found.
							textBoxes = FindVisualChildren<TextBox>(container, StringLookup.Get(-1412746124));

							if (textBoxes.Count > 0)
							{
								textBoxes[0].Focus();
							}

							return;
						}
					}

					return;
			}
		}

		#region Utils

		/// <summary>
		/// Walks the visual tree depth-first and accepts only an exact type match (subclasses do
		/// not count); a null name accepts any name. When a child matches, it is added and its
		/// remaining siblings are skipped. The match itself is not searched further, but children
		/// before it are.
		/// </summary>
		private static List<T> FindVisualChildren<T>(System.Windows.FrameworkElement start, string name) where T : System.Windows.FrameworkElement
		{
			List<T> result = new List<T>();

			System.Windows.FrameworkElement child = null;
			for (int i = 0; i < VisualTreeHelper.GetChildrenCount(start); i++)
			{
				child = VisualTreeHelper.GetChild(start, i) as System.Windows.FrameworkElement;
				if (child != null && child.GetType() == typeof(T))
				{
					if (name == null || child.Name == name)
					{
						result.Add(child as T);
						break;
					}
				}

				if (child != null)
				{
					List<T> nested = FindVisualChildren<T>(child, name);
					result.AddRange(nested);
				}
			}

			return result;
		}

		/// <summary>
		/// Returns the first descendant whose type is exactly T, searched depth-first and child by
		/// child.
		/// </summary>
		private static T FindVisualChild<T>(System.Windows.FrameworkElement start) where T : System.Windows.FrameworkElement
		{
			System.Windows.FrameworkElement child = null;
			for (int i = 0; i < VisualTreeHelper.GetChildrenCount(start); i++)
			{
				child = VisualTreeHelper.GetChild(start, i) as System.Windows.FrameworkElement;
				if (child != null && child.GetType() == typeof(T))
				{
					break;
				}
				else if (child != null)
				{
					child = FindVisualChild<T>(child);
					if (child != null && child.GetType() == typeof(T))
					{
						break;
					}
				}
			}

			return child as T;
		}

		#endregion

		/// <summary>
		/// Wraps one LanguageEngine.TextEntry with the row's ReadOnly and IsActive flags. Only
		/// IsActive raises PropertyChanged, so it is the only flag that updates bound views after
		/// the row is built.
		/// </summary>
		public sealed class TextEntryItem : System.ComponentModel.INotifyPropertyChanged
		{
			private bool isActive = true;

			public TextEntryItem()
			{
			}

			public ninja.LanguageEngine.TextEntry Entry { get; set; }

			public bool ReadOnly { get; set; }

			public bool IsActive
			{
				get
				{
					return isActive;
				}
				set
				{
					// ApplyFilter assigns IsActive on every item each pass, and this guard keeps
					// unchanged rows from raising events.
					if (isActive == value)
					{
						return;
					}

					isActive = value;
					if (PropertyChanged != null)
					{
						// The property name in the event comes from StringLookup and has to equal
						// the name the bindings listen for.
						PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(StringLookup.Get(-1412729569)));
					}
				}
			}

			public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
		}
	}
}
