/*
 * Lets the user pick a language from LanguageEngine and edit its name, local name, culture and
 * translated texts, as well as create, import, export, delete or save languages. Choosing a
 * language fills List2 with one ListEntry per text entry. The filter box and the blanks checkbox
 * then set each entry's IsActive, and typing in the filter is debounced by a half-second timer.
 * Saving writes the edited entries back, reloads the engine and rebuilds the language list while
 * keeping the selection. Closing only hides the window, so the same instance and its state are
 * kept for the next showing.
 */
using Microsoft.Win32;
using lanlevex.api;
using ninja;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace lanlevex
{
    /// <summary>
    /// Interaction logic for LanguageEditorWindow.xaml
    /// </summary>
    public partial class LanguageEditorWindow : MahApps.Metro.Controls.MetroWindow
    {
        public LanguageEditorWindow()
        {
            InitializeComponent();

            this.Closing += LanguageEditorWindow_Closing;
            this.Loaded += LanguageEditorWindow_Loaded;
            // The placeholder also marks "no filter": IsEntryVisible treats this exact text, in
            // any letter case, as showing everything.
            FilterTextBox.Text = _defaultSearchText;
        }

        void LanguageEditorWindow_Loaded(object sender, RoutedEventArgs e)
        {
            ReloadLanguages();
        }

        void LanguageEditorWindow_Closing(object sender, CancelEventArgs e)
        {
            // Cancelling the close and hiding the window instead keeps this instance usable, so it
            // can be shown again with its selection and edits intact.
            e.Cancel = true;
            Visibility = Visibility.Hidden;
        }

        public void ReloadLanguages()
        {
            // ItemsSource is replaced on the next line, so the current selection is captured first
            // and restored by Guid afterwards.
            var lastGuind = Language.SelectedValue;
            Language.ItemsSource = LanguageEngine.GetInstance().GetLanguages();

            if( lastGuind == null )
            {
                Language.SelectedValue = LanguageEngine.GetInstance().GetSelectedGuid();
            }
            else
            {
                Language.SelectedValue = lastGuind;
            }

            // no selection found, use the current guid
            if( Language.SelectedValue == null )
            {
                Language.SelectedValue = LanguageEngine.GetInstance().GetSelectedGuid();
            }

            // The main window is refreshed as well, so its own language list matches the edited
            // set.
            var window = (Application.Current.MainWindow as draveNo.dalreVelWindow);
            window.ReloadLanguages();
        }

        private void Language_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A selection change that only removed items, such as while ItemsSource is being
            // replaced, leaves the editor fields as they are.
            if (e.AddedItems.Count == 0) { return; }
            var info = e.AddedItems[0] as LanguageEngine.LanguageInfo;
            if (info == null) { return; }

            // Built-in languages are shown read-only: their header fields here, and each text row
            // through ListEntry.ReadOnly.
            TextName.IsReadOnly = info.IsBuiltIn();
            TextName.Text = info.Name;

            TextLocalName.IsReadOnly = info.IsBuiltIn();
            TextLocalName.Text = info.GetLocalName();

            TextCulture.Text = info.GetCulture();
            TextCulture.IsReadOnly = info.IsBuiltIn();

            var filterText = this.FilterTextBox.Text.ToLower();
            var values = LanguageEngine.GetInstance().GetTextEntries(info.Guid);
            List<ListEntry> list = new List<ListEntry>();
            foreach( var v in values )
            {
                var entry = new ListEntry() {
                    Entry = v,
                    IsActive = true,
                    ReadOnly = info.IsBuiltIn()
                };

                // The current filter is applied while the rows are built, so a newly chosen
                // language opens already filtered.
                IsEntryVisible(filterText, entry);

                list.Add(entry);
            }
            this.List2.ItemsSource = list;
        }

        private void List_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// Debounce timer for the filter box. A new one is made on each keystroke, and the field is
        /// set to null once the timer fires.
        /// </summary>
        private DispatcherTimer _filterTimer = new DispatcherTimer();


        private void _filterTimer_Tick(object sender, EventArgs e)
        {
            // Stopping and dropping the timer makes each debounce fire only once.
            _filterTimer.Stop();
            _filterTimer = null;

            FilterResults();
        }

        private void FilterResults()
        {
            // The filter text is lowercased once, so the substring match in IsEntryVisible is
            // case-insensitive.
            var filterText = this.FilterTextBox.Text.ToLower();
            if (List2 == null || List2.ItemsSource == null) { return; }

            int found = 0;
            var dataList = List2.ItemsSource;
            // The source is detached while the IsActive values change and reattached afterwards,
            // so the list rebuilds its rows from the updated entries.
            List2.ItemsSource = null;

            foreach (ListEntry entry in dataList)
            {
                IsEntryVisible(filterText, entry);

                if (entry.IsActive)
                {
                    found++;
                }
            }
            List2.ItemsSource = dataList;
            // Only active rows are counted; for example, 3 matching entries out of 40 shows 3
            // found.
            FoundCount.Text = string.Format("{0} found", found);
        }

        static protected string _defaultSearchText = "Filter Results...";

        /// <summary>
        /// Sets entry.IsActive rather than returning a value. With the blanks checkbox on, any
        /// entry that has a non-empty translation is hidden whatever the filter says. Otherwise the
        /// placeholder text shows every entry, and any other text must appear in the key, the
        /// source value or the translation. For example, the filter save shows an entry keyed
        /// MenuSave.
        /// </summary>
        private void IsEntryVisible(string filterText, ListEntry entry)
        {
            bool showBlanks = ShowBlank.IsChecked.Value;
            if( showBlanks && entry.Entry.Translated != string.Empty )
            {
                entry.IsActive = false;
                return;
            }

            if( filterText == _defaultSearchText.ToLower() )
            {
                entry.IsActive = true;
                return;
            }

            bool found = false;
            found |= entry.Entry.GetKey().ToLower().Contains(filterText);
            found |= entry.Entry.Value.ToLower().Contains(filterText);
            found |= entry.Entry.Translated.ToLower().Contains(filterText);

            entry.IsActive = found;
        }

        /// <summary>
        /// Row model for List2: wraps a TextEntry and carries the read-only flag and the filter's
        /// visibility flag.
        /// </summary>
        public class ListEntry : INotifyPropertyChanged
        {
            public LanguageEngine.TextEntry Entry { set; get; }
            public bool ReadOnly { set; get; }

            public bool IsActive
            {
                set
                {
                    // PropertyChanged is raised only on a real change, so refiltering leaves rows
                    // whose visibility did not change untouched.
                    if( _isActive == value )
                    {
                        return;
                    }
                    _isActive = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("IsActive"));
                    }
                }

                get { return _isActive; }
            }
            /// <summary>
            /// Entries start visible until a filter says otherwise.
            /// </summary>
            private bool _isActive = true;

            public event PropertyChangedEventHandler PropertyChanged;
        }

        private void FilterTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Each keystroke discards the pending timer and starts a fresh one, so the filter runs
            // once, 500 ms after the last change.
            if (_filterTimer != null)
            {
                _filterTimer.Stop();
                _filterTimer = null;
            }

            _filterTimer = new DispatcherTimer();
            _filterTimer.Tick += _filterTimer_Tick;

            _filterTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
            _filterTimer.Start();
        }

        private void ExportButton_Click(object sender, RoutedEventArgs e)
        {
            if (Language.SelectedValue == null) { return; }
            // The combo box value is the language Guid as a string, and the matching LanguageInfo
            // supplies the default file name.
            string guid = Language.SelectedValue as string;
            var info = LanguageEngine.GetInstance().GetLanguages().FirstOrDefault((p) => { return p.Guid == guid; });
            if (info == null) { return; }

            SaveFileDialog saveFileDialog1 = new SaveFileDialog();
            saveFileDialog1.FileName = info.Name;
            saveFileDialog1.DefaultExt = ".lang";
            saveFileDialog1.Filter = "Language Files (.lang)|*.lang";


            var result = saveFileDialog1.ShowDialog();
            // ShowDialog returns a nullable bool, so both false and null count as cancelled.
            if (result != true) { return; }

            LanguageEngine.GetInstance().SaveLanguage(guid, saveFileDialog1.FileName);
        }

        private void ImportButton_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog saveFileDialog1 = new OpenFileDialog();
            var result = saveFileDialog1.ShowDialog();

            if (result == false) { return; }

            try
            {
                LanguageEngine.GetInstance().ImportLanguage(saveFileDialog1.FileName);
                // The language list is reloaded only when the import succeeds; any exception is
                // shown to the user instead.
                ReloadLanguages();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "Import Failed", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            
        }

        private void NewButton_Click(object sender, RoutedEventArgs e)
        {
            var newLang = LanguageEngine.GetInstance().CreateLanguage();
            // Reloading first puts the new language into the combo box, so that selecting its Guid
            // can succeed.
            ReloadLanguages();
            Language.SelectedValue = newLang.Guid;
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            SaveLanguage();
        }

        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            if (Language.SelectedValue == null) { return; }
            string guid = Language.SelectedValue as string;
            var info = LanguageEngine.GetInstance().GetLanguages().FirstOrDefault((p) => { return p.Guid == guid; });
            // Built-in languages cannot be deleted.
            if (info.IsBuiltIn()) { return; }

            var result = System.Windows.MessageBox.Show("Are you sure you wan't to delete this language?", "Delete Language", System.Windows.MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result != System.Windows.MessageBoxResult.Yes)
            {
                return;
            }
            LanguageEngine.GetInstance().DeleteLanguage(guid);
            // The deleted Guid is no longer in the list, so ReloadLanguages falls back to the
            // engine's selected language.
            ReloadLanguages();
        }

        private void SaveLanguage()
        {
            if (Language.SelectedValue == null) { return; }

            // update the language name, etc
            string guid = Language.SelectedValue as string;
            var info = LanguageEngine.GetInstance().GetLanguages().FirstOrDefault((p) => { return p.Guid == guid; });
            // The header fields are written onto the LanguageInfo before the text list is checked,
            // so they change even when no texts are loaded.
            info.Name = TextName.Text;
            info.SetLocalName(TextLocalName.Text);
            info.SetCulture(TextCulture.Text);

            // ItemsSource holds every entry, not just the visible ones, so rows hidden by the
            // filter are saved too.
            var list = List2.ItemsSource as List<ListEntry>;
            if (list == null) { return; }
            List<LanguageEngine.TextEntry> saveValues = new List<LanguageEngine.TextEntry>();
            foreach( var entry in list )
            {
                saveValues.Add(entry.Entry);
            }

            LanguageEngine.GetInstance().UpdateLanguage(info, saveValues);

            // force the language engine to update so the translations are correct, not cached
            LanguageEngine.GetInstance().Reload();

            // Rebuilding the list shows a renamed language under its new name while keeping the
            // same Guid selected.
            ReloadLanguages();
        }

        private void TextLocalName_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        private void TextCulture_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        private void TextName_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        private void List2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the selection keeps rows from staying highlighted; editing happens in each
            // row's own text box.
            this.List2.SelectedValue = null;
            
        }

        private void FilterTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // An empty box gets the placeholder back, which FilterResults and IsEntryVisible treat
            // as no filter.
            if( FilterTextBox.Text.Length == 0 )
            {
                FilterTextBox.Text = _defaultSearchText;
            }
        }

        private void FilterTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // The placeholder is cleared on focus so the user types into an empty box; this also
            // raises TextChanged and starts a debounce.
            if( FilterTextBox.Text == _defaultSearchText )
            {
                FilterTextBox.Text = "";
            }
        }

        /// <summary>
        /// Toggling the blanks checkbox refilters at once, without the debounce.
        /// </summary>
        private void ShowAll_Checked(object sender, RoutedEventArgs e)
        {
            FilterResults();        
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            switch( e.Key )
            {
                case Key.Tab:
                case Key.Return:
                    // Marking the key as handled stops the default Tab move and Return newline, so
                    // focus goes to the neighbouring row's translation instead.
                    e.Handled = true;
                    bool shiftModifier = false;
                    if( KeyPressManager.IsPressed(Key.LeftShift, false) || KeyPressManager.IsPressed(Key.RightShift, false))
                    {
                        shiftModifier = true;
                    }
                    // Finds the row that hosts the text box which raised the key.
                    var ourItem = ((ListBoxItem)this.List2.ContainerFromElement((TextBox)sender)).Content as ListEntry;

                    var list = this.List2.ItemsSource as List<ListEntry>;
                    if( list == null || ourItem == null ) { return; }
                    // Neighbours are chosen by list index; rows collapsed by the filter are
                    // skipped. Past either list end the focus stays put.
                    for (int i = 0; i < list.Count; i++)
                    {
                        if (list[i] == ourItem)
                        {
                            // The search steps at least once, then keeps stepping past inactive
                            // rows. For example, starting from index 3 with rows 4 and 5 filtered
                            // out, Tab lands on row 6.
                            int found = i;

                            // focus the next or previous entry
                            do
                            {
                                if( shiftModifier )
                                {
                                    found--;
                                }
                                else
                                {
                                    found++;
                                }
                            }
                            while (found >= 0 && found < list.Count && !list[found].IsActive);

                            if( found < 0 ) { found = i; }
                            if (found >= list.Count)
                            {
                                found = i;
                            }
                            if( i == found )    { return; }

                            // If the list has not generated a container for that index, no row is
                            // returned and focus stays where it is.
                            var item = this.List2.ItemContainerGenerator.ContainerFromIndex(found) as ListViewItem;
                            if( item == null ) { return; }
                            // The target row's text box is found by its name, TranslatedText, in
                            // that row's visual tree.
                            var list2 = GetFrameworkElementsByName<TextBox>(item, "TranslatedText" );
                            if( list2.Count > 0 )
                            {
                                list2[0].Focus();
                            }

                            return;
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// Depth-first search of the visual tree for elements whose exact type is T and, when a
        /// name is given, whose Name matches. When a child matches, it is added, and neither its
        /// own subtree nor its later siblings are searched. Matches already found in earlier
        /// siblings' subtrees are kept.
        /// </summary>
        private static List<T> GetFrameworkElementsByName<T>(FrameworkElement referenceElement, string name = null) where T : FrameworkElement
        {
            var result = new List<T>();
            FrameworkElement fe = null;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(referenceElement); i++)
            {
                fe = VisualTreeHelper.GetChild(referenceElement, i) as FrameworkElement;

                if (fe != null && fe.GetType() == typeof(T))
                {
                    if (name == null || fe.Name == name)
                    {
                        result.Add(fe as T);
                        break;
                    }
                }

                if (fe != null)
                {
                    var list = GetFrameworkElementsByName<T>(fe, name);
                    result.AddRange(list);
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the first element of exact type T found depth-first below referenceElement, or
        /// null if there is none. A subtree without a match resets the result to null, and the
        /// search moves on to the next sibling.
        /// </summary>
        private static T GetFrameworkElementByName<T>(FrameworkElement referenceElement) where T : FrameworkElement
        {
            FrameworkElement foundFrameworkElement = null;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(referenceElement); i++)
            {
                foundFrameworkElement = VisualTreeHelper.GetChild(referenceElement, i) as FrameworkElement;

                if (foundFrameworkElement != null && foundFrameworkElement.GetType() == typeof(T))
                {
                    break;
                }
                else if (foundFrameworkElement != null)
                {
                    foundFrameworkElement = (FrameworkElement)GetFrameworkElementByName<T>(foundFrameworkElement);

                    if (foundFrameworkElement != null && foundFrameworkElement.GetType() == typeof(T))
                    {
                        break;
                    }
                }
            }
            return foundFrameworkElement as T;
        }
    }
}
