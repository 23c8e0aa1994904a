using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using lanlevex.BO;
using Newtonsoft.Json.Linq;
using Xunit;

namespace lanlevex.Tests
{
    // ThemeChanger's colours are PresentationCore types, which Mono lacks: these tests cover the
    // theme files themselves and the file handling ThemeChanger saves and lists them with.
    public class ThemeTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "lvx-theme-" + Guid.NewGuid().ToString("N"));

        public ThemeTests() { Directory.CreateDirectory(dir); }

        public void Dispose()
        {
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        [Fact]
        public void BuiltInDefaultThemeIsListedWithEveryColour()
        {
            var assembly = typeof(FileExtensions).Assembly;
            var themes = assembly.GetManifestResourceNames().Where(n => Regex.IsMatch(n, @"\.Themes_Embeded\..+\.json")).ToList();
            string name = Assert.Single(themes, n => n.Contains(".default.json"));

            JObject theme;
            using (var reader = new StreamReader(assembly.GetManifestResourceStream(name)))
                theme = JObject.Parse(reader.ReadToEnd());
            Assert.False(string.IsNullOrEmpty((string)theme["Guid"]));
            var colours = (JObject)theme["Colours"];
            foreach (string key in new[] { "Accent", "Text", "Icons", "Icons_Toolbar", "Progress_Gradiant_Start", "List_Selected_Background", "Log_Error_Text" })
                Assert.Matches("^#[0-9A-F]{8}$", (string)colours[key]);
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
