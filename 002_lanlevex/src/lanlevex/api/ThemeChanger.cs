/*
 * Keeps the set of colour themes for the WPF UI and pushes their colours into resource
 * dictionaries. Initialize loads themes embedded in the assembly, with the one whose name contains
 * .default.json becoming the fallback default, then loads JSON files from ExternalFolder.
 * ExternalFolder must therefore be set before Initialize for user themes to appear. Non-default
 * themes live in _themes keyed by Guid, and SetTheme picks the current one and raises
 * OnThemeChanged. Create, copy, import, save and delete read or write files named by the theme
 * Guid inside ExternalFolder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Media;

namespace lanlevex.api
{
    using lanlevex.BO;
    using Newtonsoft.Json;
    using System.Windows;
    using System.Windows.Media.Imaging;

    public class ThemeChanger
    {
        #region Properties
        /// <summary>
        /// Raised by every SetTheme call, even when the guid matched nothing and the theme fell
        /// back to the default. The args carry no data, so handlers read CurrentTheme.
        /// </summary>
        public event EventHandler<ThemeChangedEventArgs> OnThemeChanged;
        /// <summary>
        /// The default theme is never stored here, so List and Import check it separately. An
        /// external file with the same Guid as an embedded theme replaces it, because LoadExternal
        /// runs after LoadEmbeded.
        /// </summary>
        public Dictionary<string, DisplayTheme> _themes = new Dictionary<string, DisplayTheme>();
        DisplayTheme _defaultTheme;
        string _externalFolder;
        /// <summary>
        /// C# lock is reentrant, so ExternalFolder taking this lock while Initialize already holds
        /// it does not block.
        /// </summary>
        private object _lock = new object();

        /// <summary>
        /// Built when the type loads. The setter lets callers swap in another instance, and
        /// Instance returns whatever was last assigned.
        /// </summary>
        static ThemeChanger _instance = new ThemeChanger();
        DisplayTheme _currentTheme;
        #endregion


        #region Constructors
        public ThemeChanger()
        {

        }
        #endregion

        #region Public Getters & Setters
        public DisplayTheme Default
        {
            get
            {
                return _defaultTheme;
            }
        }
        public string ExternalFolder
        {
            get
            {
                lock (_lock)
                {
                    return _externalFolder;
                }
            }
            set
            {
                lock (_lock)
                {
                    _externalFolder = value;
                }
            }
        }
        public static ThemeChanger Instance
        {
            get
            {
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }
        #endregion

        #region Public Property Getters
        /// <summary>
        /// Looks in the current theme, then the default, then returns Colors.Red. Red also comes
        /// back when no default was loaded, so a red control points to a missing key or a failed
        /// embedded load.
        /// </summary>
        public Color GetColor(string key)
        {
            if (_defaultTheme == null)
                return Colors.Red;

            DisplayTheme current = _currentTheme;
            if (current == null)
                current = _defaultTheme;

            if (!current.Colours.ContainsKey(key))
            {
                if (_defaultTheme.Colours.ContainsKey(key))
                    return _defaultTheme.Colours[key];

                return Colors.Red;
            }

            return current.Colours[key];
        }
        public Brush GetBrush(string key)
        {
            return new SolidColorBrush(GetColor(key));
        }
        /// <summary>
        /// The key is removed before Add because ResourceDictionary.Add throws on a key that
        /// already exists.
        /// </summary>
        public void SetResourceBrush(string resourceKey, string themeKey, ResourceDictionary resource)
        {
            if (resource.Contains(resourceKey))
                resource.Remove(resourceKey);

            resource.Add(resourceKey, GetBrush(themeKey));
        }
        public void SetResourceBrush(ResourceKey resourceKey, string themeKey, ResourceDictionary resource)
        {
            if (resource.Contains(resourceKey))
                resource.Remove(resourceKey);

            resource.Add(resourceKey, GetBrush(themeKey));
        }
        public void SetResourceBrush(string resourceKey, Brush brush, ResourceDictionary resource)
        {
            if (resource.Contains(resourceKey))
                resource.Remove(resourceKey);

            resource.Add(resourceKey, brush);
        }
        public void SetResourceColor(string resourceKey, string themeKey, ResourceDictionary resource)
        {
            if (resource.Contains(resourceKey))
                resource.Remove(resourceKey);

            resource.Add(resourceKey, GetColor(themeKey));
        }
        /// <summary>
        /// Replaces the application resource only when it already holds a SolidColorBrush. A
        /// missing key or another type is left alone, unlike SetResourceColor below, which always
        /// assigns.
        /// </summary>
        public void SetResourceBrush(string resourceKey, string themeKey)
        {
            if (Application.Current == null)
                return;

            SolidColorBrush b = Application.Current.Resources[resourceKey] as SolidColorBrush;
            if (b == null)
                return;

            Application.Current.Resources[resourceKey] = GetBrush(themeKey);
        }
        public void SetResourceColor(string resourceKey, string themeKey)
        {
            if (Application.Current == null)
                return;

            Application.Current.Resources[resourceKey] = GetColor(themeKey);
        }
        /// <summary>
        /// A null or unknown guid clears the selection, so CurrentTheme and GetColor fall back to
        /// the default theme.
        /// </summary>
        public void SetTheme(string guid)
        {
            _currentTheme = null;
            if (guid != null)
            {
                if (_themes.ContainsKey(guid))
                {
                    _currentTheme = _themes[guid];
                }
            }

            EventHandler<ThemeChangedEventArgs> handler = OnThemeChanged;
            if (handler != null)
                handler(this, new ThemeChangedEventArgs());

        }

        /// <summary>
        /// Returns an empty string for every key.
        /// </summary>
        public string GetIconPath(string key)
        {
            return string.Empty;
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// Embedded themes load first so external files can override embedded themes with the same
        /// Guid. Reloading adds or replaces themes but never removes them from _themes.
        /// </summary>
        public void Initialize()
        {
            lock (_lock)
            {
                LoadEmbeded();
                LoadExternal();
            }
        }
        /// <summary>
        /// Every file in the folder is tried as a theme. LoadConfig skips .backup files and falls
        /// back to a file's backup when the file itself will not parse, and files that yield null
        /// are ignored. An IO error ends the scan silently and keeps the themes already added.
        /// </summary>
        protected void LoadExternal()
        {
            try
            {
                string folder = ExternalFolder;
                if (folder == null || folder.Length == 0)
                    return;

                if (!Directory.Exists(folder))
                    return;

                string[] files = Directory.GetFiles(folder);
                foreach (string file in files)
                {
                    DisplayTheme theme = FileExtensions.LoadConfig<DisplayTheme>(file);
                    if (theme != null)
                        AddTheme(theme);
                }
            }
            catch (Exception)
            {
            }
        }
        public DisplayTheme CurrentTheme
        {
            get
            {
                if (_currentTheme != null)
                    return _currentTheme;

                if (_defaultTheme != null)
                    return _defaultTheme;

                return null;
            }
        }
        /// <summary>
        /// Null only when neither a current nor a default theme exists.
        /// </summary>
        public string CurrentGuid
        {
            get
            {
                DisplayTheme current = CurrentTheme;
                if (current != null)
                    return current.Guid;

                return null;
            }
        }
        /// <summary>
        /// With returnDefault true, an empty, null or unknown guid yields the default theme. Delete
        /// relies on this: an unknown guid resolves to the system default and is then refused.
        /// </summary>
        public DisplayTheme GetTheme(string guid, bool returnDefault = true)
        {
            DisplayTheme found = null;
            if (guid != null && guid.Length > 0 && _themes.ContainsKey(guid))
                found = _themes[guid];

            if (found == null && _defaultTheme != null)
            {
                if (returnDefault)
                    found = _defaultTheme;
            }

            if (found == null)
                return null;

            return found;
        }
        /// <summary>
        /// Refuses system themes and guids that would not name a file directly in ExternalFolder.
        /// Otherwise it deletes the file and its backup and drops the entry; if that theme was
        /// current, it resets to the default and raises OnThemeChanged. Errors are swallowed.
        /// </summary>
        internal void Delete(string guid)
        {
            try
            {
                // Read before anything changes so the final step knows whether the theme being
                // shown was the one deleted.
                bool wasCurrent = guid == CurrentGuid;

                DisplayTheme t = GetTheme(guid, true);
                if (t == null)
                    return;

                if (ExternalFolder == null || ExternalFolder.Length == 0)
                    return;

                if (t.IsSystem)
                    return;

                if (!IsThemeFileName(guid))
                    return;

                string filePath = Path.Combine(ExternalFolder, guid);
                if (!File.Exists(filePath))
                    return;

                File.Delete(filePath);

                string backupPath = filePath + ".backup";
                if (File.Exists(backupPath))
                    File.Delete(backupPath);

                lock (_lock)
                {
                    if (_themes.ContainsKey(guid))
                        _themes.Remove(guid);
                }

                if (wasCurrent)
                    SetTheme(null);

            }
            catch (Exception) { }
        }
        #endregion
        #region Protected Methods
        protected void LoadEmbeded()
        {
            try
            {
                Assembly assembly = Assembly.GetExecutingAssembly();
                string[] names = assembly.GetManifestResourceNames();

                // Matches resource names containing .Themes_Embeded. and ending in a .json name.
                // For example, a name ending .Themes_Embeded.default.json becomes the default
                // theme rather than a dictionary entry.
                Regex regex = new Regex(@"\.Themes_Embeded\..+\.json");
                foreach (string name in names)
                {
                    if (regex.IsMatch(name))
                    {
                        bool isDefault = name.Contains(".default.json");
                        LoadFromResource(assembly, name, isDefault);
                    }
                }

            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// A theme that fails to parse throws, and LoadEmbeded catches it outside its loop, so
        /// embedded themes after it are not loaded. Every embedded theme is marked IsSystem, which
        /// makes Save and Delete leave it alone.
        /// </summary>
        private void LoadFromResource(Assembly assembly, string name, bool isDefault)
        {
            using (Stream stream = assembly.GetManifestResourceStream(name))
            using (StreamReader reader = new StreamReader(stream))
            {
                string str = reader.ReadToEnd();
                DisplayTheme theme = LoadJson(str);
                if (theme == null)
                    throw new Exception("Failed to load internal!!!");

                theme.IsSystem = true;
                if (theme == null)
                    return;

                if (isDefault)
                    _defaultTheme = theme;
                else
                    AddTheme(theme);
            }
        }
        protected DisplayTheme LoadJson(string json)
        {
            try
            {
                return JsonConvert.DeserializeObject<DisplayTheme>(json);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// True only when the guid, combined with ExternalFolder, resolves to a file directly
        /// inside that folder. For example, ".." has no invalid file-name characters but resolves
        /// to the folder's parent, whose directory differs from the folder, so it is rejected. The
        /// comparison ignores case and trailing separators.
        /// </summary>
        private bool IsThemeFileName(string guid)
        {
            if (string.IsNullOrEmpty(guid) || guid.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                return false;

            char[] separators = new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            string folder = Path.GetFullPath(ExternalFolder).TrimEnd(separators);
            string parent = Path.GetDirectoryName(Path.GetFullPath(Path.Combine(folder, guid)));
            if (parent == null)
                return false;

            return string.Equals(parent.TrimEnd(separators), folder, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Adding an existing Guid replaces the stored theme instead of throwing.
        /// </summary>
        private void AddTheme(DisplayTheme theme)
        {
            if (_themes.ContainsKey(theme.Guid))
                _themes[theme.Guid] = theme;
            else
                _themes.Add(theme.Guid, theme);

        }
        /// <summary>
        /// With a path, writes compact JSON of any theme, system ones included, straight to that
        /// path. Without a path, it writes only non-system themes to ExternalFolder/Guid through
        /// SaveConfig, which keeps a .backup. Failures are logged, not thrown.
        /// </summary>
        internal void Save(string guid, string path = null)
        {
            try
            {
                DisplayTheme theme = GetTheme(guid, true);
                if (theme == null)
                    return;

                if (path != null && path.Length > 0)
                {
                    string json = JsonConvert.SerializeObject(theme);
                    File.WriteAllText(path, json);
                }
                else
                {
                    if (theme.IsSystem)
                        return;

                    if (!Directory.Exists(ExternalFolder))
                        Directory.CreateDirectory(ExternalFolder);

                    if (!IsThemeFileName(theme.Guid))
                        throw new ArgumentException("Invalid theme file name");

                    string filePath = Path.Combine(ExternalFolder, theme.Guid);
                    FileExtensions.SaveConfig(filePath, theme);
                }
            }
            catch (Exception e)
            {
                LoggingBO.Instance.Log(string.Format("Failed to save file: {0}", e.Message), lanlevex.BO.LoggingType.LogLevel.Error);
            }
        }
        /// <summary>
        /// Assigns a fresh Guid when the file's Guid is blank, unusable as a file name, or already
        /// used by the default or a loaded theme, so an import never overwrites an existing theme.
        /// It throws on an unreadable file or an unset folder.
        /// </summary>
        internal DisplayTheme Import(string path)
        {
            DisplayTheme theme = FileExtensions.LoadConfig<DisplayTheme>(path);
            if (theme == null)
            {
                throw new Exception("Failed to load file, invalid format");
            }

            if (ExternalFolder == null || ExternalFolder.Length == 0)
            {
                throw new Exception("No external folder specified");
            }

            // the guid is blank or not usable as a file name we should add one
            if (theme.Guid == null || theme.Guid == string.Empty || !IsThemeFileName(theme.Guid))
            {
                theme.Guid = Guid.NewGuid().ToString();
            }

            lock (_lock)
            {

                // if the theme already exists we should change the guid.
                DisplayTheme existing = null;
                if (_defaultTheme != null && _defaultTheme.Guid == theme.Guid)
                    existing = _defaultTheme;

                if (_themes.ContainsKey(theme.Guid))
                    existing = _themes[theme.Guid];

                if (existing != null)
                    theme.Guid = Guid.NewGuid().ToString();
            }

            if (!Directory.Exists(ExternalFolder))
                Directory.CreateDirectory(ExternalFolder);

            string json = JsonConvert.SerializeObject(theme);

            theme.IsSystem = false;
            string filePath = Path.Combine(ExternalFolder, theme.Guid);
            // Written directly with no temp file or backup, unlike the SaveConfig path used by
            // Save.
            File.WriteAllText(filePath, json);

            lock (_lock)
            {
                _themes.Add(theme.Guid, theme);
            }

            return theme;

        }
        /// <summary>
        /// Returns a new list with the default first, then the dictionary entries. The theme
        /// objects are shared, so editing them changes the live themes.
        /// </summary>
        public List<DisplayTheme> List()
        {
            List<DisplayTheme> all = new List<DisplayTheme>();
            lock (_lock)
            {
                if (_defaultTheme != null)
                    all.Add(_defaultTheme);

                foreach (var pair in _themes)
                {
                    all.Add(pair.Value);
                }

                return all;
            }
        }
        /// <summary>
        /// The new theme has no colours, so every GetColor on it falls back to the default theme's
        /// values until colours are added.
        /// </summary>
        internal DisplayTheme CreateNew()
        {
            DisplayTheme theme;
            string guid = Guid.NewGuid().ToString();
            lock (_lock)
            {
                theme = new DisplayTheme()
                {
                    Guid = guid,
                    Colours = new Dictionary<string, Color>(),
                    IsSystem = false
                };

                _themes.Add(theme.Guid, theme);
            }

            Save(guid);

            return List().FirstOrDefault(p => p.Guid == guid);
        }

        /// <summary>
        /// The copy gets a new Guid and its own colour dictionary, so editing it leaves the source
        /// alone. Passing an unknown guid copies the default theme.
        /// </summary>
        internal DisplayTheme Copy(string guid)
        {
            DisplayTheme theme = GetTheme(guid, true);
            if (theme == null)
                return null;

            string name = string.Format("{0} (Copy)", theme.Name);

            DisplayTheme copy = new DisplayTheme()
            {
                Author = theme.Author,
                Name = name,
                IsSystem = false,
                Guid = Guid.NewGuid().ToString(),
                Colours = new Dictionary<string, Color>(theme.Colours)
            };

            _themes.Add(copy.Guid, copy);

            Save(copy.Guid);

            return copy;
        }
        /// <summary>
        /// Returns null when the key is missing or holds something other than a BitmapImage.
        /// </summary>
        public static BitmapImage GetResourceBitmap(string key)
        {
            return Application.Current.Resources[key] as BitmapImage;
        }
        #endregion

    }
}
