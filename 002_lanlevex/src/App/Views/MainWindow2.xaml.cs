/*
 * Shows a Metro-styled window whose title is a translated string fetched by key from the language
 * engine singleton. The window subscribes to language-change notifications when loaded and
 * unsubscribes when unloaded, so the title is re-translated whenever the language changes while it
 * is shown.
 */
using ninja;

using System;
using System.Windows;

namespace App.Views
{
    /// <summary>
    /// Interaction logic for MainWindow2
    /// </summary>
    public sealed partial class MainWindow2 : MahApps.Metro.Controls.MetroWindow
    {
        public MainWindow2()
        {
            this.InitializeComponent();

            this.Loaded += new RoutedEventHandler(on_Loaded);
            this.Unloaded += new RoutedEventHandler(on_Unloaded);

            // Set once here so the title is already translated before any language change occurs.
            this.Title = LanguageEngine.GetInstance().TranslationByKey(StringLookup.Get(-1412748660));
        }

        private void mbxclose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        void cq_LanguageChanged(object sender, LanguageEngine.LanguageChangedArgs e)
        {
            // Uses the same lookup key as the constructor, so the title always reflects the
            // current language.
            this.Title = LanguageEngine.GetInstance().TranslationByKey(StringLookup.Get(-1412748660));
        }

        private void on_Loaded(object sender, RoutedEventArgs e)
        {
            LanguageEngine.GetInstance().AddLanguageChanged(new EventHandler<LanguageEngine.LanguageChangedArgs>(cq_LanguageChanged));
        }

        private void on_Unloaded(object sender, RoutedEventArgs e)
        {
            // Pairs with on_Loaded so the singleton stops calling back into this window after it
            // unloads.
            LanguageEngine.GetInstance().RemoveLanguageChanged(new EventHandler<LanguageEngine.LanguageChangedArgs>(cq_LanguageChanged));
        }
    }
}
