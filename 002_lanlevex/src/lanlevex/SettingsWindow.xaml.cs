/*
 * Hosts the Details settings panel: once the window loads, it closes itself when the panel raises
 * OnClose, shows a translated title that follows language changes, and then asks the panel to
 * load.
 */
using System;
using ninja;

namespace lanlevex
{
	public partial class SettingsWindow
	{
		public SettingsWindow()
		{
			InitializeComponent();
			Loaded += SettingsWindow_Loaded;
		}

		private void SettingsWindow_Loaded(object sender, System.Windows.RoutedEventArgs e)
		{
			Details.OnClose += Details_OnClose;
			Title = LanguageEngine.GetInstance().TranslationByKey("Header_Settings");
			LanguageEngine.GetInstance().AddLanguageChanged(Instance_OnLanguageChanged);
			Details.Load();
		}

		private void Instance_OnLanguageChanged(object sender, LanguageEngine.LanguageChangedArgs e)
		{
			Title = LanguageEngine.GetInstance().TranslationByKey("Header_Settings");
		}

		private void Details_OnClose(object sender, EventArgs e)
		{
			Close();
		}
	}
}
