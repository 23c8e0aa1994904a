using lanlevex.api;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace lanlevex
{
    /// <summary>
    /// Creates, copies, edits, imports, exports and deletes themes through ThemeChanger. Like the
    /// language editor, closing only hides it, so the settings can show the same instance again.
    /// </summary>
    public partial class ThemeEditor : MahApps.Metro.Controls.MetroWindow
    {
        public ThemeEditor()
        {
            InitializeComponent();

            this.Closing += ThemeEditor_Closing;
            this.Loaded += ThemeEditor_Loaded;
        }

        void ThemeEditor_Loaded(object sender, RoutedEventArgs e)
        {
            ReloadThemes(ThemeChanger.Instance.CurrentGuid);
        }

        void ThemeEditor_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
            Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Refills the list and selects guid; the theme lists of open settings windows follow.
        /// </summary>
        void ReloadThemes(string guid)
        {
            Themes.ItemsSource = ThemeChanger.Instance.List();
            Themes.SelectedValue = guid;
            if (Themes.SelectedValue == null)
                Themes.SelectedValue = ThemeChanger.Instance.CurrentGuid;

            foreach (Window w in Application.Current.Windows)
            {
                SettingsWindow settings = w as SettingsWindow;
                if (settings != null)
                    settings.Details.ReloadThemes();
            }
        }

        DisplayTheme SelectedTheme
        {
            get { return Themes.SelectedItem as DisplayTheme; }
        }

        /// <summary>
        /// Every colour key of the default theme is listed; a key the theme does not hold shows the
        /// default's colour, which is what GetColor gives for it.
        /// </summary>
        private void Themes_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            DisplayTheme theme = Themes.SelectedItem as DisplayTheme;
            if (theme == null)
                return;

            ThemeName.Text = theme.Name;
            ThemeAuthor.Text = theme.Author;
            ThemeName.IsReadOnly = ThemeAuthor.IsReadOnly = theme.IsSystem;

            Dictionary<string, Color> colours = new Dictionary<string, Color>();
            if (ThemeChanger.Instance.Default != null && ThemeChanger.Instance.Default.Colours != null)
                foreach (var pair in ThemeChanger.Instance.Default.Colours)
                    colours[pair.Key] = pair.Value;
            if (theme.Colours != null)
                foreach (var pair in theme.Colours)
                    colours[pair.Key] = pair.Value;

            ColourList.ItemsSource = colours.OrderBy(p => p.Key).Select(p => new ColourEntry()
            {
                Key = p.Key,
                Value = p.Value.ToString(),
                ReadOnly = theme.IsSystem
            }).ToList();
        }

        private void NewButton_Click(object sender, RoutedEventArgs e)
        {
            DisplayTheme theme = ThemeChanger.Instance.CreateNew();
            ReloadThemes(theme.Guid);
        }

        private void CopyButton_Click(object sender, RoutedEventArgs e)
        {
            DisplayTheme copy = ThemeChanger.Instance.Copy(Themes.SelectedValue as string);
            if (copy != null)
                ReloadThemes(copy.Guid);
        }

        /// <summary>
        /// Writes the boxes into the theme and saves it; a colour that does not parse keeps its
        /// old value. The current theme is applied again so the change shows at once.
        /// </summary>
        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            DisplayTheme theme = SelectedTheme;
            if (theme == null || theme.IsSystem)
                return;

            theme.Name = ThemeName.Text;
            theme.Author = ThemeAuthor.Text;
            if (theme.Colours == null)
                theme.Colours = new Dictionary<string, Color>();

            var list = ColourList.ItemsSource as List<ColourEntry>;
            if (list != null)
            {
                foreach (ColourEntry entry in list)
                {
                    try
                    {
                        theme.Colours[entry.Key] = (Color)ColorConverter.ConvertFromString(entry.Value);
                    }
                    catch (Exception) { }
                }
            }

            ThemeChanger.Instance.Save(theme.Guid);
            if (ThemeChanger.Instance.CurrentGuid == theme.Guid)
                ThemeChanger.Instance.SetTheme(theme.Guid);

            ReloadThemes(theme.Guid);
        }

        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            DisplayTheme theme = SelectedTheme;
            if (theme == null || theme.IsSystem)
                return;

            var result = MessageBox.Show("Are you sure you want to delete this theme?", "Delete Theme", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result != MessageBoxResult.Yes)
                return;

            ThemeChanger.Instance.Delete(theme.Guid);
            ReloadThemes(ThemeChanger.Instance.CurrentGuid);
        }

        private void ImportButton_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            if (dialog.ShowDialog() != true)
                return;

            try
            {
                DisplayTheme theme = ThemeChanger.Instance.Import(dialog.FileName);
                ReloadThemes(theme.Guid);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Import Failed", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void ExportButton_Click(object sender, RoutedEventArgs e)
        {
            DisplayTheme theme = SelectedTheme;
            if (theme == null)
                return;

            SaveFileDialog dialog = new SaveFileDialog();
            dialog.FileName = theme.Name;
            dialog.DefaultExt = ".json";
            dialog.Filter = "Theme Files (.json)|*.json";
            if (dialog.ShowDialog() != true)
                return;

            ThemeChanger.Instance.Save(theme.Guid, dialog.FileName);
        }

        /// <summary>
        /// One colour row: the swatch follows the text while it parses.
        /// </summary>
        public class ColourEntry : INotifyPropertyChanged
        {
            string _value;
            public string Key { get; set; }
            public bool ReadOnly { get; set; }
            public string Value
            {
                get { return _value; }
                set
                {
                    _value = value;
                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs("Swatch"));
                }
            }
            public Brush Swatch
            {
                get
                {
                    try { return new SolidColorBrush((Color)ColorConverter.ConvertFromString(_value)); }
                    catch (Exception) { return Brushes.Transparent; }
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;
        }
    }
}
