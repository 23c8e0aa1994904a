using System;
using System.IO;
using ant.download.api;
using Xunit;

namespace lanlevex.Tests
{
    [Collection("settings file")]
    public class SettingsTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "lvx-settings-" + Guid.NewGuid().ToString("N"));

        public SettingsTests()
        {
            Directory.CreateDirectory(dir);
            AntHelpers.UserDataFolder = dir;
        }

        public void Dispose()
        {
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        [Fact]
        public void SettingsSurviveSaveAndReload()
        {
            var config = AntSingleton<AntConfigManager>.Instance;
            config.LoadSettings();
            config.SetMaxConnections(7);
            config.SetClipboardMediaSites("example.com");
            config.SetShowDownloadComplete(true);
            Assert.True(File.Exists(AntConfigManager.SettingsFilePath()));

            var reloaded = new AntConfigManager();
            Assert.Equal(7, reloaded.GetMaxConnections());
            Assert.Equal("example.com", reloaded.GetClipboardMediaSites());
            Assert.True(reloaded.GetShowDownloadComplete());
        }

        [Fact]
        public void BadValuesInFileAreReplacedOnLoad()
        {
            File.WriteAllText(AntConfigManager.SettingsFilePath(), "{\"MaxConnections\": 0, \"MaxConcurrentDownloads\": -2}");
            var config = new AntConfigManager();
            Assert.Equal(10, config.GetMaxConnections());
            Assert.Equal(3, config.GetMaxConcurrentDownloads());
        }

        [Fact]
        public void ListStyleIsKeptAcrossANewSettingsStore()
        {
            // The main window reads the stored style at start and stores the toggled one.
            var config = new AntConfigManager();
            Assert.Equal(App.Views.DownloadList.ListStyle.Grid, config.DefaultListStyle());
            config.ApplyListStyle(App.Views.DownloadList.ListStyle.Console);
            Assert.Equal(App.Views.DownloadList.ListStyle.Console, new AntConfigManager().DefaultListStyle());
        }

        [Theory]
        [InlineData("song.MP3", "Music")]
        [InlineData("backup.rar", "Archives")]
        [InlineData("notes.unknown", null)]
        public void FileIsRoutedToCategoryByExtension(string file, string category)
        {
            var config = new AntConfigManager();
            var guid = config.GuidForFileExtension(file);
            var location = config.SaveLocationCopies().Find(s => s.Guid == guid);
            Assert.Equal(category, location?.Name);
        }

        [Theory]
        [InlineData("http://dl.example.com/a.bin", true)]
        [InlineData("http://example.com/a.bin", true)]
        [InlineData("http://badexample.com/a.bin", false)]
        [InlineData("not a url", false)]
        public void UrlIsRoutedToCategoryByDomain(string url, bool matches)
        {
            var config = new AntConfigManager();
            var location = new AntConfigManager.SaveLocation { Name = "Sites", Domains = "example.com", Location = dir, Guid = Guid.NewGuid().ToString() };
            config.AddOrUpdateSaveLocation(location);
            Assert.Equal(matches ? location.Guid : "", config.GuidForUrl(url));
        }
    }
}
