/*
 * Starts the WPF application as a single instance and keeps its theme resources in step with the
 * active theme. Main first handles an /install argument: when no settings file exists yet it turns
 * on autostart and the browser integration, then returns without opening a window. Otherwise it
 * sets up the unhandled exception handler, raises the connection limit, and runs the app only when
 * no other instance holds the unique name. OnStartup points the theme engine at the user theme
 * folder, initializes it and subscribes to its changes. Each change then rebuilds one merged
 * dictionary of brushes, colours and tinted bitmaps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows;
using draveNo;
using ant.download.api;
using easy.vpn.BO;
using MahApps.Metro;
using Microsoft.Shell;
using MahApps.Metro.Controls;
using ninja;
using lanlevex;
using lanlevex.BO;
using lanlevex.api;
using System.Windows.Resources;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace draveNo
{
    public partial class App : Application, ISingleInstanceApp
    {
        /// <summary>
        /// WPF windows and the dispatcher need a single-threaded apartment, so the entry point
        /// carries STAThread.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            // An exception inside the install branch is swallowed before return is reached, so
            // control falls through to a normal start.
            try
            {
                if (args.Length > 0 && args[0] == "/install")
                {
                    // The settings file serves as a first-run marker: autostart and the browser
                    // integration are only switched on while no settings have been saved, so an
                    // /install run after that leaves them as they are.
                    if(!File.Exists(AntConfigManager.SettingsFilePath()))
                    {
                        Misc.SetAutoStart("lanlevex", Misc.AutoStartPath);
                        LanleVexIE.SetEnabled(true);
                    }
                        
                    // The install pass ends here in both cases, so no single-instance lock is
                    // taken and no window opens.
                    return;
                }
            }
            catch(Exception)
            {}

            // Set up before the App object is created, so the handler is in place for everything
            // that follows.
            lanlevex.api.AntUnhandledExceptionHandler.SetupExceptionHandler();
            // ServicePointManager's default allows only two concurrent connections per host for
            // client applications; 30 lets many more parallel requests to one host run at once.
            System.Net.ServicePointManager.DefaultConnectionLimit = 30;

            // Returns false when another process already holds the Unique name; this process then
            // skips Run and Cleanup and exits when Main returns.
            if (SingleInstance<App>.InitializeAsFirstInstance(Unique))
            {
                App thisApp = new App();
                // Loads the App.xaml markup, which must happen before Run starts the message loop.
                thisApp.InitializeComponent();
                // Blocks until the application shuts down, so Cleanup below runs only after that.
                thisApp.Run();

                // Allow single instance code to perform cleanup operations
                SingleInstance<App>.Cleanup();
            }
        }
        /// <summary>
        /// Every launch claims this same name, which is how a second launch finds the first;
        /// changing it lets instances run side by side.
        /// </summary>
        private const string Unique = "ant.download.instance";
        /// <summary>
        /// The single dictionary of themed resources this class places in the application's merged
        /// dictionaries; it is created on the first theme change and reused, being removed and
        /// re-added on each later change.
        /// </summary>
        private static ResourceDictionary _ninjaResources;

        /// <summary>
        /// Events whose sender is not a ThemeChanger are ignored, since the rebuild needs the
        /// engine to read colours from.
        /// </summary>
        private static void Instance_OnThemeChanged(object sender, ThemeChangedEventArgs e)
        {
            var theme = sender as ThemeChanger;

            if (theme == null) return;

            ChangeMergedResources(theme);
        }

        /// <summary>
        /// Fills _ninjaResources from the current theme and merges it into the application
        /// resources, so the whole themed set is swapped as one dictionary.
        /// </summary>
        private static void ChangeMergedResources(ThemeChanger themeEngine)
        {
            if (_ninjaResources == null)
            {
                _ninjaResources = new ResourceDictionary();
            }
            else
            {
                // Taking the dictionary out first means the bitmap lookups further down no longer
                // find the tinted images of the previous pass under the same keys.
                Application.Current.Resources.MergedDictionaries.Remove(_ninjaResources);
            }

            // In each call the first argument is the resource key to store and the second names a
            // theme entry; several keys can share one entry, as every Control_Background key below
            // does.
            themeEngine.SetResourceBrush("Background", "Border", _ninjaResources);
            themeEngine.SetResourceColor("AccentColor", "Border", _ninjaResources);
            themeEngine.SetResourceBrush("LightBackground", "Border", _ninjaResources);
            themeEngine.SetResourceBrush("WindowTitleColorBrush", "Title_Bar", _ninjaResources);
            themeEngine.SetResourceBrush("TabSelected", "Tabs", _ninjaResources);
            themeEngine.SetResourceBrush("AccentColorBrush", "Accent", _ninjaResources);
            themeEngine.SetResourceBrush("AccentColorBrush2", "Accent", _ninjaResources);
            themeEngine.SetResourceBrush("AccentColorBrush3", "Accent", _ninjaResources);
            themeEngine.SetResourceBrush("AccentColorBrush4", "Accent", _ninjaResources);
            themeEngine.SetResourceBrush("DialogBackground", "Dialog_Background", _ninjaResources);
            themeEngine.SetResourceBrush("DialogGroup", "Dialog_Group", _ninjaResources);
            themeEngine.SetResourceBrush("FlyoutBackgroundBrush", "Dialog_Background", _ninjaResources);
            themeEngine.SetResourceBrush("DialogControls", "Control_Background", _ninjaResources);
            themeEngine.SetResourceBrush("WhiteBrush", "Control_Background", _ninjaResources);
            themeEngine.SetResourceBrush("ControlBackgroundBrush", "Control_Background", _ninjaResources);
            themeEngine.SetResourceBrush("ControlsDisabledBrush", "Control_Background", _ninjaResources);
            themeEngine.SetResourceBrush("ComboBoxMouseOverBorderBrush", "Control_Background", _ninjaResources);
            themeEngine.SetResourceBrush("ComboBoxMouseOverInnerBorderBrush", "Control_Background", _ninjaResources);
            themeEngine.SetResourceBrush("TextBoxBackground", "Control_Background", _ninjaResources);
            themeEngine.SetResourceBrush("MenuSeparatorBorderBrush", "Control_Background", _ninjaResources);
            themeEngine.SetResourceBrush("DialogButtons", "Button", _ninjaResources);
            themeEngine.SetResourceBrush("DialogButtonBorder", "Button_Border", _ninjaResources);
            themeEngine.SetResourceBrush("DialogButtonText", "Button_Text", _ninjaResources);
            themeEngine.SetResourceBrush("HyperlinkTextColor", "Hyperlink", _ninjaResources);
            themeEngine.SetResourceBrush("ScrollBackground", "Scroll_Background", _ninjaResources);
            themeEngine.SetResourceBrush("ScrollActive", "Scroll_Hover", _ninjaResources);
            themeEngine.SetResourceBrush("TextBrush", "Text", _ninjaResources);
            themeEngine.SetResourceBrush("LabelTextBrush", "Text", _ninjaResources);
            themeEngine.SetResourceBrush("AntTabSelected", "Tab_Text_Selected", _ninjaResources);
            themeEngine.SetResourceBrush("AntTabNotSelected", "Tab_Text", _ninjaResources);
            themeEngine.SetResourceBrush("BlackBrush", "Text", _ninjaResources);
            themeEngine.SetResourceBrush("AntCommandColour", "Title_Bar_Text", _ninjaResources);
            themeEngine.SetResourceBrush("HighlightBrush", "Highlight", _ninjaResources);
            // These keys receive plain colours, not brushes; the progress gradient built further
            // down reads the same two theme entries.
            themeEngine.SetResourceColor("ProgressGradiantStart", "Progress_Gradiant_Start", _ninjaResources);
            themeEngine.SetResourceColor("ProgressGradiantEnd", "Progress_Gradiant_End", _ninjaResources);
            themeEngine.SetResourceColor("ProgressGradiantEnd", "Progress_Gradiant_End", _ninjaResources);
            themeEngine.SetResourceBrush("ProgressBackground", "Progress_Background", _ninjaResources);
            themeEngine.SetResourceBrush("ProgressBorder", "Progress_Border", _ninjaResources);
            themeEngine.SetResourceBrush("DownloadList_SelectedBackground", "List_Selected_Background", _ninjaResources);
            themeEngine.SetResourceBrush("DownloadList_SelectedForeground", "List_Selected_Foreground", _ninjaResources);
            themeEngine.SetResourceBrush("List_Background", "List_Background", _ninjaResources);
            themeEngine.SetResourceBrush("List_Separator", "List_Separator", _ninjaResources);
            themeEngine.SetResourceBrush("List_Text", "List_Text", _ninjaResources);
            themeEngine.SetResourceBrush("AntLog_1", "Log_Info_Text", _ninjaResources);
            themeEngine.SetResourceBrush("AntLog_2", "Log_Success_Text", _ninjaResources);
            themeEngine.SetResourceBrush("AntLog_3", "Log_Error_Text", _ninjaResources);

            themeEngine.SetResourceColor("MenuTextColor", "Menu_Text", _ninjaResources);
            themeEngine.SetResourceBrush("MenuTextBrush", "Menu_Text", _ninjaResources);
            themeEngine.SetResourceBrush("CheckmarkFill", "Menu_Text", _ninjaResources);
            themeEngine.SetResourceBrush("RightArrowFill", "Menu_Text", _ninjaResources);
            themeEngine.SetResourceBrush("MenuBackgroundBrush", "Menu_Background", _ninjaResources);
            themeEngine.SetResourceBrush("ContextMenuBackgroundBrush", "Menu_Background", _ninjaResources);
            themeEngine.SetResourceBrush("SubMenuBackgroundBrush", "Menu_Background", _ninjaResources);
            themeEngine.SetResourceBrush("ContextMenuBorderBrush", "Menu_Border", _ninjaResources);
            themeEngine.SetResourceBrush("SubMenuBorderBrush", "Menu_Border", _ninjaResources);
            themeEngine.SetResourceBrush("MenuItemSelectionFill", "Menu_Highlight", _ninjaResources);
            themeEngine.SetResourceBrush("MenuItemSelectionStroke", "Menu_Highlight", _ninjaResources);
            themeEngine.SetResourceBrush("MenuSeperatorBrush", "Menu_Seperator", _ninjaResources);
            themeEngine.SetResourceBrush("SeperatorBrush", "Menu_Seperator", _ninjaResources);

            themeEngine.SetResourceBrush("DotProgress_Pending", "DotProgress_Pending", _ninjaResources);
            themeEngine.SetResourceBrush("DotProgress_Downloaded", "DotProgress_Downloaded", _ninjaResources);
            themeEngine.SetResourceBrush("DotProgress_Downloading", "DotProgress_Downloading", _ninjaResources);
            themeEngine.SetResourceBrush("Flyout_Background", "Flyout_Background", _ninjaResources);
            themeEngine.SetResourceBrush("Flyout_Header", "Flyout_Header", _ninjaResources);

            themeEngine.SetResourceBrush("Progress_Text", "Progress_Text", _ninjaResources);
            themeEngine.SetResourceBrush("Popup_Background", "Popup_Background", _ninjaResources);

            themeEngine.SetResourceBrush("List_Attribute_Background", "List_Attribute_Background", _ninjaResources);
            themeEngine.SetResourceBrush("List_Attribute_Text", "List_Attribute_Text", _ninjaResources);

            themeEngine.SetResourceBrush("Control_Text", "Control_Text", _ninjaResources);
            themeEngine.SetResourceBrush("Control_Border", "Control_Border", _ninjaResources);
            themeEngine.SetResourceBrush("TextBoxMouseOverInnerBorderBrush", "Control_Border", _ninjaResources);
            themeEngine.SetResourceBrush("TextBoxFocusBorderBrush", "Control_Border", _ninjaResources);
            themeEngine.SetResourceBrush("TextBoxBorderBrush", "Control_Border", _ninjaResources);
            themeEngine.SetResourceBrush("TextBoxBorderBrush", "Control_Border", _ninjaResources);
            // Overriding system colour keys makes stock WPF controls that resolve SystemColors
            // through these keys pick up themed colours inside the application's resource scope.
            themeEngine.SetResourceBrush(SystemColors.MenuTextBrushKey, "Control_Border", _ninjaResources);
            themeEngine.SetResourceBrush(SystemColors.ControlTextBrushKey, "Text", _ninjaResources);


            themeEngine.SetResourceBrush("ChartBackground", "Chart_Background", _ninjaResources);
            themeEngine.SetResourceBrush("ChartText", "Chart_Text", _ninjaResources);
            themeEngine.SetResourceBrush("ChartLine", "Chart_Line", _ninjaResources);
            themeEngine.SetResourceBrush("ChartGrid", "Chart_Grid", _ninjaResources);
            themeEngine.SetResourceBrush("Summary_ChartBackground", "Summary_Chart_Background", _ninjaResources);
            themeEngine.SetResourceBrush("Summary_ChartText", "Summary_Chart_Text", _ninjaResources);
            themeEngine.SetResourceBrush("Summary_ChartLine", "Summary_Chart_Line", _ninjaResources);
            themeEngine.SetResourceBrush("Summary_ChartGrid", "Summary_Chart_Grid", _ninjaResources);
            
            themeEngine.SetResourceBrush("Summary_List_Background", "Summary_List_Background", _ninjaResources);
            themeEngine.SetResourceBrush("Summary_List_Foreground", "Summary_List_Foreground", _ninjaResources);

            themeEngine.SetResourceBrush("Exception_Error_Text", "Exception_Error_Text", _ninjaResources);


            // With LinearGradientBrush's default StartPoint (0,0) and EndPoint (1,1), the stops at
            // offset 0 and 1 give a diagonal blend from Progress_Gradiant_End at the top-left to
            // Progress_Gradiant_Start at the bottom-right.
            var progressBrush = new LinearGradientBrush();
            progressBrush.GradientStops.Add(new GradientStop(themeEngine.GetColor("Progress_Gradiant_Start"), 1));
            progressBrush.GradientStops.Add(new GradientStop(themeEngine.GetColor("Progress_Gradiant_End"), 0));
            // This overload stores a ready-made brush instead of resolving a theme entry name.
            themeEngine.SetResourceBrush("ProgressBrush", progressBrush, _ninjaResources);
            

            // Each icon is re-tinted: the bitmap under the key is read from the application
            // resources, overlaid with a theme colour, and the result is stored in _ninjaResources
            // under the same key. Download list icons use Icons_DownloadList, toolbar icons
            // Icons_Toolbar and the rest Icons, all read from ThemeChanger.Instance rather than
            // from the themeEngine argument.
            SetResourceBitmap("Images_Entry_Up", ThemeChanger.Instance.GetColor("Icons_DownloadList"), _ninjaResources);
            SetResourceBitmap("Images_Entry_Down", ThemeChanger.Instance.GetColor("Icons_DownloadList"), _ninjaResources);
            SetResourceBitmap("Images_Entry_Pause", ThemeChanger.Instance.GetColor("Icons_DownloadList"), _ninjaResources);
            SetResourceBitmap("Images_Entry_UnPause", ThemeChanger.Instance.GetColor("Icons_DownloadList"), _ninjaResources);
            SetResourceBitmap("Images_Expand", ThemeChanger.Instance.GetColor("Icons_DownloadList"), _ninjaResources);
            SetResourceBitmap("Images_Collapse", ThemeChanger.Instance.GetColor("Icons_DownloadList"), _ninjaResources);

            SetResourceBitmap("Images_Toolbar_Add", ThemeChanger.Instance.GetColor("Icons_Toolbar"), _ninjaResources);
            SetResourceBitmap("Images_Toolbar_AddMedia", ThemeChanger.Instance.GetColor("Icons_Toolbar"), _ninjaResources);
            SetResourceBitmap("Images_Toolbar_StartQueue", ThemeChanger.Instance.GetColor("Icons_Toolbar"), _ninjaResources);
            SetResourceBitmap("Images_Toolbar_StopQueue", ThemeChanger.Instance.GetColor("Icons_Toolbar"), _ninjaResources);
            SetResourceBitmap("Images_Toolbar_Log", ThemeChanger.Instance.GetColor("Icons_Toolbar"), _ninjaResources);
            SetResourceBitmap("Images_Toolbar_Password", ThemeChanger.Instance.GetColor("Icons_Toolbar"), _ninjaResources);
            SetResourceBitmap("Images_Toolbar_Settings", ThemeChanger.Instance.GetColor("Icons_Toolbar"), _ninjaResources);

            SetResourceBitmap("Images_Media_Audio", ThemeChanger.Instance.GetColor("Icons"), _ninjaResources);
            SetResourceBitmap("Images_Media_Video", ThemeChanger.Instance.GetColor("Icons"), _ninjaResources);

            SetResourceBitmap("Images_List_List", ThemeChanger.Instance.GetColor("Icons"), _ninjaResources);            
            SetResourceBitmap("Images_List_Grid", ThemeChanger.Instance.GetColor("Icons"), _ninjaResources);

            SetResourceBitmap("Images_Entry_Add", ThemeChanger.Instance.GetColor("Icons"), _ninjaResources);
            SetResourceBitmap("Images_Entry_Gear", ThemeChanger.Instance.GetColor("Icons"), _ninjaResources);
            SetResourceBitmap("Images_Entry_Delete", ThemeChanger.Instance.GetColor("Icons"), _ninjaResources);

            SetResourceBitmap("Images_Refresh16", ThemeChanger.Instance.GetColor("Icons"), _ninjaResources);
            SetResourceBitmap("Images_Browse", ThemeChanger.Instance.GetColor("Icons"), _ninjaResources);

            SetResourceBitmap("Images_Queue_Running", ThemeChanger.Instance.GetColor("Icons"), _ninjaResources);
            SetResourceBitmap("Images_Queue_Stopped", ThemeChanger.Instance.GetColor("Icons"), _ninjaResources);

            // Added only after every entry is filled; as the newest merged dictionary, its keys
            // take precedence over those of earlier merged dictionaries.
            Application.Current.Resources.MergedDictionaries.Add(_ninjaResources);            
        }

        /// <summary>
        /// Walks a dictionary and, recursively, each of its merged dictionaries, tinting every
        /// BitmapImage entry with the Icons colour. Results are written straight into
        /// Application.Current.Resources under the entry's key, not back into the dictionary being
        /// walked.
        /// </summary>
        private static void UpdateResourceBitmaps(ResourceDictionary directory)
        {
            foreach(DictionaryEntry entry in directory)
            {
                var bitmap = entry.Value as BitmapImage;
                if(bitmap != null)
                {
                    SetResourceBitmap(entry.Key as string, ThemeChanger.Instance.GetColor("Icons"));
                }
            }

            foreach(ResourceDictionary subDict in directory.MergedDictionaries)
            {
                UpdateResourceBitmaps(subDict);
            }
        }

        protected static void SetResourceBitmap(string key, System.Windows.Media.Color color)
        {
            // A key that is absent, or that holds something other than a BitmapImage, passes null
            // to OverlayImage.
            var bitmap = Application.Current.Resources[key] as BitmapImage;
            var newImage = BitmapHelper.OverlayImage(bitmap, color);

            // Replaces the entry in the application's own dictionary in place.
            Application.Current.Resources[key] = newImage;
        }
        /// <summary>
        /// Unlike the two-argument form, this leaves the application dictionary untouched and
        /// writes into the given one.
        /// </summary>
        protected static void SetResourceBitmap(string key, System.Windows.Media.Color color, ResourceDictionary resource)
        {
            var bitmap = Application.Current.Resources[key] as BitmapImage;
            var newImage = BitmapHelper.OverlayImage(bitmap, color);

            // ResourceDictionary.Add throws on an existing key, so the tinted image from an
            // earlier pass is removed before the new one is added.
            if (resource.Contains(key))
            {
                resource.Remove(key);
            }

            resource.Add(key, newImage);
        }

        /// <summary>
        /// Configures the theme engine before base.OnStartup raises the Startup event. User themes
        /// come from the user-themes folder under the user data folder.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            lanlevex.api.ThemeChanger.Instance.ExternalFolder = Path.Combine(AntHelpers.UserDataFolder, "user-themes");
            lanlevex.api.ThemeChanger.Instance.Initialize();
            // Subscribed after Initialize, so only theme changes raised from here on rebuild the
            // merged resources.
            lanlevex.api.ThemeChanger.Instance.OnThemeChanged += Instance_OnThemeChanged;

            base.OnStartup(e);
        }

        /// <summary>
        /// The parameter serves as the translation key; both culture arguments are ignored.
        /// </summary>
        object LanguageResolveCallback(CultureInfo culture, CultureInfo uiCulture, object parameter)
        {
            return LanguageEngine.GetInstance().TranslationByKey(parameter as string);
        }

        #region ISingleInstanceApp Members

        /// <summary>
        /// Called on the running instance when another launch hands over its arguments. The
        /// arguments are ignored; only the main window is brought forward, and only if it is a
        /// MetroWindow.
        /// </summary>
        public bool SignalExternalCommandLineArgs(IList<string> args)
        {
            var window = Application.Current.MainWindow as MetroWindow;

            if(window != null)
            {
                window.ActivateWindow();
            }

            return true;
        }

        #endregion

        /// <summary>
        /// Once the report has been shown the exception counts as handled, so the program keeps running
        /// unless the report's Quit ends it.
        /// </summary>
        private void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            AntUnhandledExceptionHandler.HandleException(e.Exception);
            e.Handled = true;
        }
    }
}
