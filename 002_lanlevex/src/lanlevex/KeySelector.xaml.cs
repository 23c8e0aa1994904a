/*
 * Shows a checkbox that turns a KeyPressConfig on or off, and a list of every key from
 * KeyPressManager with its own checkbox. SetConfig binds the control to a config and builds the
 * rows. The two click handlers write the checkbox states back into that same config and save the
 * whole configuration through AntConfigManager. The caption is translated from TitleStringLookup
 * when the control loads, and again on each language change while it stays loaded.
 */
using ant.download.api;
using lanlevex.api;
using ninja;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace lanlevex
{
    /// <summary>
    /// Interaction logic for KeySelector.xaml
    /// </summary>
    public partial class KeySelector : UserControl
    {
        /// <summary>
        /// Config being edited. It stays null until SetConfig is called, and both click handlers do
        /// nothing while it is null.
        /// </summary>
        KeyPressConfig _config;
        public string TitleStringLookup { set; get; }

        public KeySelector()
        {
            InitializeComponent();

            this.Loaded += KeySelector_Loaded;
            this.Unloaded += KeySelector_Unloaded;
        }

        void KeySelector_Unloaded(object sender, RoutedEventArgs e)
        {
            LanguageEngine.GetInstance().RemoveLanguageChanged(Instance_OnLanguageChanged);
        }

        void KeySelector_Loaded(object sender, RoutedEventArgs e)
        {
            // TitleStringLookup has to be set before the control loads, because the caption is
            // looked up from it here.
            CheckBoxText.Text = LanguageEngine.GetInstance().TranslationByKey(TitleStringLookup);
            LanguageEngine.GetInstance().AddLanguageChanged(Instance_OnLanguageChanged);
        }

        public void SetConfig(KeyPressConfig config)
        {
            _config = config;

            // Keys is made non-null here so that the Contains below and the Clear in
            // CheckBox_Click can rely on it.
            if( config != null && config.Keys == null )
            {
                config.Keys = new List<Key>();
            }

            // With a null config, the main checkbox and every key row start unchecked.
            EnableKeys.IsChecked = config != null && config.Enabled;
            var allKeys = KeyPressManager.List();

            List<KeyEntry> list = new List<KeyEntry>();
            foreach( var k in allKeys )
            {
                bool enabled = false;
                if( config != null )
                {
                    enabled = config.Keys.Contains(k.Key);    
                }
                list.Add(new KeyEntry()
                {
                    Enabled = enabled,
                    Info = k
                });
            }

            KeyList.ItemsSource = list;
        }

        private void Instance_OnLanguageChanged(object sender, LanguageEngine.LanguageChangedArgs e)
        {
            CheckBoxText.Text = LanguageEngine.GetInstance().TranslationByKey(TitleStringLookup);
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            if( _config == null || KeyList.ItemsSource == null ) { return; }
            // Keys is rebuilt from scratch out of the checked rows, so its order follows the row
            // order rather than the order in which keys were ticked.
            _config.Keys.Clear();


            foreach( KeyEntry entry in KeyList.ItemsSource)
            {
                if( entry.Enabled == false ) { continue; }
                _config.Keys.Add(entry.Info.Key);
            }

            AntSingleton<AntConfigManager>.Instance.Save();
        }

        private void EnableKeys_Click(object sender, RoutedEventArgs e)
        {
            if( _config == null ) { return; }

            _config.Enabled = EnableKeys.IsChecked.Value;

            AntSingleton<AntConfigManager>.Instance.Save();
        }


        public class KeyEntry 
        {
            public KeyInfo Info { set; get; }
            public bool Enabled { set; get; }
        }
    }

    
}
