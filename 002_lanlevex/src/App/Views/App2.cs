/*
 * Runs the application's entry point and its theme handling. Main first checks for a command-line
 * switch: when it is given, Main calls StartupService.Setup only if the settings file is absent,
 * after copying a file into the application folder, and then returns without starting the UI.
 * Otherwise Main installs crash reporting, raises the HTTP connection limit and starts the WPF
 * application only if the single-instance guard is acquired. OnStartup loads the theme, subscribes
 * OnThemeChanged and applies it. Each theme change ends in ApplyTheme, which refills one static
 * ResourceDictionary and merges it into the application resources, including tinted copies of
 * image resources.
 */
using System;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using ant.download.api;
using easy.vpn.BO;

namespace App.Views
{

    /// <summary>
    /// Acts both as the WPF Application and as the IFileListValidator; the IComponentConnector
    /// members hook up objects created when LoadComponent reads the markup.
    /// </summary>
    public sealed class App2 : Application, IFileListValidator, System.Windows.Markup.IComponentConnector
    {
        /// <summary>
        /// One dictionary reused by every ApplyTheme call. It is null until the first call creates
        /// it, and later calls take it out of the merged dictionaries before refilling, so it is
        /// merged at most once at a time.
        /// </summary>
        private static ResourceDictionary _dictLocalization;
        /// <summary>
        /// Set by InitializeComponent, or by Connect for an unknown id; once true, later
        /// InitializeComponent calls skip loading the markup again.
        /// </summary>
        private bool _contentLoaded;

        public App2()
        {
        }

        static App2()
        {
        }

        /// <summary>
        /// WPF needs its UI thread to be a single-threaded apartment, and STAThread on Main gives
        /// the process's main thread that model.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            // This block is best effort: any exception is swallowed and Main goes on to a normal
            // start. A failure before the return therefore launches the UI even when the switch
            // was given.
            try
            {
                if (args.Length > 0)
                {
                    // Only an exact, case-sensitive match on the first argument selects this mode;
                    // any other first argument falls through to a normal start.
                    if (args[0] == StringTable.Get(-1412736500))
                    {
                        // Skipped when the settings file already exists, so repeated runs with the
                        // switch only return.
                        if (!File.Exists(AntConfigManager.SettingsFilePath()))
                        {
                            Misc.copyFileFrom(StringTable.Get(-1412736483), Misc.getApplicationPath());
                            StartupService.Setup(true);
                        }

                        // Returns whether or not setup ran, so this mode never installs the crash
                        // reporter or opens a window.
                        return;
                    }
                }
            }
            catch (Exception)
            {
            }

            // Installed before the single-instance check and before any window exists.
            CrashReporter.Install();

            // The .NET Framework default allows only two concurrent connections per host for
            // client applications; 30 lets more HTTP requests to one server run in parallel.
            ServicePointManager.DefaultConnectionLimit = 30;

            // If another instance holds the guard, Main returns at once and no second UI is
            // created.
            if (SingleInstanceGuard<App2>.TryAcquire(StringTable.Get(-1412736400)))
            {
                var app = new App2();
                // Must run before Run: it subscribes the dispatcher exception handler, sets
                // StartupUri and loads the application markup.
                app.InitializeComponent();
                // Blocks until the application shuts down.
                app.Run();

                // Reached only when Run returns normally; an exception escaping Run skips the
                // release.
                SingleInstanceGuard<App2>.Release();
            }
        }

        /// <summary>
        /// Theme-changed callback registered in OnStartup. A sender that is not a ThemeProvider,
        /// including null, is ignored.
        /// </summary>
        private static void OnThemeChanged(object sender, ThemeEventArgs e)
        {
            var provider = sender as ThemeProvider;
            if (provider == null)
            {
                return;
            }
            ApplyTheme(provider);
        }

        /// <summary>
        /// Rebuilds the theme resources from provider in three stages: it fills the shared
        /// dictionary with resources and colors, adds a gradient brush, then adds tinted copies of
        /// image resources, and merges the result into Current.Resources at the end.
        /// </summary>
        private static void ApplyTheme(ThemeProvider provider)
        {
            if (_dictLocalization == null)
            {
                _dictLocalization = new ResourceDictionary();
            }
            else
            {
                // Removing the dictionary here has two effects. The later Add cannot merge it
                // twice, and the image reads in RecolorImageInto do not pick up copies tinted on a
                // previous call.
                Current.Resources.MergedDictionaries.Remove(_dictLocalization);
            }

            // Alias for the shared dictionary; every entry below is written into it rather than
            // straight into the application resources.
            var dict = _dictLocalization;
            // Each call pairs a resource key with a second string passed to the provider. Several
            // keys share the same second string, and some calls use one string for both.
            provider.AddResource(StringTable.Get(-1412736436), StringTable.Get(-1412736417), dict);
            provider.AddColorResource(StringTable.Get(-1412736342), StringTable.Get(-1412736417), dict);
            provider.AddResource(StringTable.Get(-1412736324), StringTable.Get(-1412736417), dict);
            provider.AddResource(StringTable.Get(-1412736366), StringTable.Get(-1412736274), dict);
            provider.AddResource(StringTable.Get(-1412736258), StringTable.Get(-1412736304), dict);
            provider.AddResource(StringTable.Get(-1412736291), StringTable.Get(-1412736718), dict);
            provider.AddResource(StringTable.Get(-1412736767), StringTable.Get(-1412736718), dict);
            provider.AddResource(StringTable.Get(-1412736743), StringTable.Get(-1412736718), dict);
            provider.AddResource(StringTable.Get(-1412736655), StringTable.Get(-1412736718), dict);
            provider.AddResource(StringTable.Get(-1412736695), StringTable.Get(-1412736602), dict);
            provider.AddResource(StringTable.Get(-1412736586), StringTable.Get(-1412736625), dict);
            provider.AddResource(StringTable.Get(-1412736537), StringTable.Get(-1412736519), dict);
            provider.AddResource(StringTable.Get(-1412736566), StringTable.Get(-1412736625), dict);
            provider.AddResource(StringTable.Get(-1412736986), StringTable.Get(-1412736963), dict);
            provider.AddResource(StringTable.Get(-1412737004), StringTable.Get(-1412736963), dict);
            provider.AddResource(StringTable.Get(-1412736921), StringTable.Get(-1412736963), dict);
            provider.AddResource(StringTable.Get(-1412736958), StringTable.Get(-1412736963), dict);
            provider.AddResource(StringTable.Get(-1412736930), StringTable.Get(-1412736963), dict);
            provider.AddResource(StringTable.Get(-1412736893), StringTable.Get(-1412736963), dict);
            provider.AddResource(StringTable.Get(-1412736789), StringTable.Get(-1412736963), dict);
            provider.AddResource(StringTable.Get(-1412736829), StringTable.Get(-1412736963), dict);
            provider.AddResource(StringTable.Get(-1412735200), StringTable.Get(-1412735180), dict);
            provider.AddResource(StringTable.Get(-1412735229), StringTable.Get(-1412735206), dict);
            provider.AddResource(StringTable.Get(-1412735122), StringTable.Get(-1412735161), dict);
            provider.AddResource(StringTable.Get(-1412735143), StringTable.Get(-1412735056), dict);
            provider.AddResource(StringTable.Get(-1412735104), StringTable.Get(-1412735079), dict);
            provider.AddResource(StringTable.Get(-1412734991), StringTable.Get(-1412735038), dict);
            provider.AddResource(StringTable.Get(-1412735017), StringTable.Get(-1412735449), dict);
            provider.AddResource(StringTable.Get(-1412735440), StringTable.Get(-1412735449), dict);
            provider.AddResource(StringTable.Get(-1412735481), StringTable.Get(-1412735462), dict);
            provider.AddResource(StringTable.Get(-1412735374), StringTable.Get(-1412735414), dict);
            provider.AddResource(StringTable.Get(-1412735397), StringTable.Get(-1412735449), dict);
            provider.AddResource(StringTable.Get(-1412735318), StringTable.Get(-1412735357), dict);
            provider.AddResource(StringTable.Get(-1412735338), StringTable.Get(-1412736602), dict);
            provider.AddColorResource(StringTable.Get(-1412735251), StringTable.Get(-1412735287), dict);
            provider.AddColorResource(StringTable.Get(-1412735705), StringTable.Get(-1412735743), dict);
            provider.AddColorResource(StringTable.Get(-1412735705), StringTable.Get(-1412735743), dict);
            provider.AddResource(StringTable.Get(-1412735715), StringTable.Get(-1412735628), dict);
            provider.AddResource(StringTable.Get(-1412735666), StringTable.Get(-1412735579), dict);
            provider.AddResource(StringTable.Get(-1412735557), StringTable.Get(-1412735519), dict);
            provider.AddResource(StringTable.Get(-1412735490), StringTable.Get(-1412735964), dict);
            provider.AddResource(StringTable.Get(-1412735995), StringTable.Get(-1412735995), dict);
            provider.AddResource(StringTable.Get(-1412735973), StringTable.Get(-1412735973), dict);
            provider.AddResource(StringTable.Get(-1412735890), StringTable.Get(-1412735890), dict);
            provider.AddResource(StringTable.Get(-1412735874), StringTable.Get(-1412735921), dict);
            provider.AddResource(StringTable.Get(-1412735837), StringTable.Get(-1412735824), dict);
            provider.AddResource(StringTable.Get(-1412735863), StringTable.Get(-1412735850), dict);
            provider.AddColorResource(StringTable.Get(-1412735763), StringTable.Get(-1412735807), dict);
            provider.AddResource(StringTable.Get(-1412735791), StringTable.Get(-1412735807), dict);
            provider.AddResource(StringTable.Get(-1412738267), StringTable.Get(-1412735807), dict);
            provider.AddResource(StringTable.Get(-1412738247), StringTable.Get(-1412735807), dict);
            provider.AddResource(StringTable.Get(-1412738292), StringTable.Get(-1412738202), dict);
            provider.AddResource(StringTable.Get(-1412738180), StringTable.Get(-1412738202), dict);
            provider.AddResource(StringTable.Get(-1412738209), StringTable.Get(-1412738202), dict);
            provider.AddResource(StringTable.Get(-1412738118), StringTable.Get(-1412738151), dict);
            provider.AddResource(StringTable.Get(-1412738069), StringTable.Get(-1412738151), dict);
            provider.AddResource(StringTable.Get(-1412738110), StringTable.Get(-1412738082), dict);
            provider.AddResource(StringTable.Get(-1412738507), StringTable.Get(-1412738082), dict);
            provider.AddResource(StringTable.Get(-1412738541), StringTable.Get(-1412738454), dict);
            provider.AddResource(StringTable.Get(-1412738495), StringTable.Get(-1412738454), dict);
            provider.AddResource(StringTable.Get(-1412729626), StringTable.Get(-1412729626), dict);
            provider.AddResource(StringTable.Get(-1412729634), StringTable.Get(-1412729634), dict);
            provider.AddResource(StringTable.Get(-1412729664), StringTable.Get(-1412729664), dict);
            provider.AddResource(StringTable.Get(-1412738476), StringTable.Get(-1412738476), dict);
            provider.AddResource(StringTable.Get(-1412738388), StringTable.Get(-1412738388), dict);
            provider.AddResource(StringTable.Get(-1412738432), StringTable.Get(-1412738432), dict);
            provider.AddResource(StringTable.Get(-1412738412), StringTable.Get(-1412738412), dict);
            provider.AddResource(StringTable.Get(-1412738323), StringTable.Get(-1412738323), dict);
            provider.AddResource(StringTable.Get(-1412738355), StringTable.Get(-1412738355), dict);
            provider.AddResource(StringTable.Get(-1412738777), StringTable.Get(-1412738777), dict);
            provider.AddResource(StringTable.Get(-1412738760), StringTable.Get(-1412738760), dict);
            provider.AddResource(StringTable.Get(-1412738801), StringTable.Get(-1412738760), dict);
            provider.AddResource(StringTable.Get(-1412738700), StringTable.Get(-1412738760), dict);
            provider.AddResource(StringTable.Get(-1412738734), StringTable.Get(-1412738760), dict);
            provider.AddResource(StringTable.Get(-1412738734), StringTable.Get(-1412738760), dict);
            // System color keys are overridden as well, so controls that look up the system menu
            // text and control text brushes find these entries in the application resources first.
            provider.AddResource(SystemColors.MenuTextBrushKey, StringTable.Get(-1412738760), dict);
            provider.AddResource(SystemColors.ControlTextBrushKey, StringTable.Get(-1412735449), dict);
            provider.AddResource(StringTable.Get(-1412738643), StringTable.Get(-1412738685), dict);
            provider.AddResource(StringTable.Get(-1412738664), StringTable.Get(-1412738584), dict);
            provider.AddResource(StringTable.Get(-1412738565), StringTable.Get(-1412738613), dict);
            provider.AddResource(StringTable.Get(-1412738598), StringTable.Get(-1412739030), dict);
            provider.AddResource(StringTable.Get(-1412739011), StringTable.Get(-1412739045), dict);
            provider.AddResource(StringTable.Get(-1412738952), StringTable.Get(-1412738992), dict);
            provider.AddResource(StringTable.Get(-1412738901), StringTable.Get(-1412738941), dict);
            provider.AddResource(StringTable.Get(-1412738918), StringTable.Get(-1412738830), dict);
            provider.AddResource(StringTable.Get(-1412738867), StringTable.Get(-1412738867), dict);
            provider.AddResource(StringTable.Get(-1412737237), StringTable.Get(-1412737237), dict);
            provider.AddResource(StringTable.Get(-1412737271), StringTable.Get(-1412737271), dict);

            // A LinearGradientBrush runs by default from the top-left (0,0) to the bottom-right
            // (1,1). The color at offset 0.0 therefore sits at the top-left and the one at offset
            // 1.0 at the bottom-right, whatever order the stops are added in.
            var gradientBrush = new LinearGradientBrush();
            gradientBrush.GradientStops.Add(new GradientStop(provider.GetColor(StringTable.Get(-1412735287)), 1.0));
            gradientBrush.GradientStops.Add(new GradientStop(provider.GetColor(StringTable.Get(-1412735743)), 0.0));
            // Stored under its own key like the other entries, after both stop colors have been
            // read from the provider.
            provider.AddResource(StringTable.Get(-1412737182), gradientBrush, dict);

            // The image colors come from the ThemeProvider singleton, not from the provider
            // argument; the two agree only when the event sender is that singleton.
            var theme = ThemeProvider.GetInstance();
            // Images are grouped by tint color: six share the first color, nine the second and
            // nine the third.
            RecolorImageInto(StringTable.Get(-1412737162), theme.GetColor(StringTable.Get(-1412737204)), dict);
            RecolorImageInto(StringTable.Get(-1412737113), theme.GetColor(StringTable.Get(-1412737204)), dict);
            RecolorImageInto(StringTable.Get(-1412737089), theme.GetColor(StringTable.Get(-1412737204)), dict);
            RecolorImageInto(StringTable.Get(-1412737130), theme.GetColor(StringTable.Get(-1412737204)), dict);
            RecolorImageInto(StringTable.Get(-1412737037), theme.GetColor(StringTable.Get(-1412737204)), dict);
            RecolorImageInto(StringTable.Get(-1412737081), theme.GetColor(StringTable.Get(-1412737204)), dict);
            RecolorImageInto(StringTable.Get(-1412737059), theme.GetColor(StringTable.Get(-1412737484)), dict);
            RecolorImageInto(StringTable.Get(-1412737528), theme.GetColor(StringTable.Get(-1412737484)), dict);
            RecolorImageInto(StringTable.Get(-1412737434), theme.GetColor(StringTable.Get(-1412737484)), dict);
            RecolorImageInto(StringTable.Get(-1412737466), theme.GetColor(StringTable.Get(-1412737484)), dict);
            RecolorImageInto(StringTable.Get(-1412737369), theme.GetColor(StringTable.Get(-1412737484)), dict);
            RecolorImageInto(StringTable.Get(-1412737346), theme.GetColor(StringTable.Get(-1412737484)), dict);
            RecolorImageInto(StringTable.Get(-1412737380), theme.GetColor(StringTable.Get(-1412737484)), dict);
            RecolorImageInto(StringTable.Get(-1412737286), theme.GetColor(StringTable.Get(-1412737484)), dict);
            RecolorImageInto(StringTable.Get(-1412737325), theme.GetColor(StringTable.Get(-1412737484)), dict);
            RecolorImageInto(StringTable.Get(-1412737752), theme.GetColor(StringTable.Get(-1412737789)), dict);
            RecolorImageInto(StringTable.Get(-1412737777), theme.GetColor(StringTable.Get(-1412737789)), dict);
            RecolorImageInto(StringTable.Get(-1412737690), theme.GetColor(StringTable.Get(-1412737789)), dict);
            RecolorImageInto(StringTable.Get(-1412737665), theme.GetColor(StringTable.Get(-1412737789)), dict);
            RecolorImageInto(StringTable.Get(-1412737705), theme.GetColor(StringTable.Get(-1412737789)), dict);
            RecolorImageInto(StringTable.Get(-1412737615), theme.GetColor(StringTable.Get(-1412737789)), dict);
            RecolorImageInto(StringTable.Get(-1412737658), theme.GetColor(StringTable.Get(-1412737789)), dict);
            RecolorImageInto(StringTable.Get(-1412732805), theme.GetColor(StringTable.Get(-1412737789)), dict);
            RecolorImageInto(StringTable.Get(-1412732898), theme.GetColor(StringTable.Get(-1412737789)), dict);

            // Merging last makes all the new entries visible together, and re-adding the
            // dictionary makes WPF look dynamic resource references up again.
            Current.Resources.MergedDictionaries.Add(_dictLocalization);
        }

        /// <summary>
        /// Walks dict and its merged dictionaries depth first and tints every BitmapImage entry in
        /// place, all with the same theme color; entries of other types are skipped.
        /// </summary>
        private static void RecolorImages(ResourceDictionary dict)
        {
            foreach (System.Collections.DictionaryEntry d in dict)
            {
                var img = d.Value as BitmapImage;
                if (img != null)
                {
                    // The read and the replacement both go through Current.Resources under the
                    // entry's key, not through dict.
                    RecolorImageResource(d.Key as string, ThemeProvider.GetInstance().GetColor(StringTable.Get(-1412737789)));
                }
            }

            foreach (ResourceDictionary d1 in dict.MergedDictionaries)
            {
                RecolorImages(d1);
            }
        }

        /// <summary>
        /// Overwrites the resource in place, so tinting the same key twice tints the already tinted
        /// image again.
        /// </summary>
        protected static void RecolorImageResource(string key, Color newColor)
        {
            // A missing key, or a value that is not a BitmapImage, gives null here, and that null
            // is handed to the tinter as is.
            var img = Current.Resources[key] as BitmapImage;
            var newImg = ImageTinter.Tint(img, newColor);
            Current.Resources[key] = newImg;
        }

        /// <summary>
        /// Unlike RecolorImageResource, this leaves the source resource untouched and stores the
        /// tinted copy in parent, which ApplyTheme then merges into the application resources.
        /// </summary>
        protected static void RecolorImageInto(string key, Color newColor, ResourceDictionary parent)
        {
            var img = Current.Resources[key] as BitmapImage;
            var newImg = ImageTinter.Tint(img, newColor);
            // ResourceDictionary.Add throws on a duplicate key, so an entry left from an earlier
            // theme is removed first; together the two steps act as an overwrite.
            if (parent.Contains(key))
            {
                parent.Remove(key);
            }
            parent.Add(key, newImg);
        }

        /// <summary>
        /// Order matters here. The theme file is loaded before Apply, and the handler is subscribed
        /// before Apply so that any change event Apply raises reaches ApplyTheme. WPF opens the
        /// StartupUri window only after OnStartup, so that window finds the theme resources already
        /// in place.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            ThemeProvider.GetInstance().Load(Path.Combine(AppDataPaths.GetDataFolder(),
                StringTable.Get(-1412737638)));
            ThemeProvider.GetInstance().AddThemeChangedHandler(OnThemeChanged);
            ThemeProvider.GetInstance().Apply();
            base.OnStartup(e);
        }

        /// <summary>
        /// Localization callback that Connect wires for id 1. Both cultures are ignored, and only
        /// parameter, taken as a string key, decides the text; a non-string parameter becomes null.
        /// </summary>
        private object Localize(System.Globalization.CultureInfo culture, System.Globalization.CultureInfo uiCulture, object parameter)
        {
            return ninja.LanguageEngine.Instance().Translate(parameter as string);
        }

        /// <summary>
        /// Ignores the list's contents and always returns true. Its only effect is to bring the
        /// main window to the front when that window is a MetroWindow.
        /// </summary>
        public bool ValidateFileList(System.Collections.Generic.IList<string> args)
        {
            var main = Current.MainWindow as MahApps.Metro.Controls.MetroWindow;
            if (main == null)
                return true;
            WindowHelper2.BringToFront(main);
            return true;
        }

        /// <summary>
        /// Reports the exception without setting args.Handled, so WPF still treats it as unhandled.
        /// </summary>
        private void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs args)
        {
            CrashReporter.Report(args.Exception);
        }

        /// <summary>
        /// The exception handler subscription and the StartupUri assignment run before the
        /// _contentLoaded check, so they repeat on each call; only the markup load is guarded.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode, System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            this.DispatcherUnhandledException += this.OnDispatcherUnhandledException;
            this.StartupUri = new System.Uri(StringTable.Get(-1412737556), UriKind.Relative);
            if (this._contentLoaded)
            {
                return;
            }

            this._contentLoaded = true;

            var resourceLocator = new Uri(StringTable.Get(-1412737595), UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocator);
        }

        /// <summary>
        /// Builds a delegate of the given type bound to this instance from a method name;
        /// CreateDelegate throws if no matching method exists.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode, System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        internal System.Delegate CreateEventDelegate(System.Type delegateType, string methodName)
        {
            return System.Delegate.CreateDelegate(delegateType, this, methodName);
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never), System.Diagnostics.DebuggerNonUserCode, System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            // Id 1 is the localization callback reference, which is hooked to Localize.
            if (connectionId == 1)
            {
                ((WpfLocalization.LocalizationCallbackReference)(target)).Callback += this.Localize;
                return;
            }
            // Any other id marks the content as loaded.
            this._contentLoaded = true;
        }
    }
}
