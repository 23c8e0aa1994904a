using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Input;
using ant.download.api;
using lanlevex.api;
using Xunit;

namespace lanlevex.Tests
{
    [CollectionDefinition("settings file", DisableParallelization = true)]
    public class SettingsFileCollection { }

    // Runs apart from the other classes because the settings folder is process-wide.
    [Collection("settings file")]
    public class KeyRulesTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "lvx-keys-" + Guid.NewGuid().ToString("N"));

        public KeyRulesTests()
        {
            Directory.CreateDirectory(dir);
            AntHelpers.UserDataFolder = dir;
        }

        public void Dispose()
        {
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        // What the key selector does on a click: edit the stored config, then save the settings.
        [Fact]
        public void ChosenKeysAreKeptWithTheSettings()
        {
            var config = new AntConfigManager();
            KeyPressConfig keys = config.GetDisableDNKeys();
            Assert.Equal(Key.Scroll, Assert.Single(keys.Keys));
            keys.Keys.Clear();
            keys.Keys.AddRange(new[] { Key.LeftCtrl, Key.RightShift });
            keys.Enabled = false;
            config.Save();

            var reloaded = new AntConfigManager().GetDisableDNKeys();
            Assert.False(reloaded.Enabled);
            Assert.Equal(new List<Key> { Key.LeftCtrl, Key.RightShift }, reloaded.Keys);
        }

        [Theory]
        [InlineData(false, false)]
        [InlineData(true, true)]
        public void ConfigWithoutKeysCountsAsPressedOnlyWhenPresent(bool present, bool pressed)
        {
            KeyPressConfig config = present ? new KeyPressConfig() : null;
            Assert.Equal(pressed, KeyPressManager.IsPressed(config));
        }

        [Fact]
        public void EveryOfferedKeyShowsItsOwnName()
        {
            global::ninja.LanguageEngine.GetInstance().Reload();
            List<string> names = KeyPressManager.List().Select(k => k.Name).ToList();
            Assert.Contains("Left ctrl", names);
            Assert.DoesNotContain(names, n => n.StartsWith("#MISSING#"));
            Assert.Equal(names.Count, names.Distinct().Count());
        }
    }
}
