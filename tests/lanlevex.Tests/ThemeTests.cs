using System;
using System.IO;
using lanlevex.BO;
using Xunit;

namespace lanlevex.Tests
{
    // ThemeChanger's colours are PresentationCore types, which Mono lacks: this test covers the
    // file handling ThemeChanger saves and lists the themes with.
    public class ThemeTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "lvx-theme-" + Guid.NewGuid().ToString("N"));

        public ThemeTests() { Directory.CreateDirectory(dir); }

        public void Dispose()
        {
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        [Fact]
        public void SavedThemeKeepsABackupThatListingSkipsAndLoadingFallsBackTo()
        {
            string file = Path.Combine(dir, Guid.NewGuid().ToString());
            FileExtensions.SaveConfig(file, new ThemeFile { Name = "First" });
            FileExtensions.SaveConfig(file, new ThemeFile { Name = "Second" });
            Assert.Equal("Second", FileExtensions.LoadConfig<ThemeFile>(file).Name);
            Assert.Null(FileExtensions.LoadConfig<ThemeFile>(file + ".backup"));

            File.WriteAllText(file, "{ broken");
            Assert.Equal("First", FileExtensions.LoadConfig<ThemeFile>(file).Name);
            Assert.Equal(2, Directory.GetFiles(dir).Length);
        }

        public class ThemeFile
        {
            public string Name { get; set; }
        }
    }
}
