/*
 * A window that hosts the welcome content and keeps its title translated. The title is set in the
 * constructor and reset whenever the language engine reports a language change. The handler is
 * registered on Loaded and removed on Unloaded, so the engine calls this window only while it is
 * loaded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ninja;
using ant.download.api;
using MahApps.Metro.Controls;

namespace lanlevex
{
    /// <summary>
    /// Interaction logic for WelcomeWindow.xaml
    /// </summary>
    public partial class WelcomeWindow : MetroWindow
    {
        public WelcomeWindow()
        {
            InitializeComponent();

            this.Loaded += WelcomeWindow_Loaded;
            this.Unloaded += WelcomeWindow_Unloaded;

            this.Title = LanguageEngine.GetInstance().TranslationByKey("Header_Welcome");
        }

        void WelcomeWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            // Pairs with the add in WelcomeWindow_Loaded.
            LanguageEngine.GetInstance().RemoveLanguageChanged(Instance_OnLanguageChanged);
        }

        void Instance_OnLanguageChanged(object sender, LanguageEngine.LanguageChangedArgs e)
        {
            this.Title = LanguageEngine.GetInstance().TranslationByKey("Header_Welcome");
        }

        void WelcomeWindow_Loaded(object sender, RoutedEventArgs e)
        {
            LanguageEngine.GetInstance().AddLanguageChanged(Instance_OnLanguageChanged);
        }

        private void Welcome_Close(object sender, EventArgs e)
        {
            // Closes the whole window rather than just hiding the content.
            this.Close();
        }


    }
}
