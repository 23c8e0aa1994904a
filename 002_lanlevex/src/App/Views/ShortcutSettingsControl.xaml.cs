/*
 * Edits one global::KeyBinding. LoadSettings keeps a reference to it and lists every entry from
 * ShortcutCatalog.acs() with a checked state. The click handlers write the user's choices straight
 * back into that same object, then save through the AntConfigManager singleton. ResourceKey
 * supplies the translation key for the header, which is refreshed on language changes while the
 * control is loaded.
 */
namespace App.Views
{
	using ant.download.api;
	using System;
	using System.Collections.Generic;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;

	public sealed partial class ShortcutSettingsControl : UserControl
	{
		private global::KeyBinding ntfKeyData;
        private string resourceKey;
        
        public string ResourceKey { get { return resourceKey; } set { resourceKey = value; } }
		
		public ShortcutSettingsControl()
		{
			this.InitializeComponent();

            this.Loaded += OnLoaded;
            this.Unloaded += OnUnloaded;
		}

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            ninja.LanguageEngine.GetInstance().RemoveLanguageChanged(new EventHandler<ninja.LanguageEngine.LanguageChangedArgs>(OnLanguageChanged));
        }
		private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.HeaderText.Text = ninja.LanguageEngine.GetInstance().TranslationByKey(this.ResourceKey);
            ninja.LanguageEngine.GetInstance().AddLanguageChanged(new EventHandler<ninja.LanguageEngine.LanguageChangedArgs>(OnLanguageChanged));
        }
        public void LoadSettings(global::KeyBinding paramClipboardData)
        {
            // The reference is kept rather than copied, so later edits change the caller's binding
            // directly.
            this.ntfKeyData = paramClipboardData;

            // A missing Keys list is replaced with an empty one, so Contains here and Clear in
            // OnShortcutClicked have a list to work on.
            if (paramClipboardData != null && paramClipboardData.Keys == null)
                paramClipboardData.Keys = new List<Key>();

            this.EnabledCheckBox.IsChecked = paramClipboardData != null && paramClipboardData.Enabled;

            List<ShortcutSettingsControl.SelectableShortcut> lstKeys = new List<ShortcutSettingsControl.SelectableShortcut>();
            List<ShortcutInfo> lstClipboardKeys = ShortcutCatalog.acs();

            foreach (ShortcutInfo itmClipboardKey in lstClipboardKeys)
            {
                // An entry starts checked when its acj() value is in Keys. With a null binding,
                // every entry starts unchecked.
                bool enabled = paramClipboardData != null && paramClipboardData.Keys.Contains(itmClipboardKey.acj());
                lstKeys.Add(new ShortcutSettingsControl.SelectableShortcut { Enabled = enabled, Info = itmClipboardKey });
            }

            this.ShortcutList.ItemsSource = lstKeys;
        }
		
		private void OnLanguageChanged(object sender, ninja.LanguageEngine.LanguageChangedArgs e)
        { 
            this.HeaderText.Text = ninja.LanguageEngine.GetInstance().TranslationByKey(this.ResourceKey);
        }

        private void OnShortcutClicked(object sender, RoutedEventArgs e)
        {
            // Before LoadSettings, or after LoadSettings was given null, clicks change nothing.
            if (this.ntfKeyData == null || this.ShortcutList.ItemsSource == null)
                return;

            // Keys is rebuilt from scratch so that unchecked entries drop out. The result follows
            // catalog order: for example, checking the third entry and then the first stores the
            // first entry first, then the third.
            this.ntfKeyData.Keys.Clear();

            foreach (ShortcutSettingsControl.SelectableShortcut itmClipboardKey in this.ShortcutList.ItemsSource)
            {
                if (itmClipboardKey.Enabled == true)
                    this.ntfKeyData.Keys.Add(itmClipboardKey.Info.acj());
            }

            Singleton<AntConfigManager>.GetInstance().Save();
        }

        private void OnEnabledClicked(object sender, RoutedEventArgs e)
        {
            if (this.ntfKeyData == null)
                return;

            this.ntfKeyData.Enabled = this.EnabledCheckBox.IsChecked.Value;

            Singleton<AntConfigManager>.GetInstance().Save();
        }
        /// <summary>
        /// Row model for the shortcut list, pairing a catalog entry with whether it is selected.
        /// </summary>
        public sealed class SelectableShortcut
        {
            private ShortcutInfo infoChange;
            private bool enabled;

            public SelectableShortcut()
            {
            }

            public ShortcutInfo Info
            {
                get { return this.infoChange; }
                set { this.infoChange = value; }
            }

            public bool Enabled
            {
                get { return enabled; }
                set { enabled = value; }
            }
        }
	}
}
