using System;
using System.IO;
using ninja;
using Xunit;

namespace lanlevex.Tests
{
    public class LanguageTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "lvx-lang-" + Guid.NewGuid().ToString("N"));
        readonly LanguageEngine engine = new LanguageEngine();

        public LanguageTests()
        {
            engine.SetLanguageFolder(Path.Combine(dir, "languages"));
            engine.Reload();
        }

        public void Dispose()
        {
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        [Fact]
        public void BuiltInLanguageAnswersKeys()
        {
            Assert.Equal("Confirm", engine.TranslationByKey("Message_Confirm"));
            Assert.Equal("{0} downloads", engine.TranslationByKey("Summary_NDownloads"));
            Assert.Equal("#MISSING#No_Such_Key#", engine.TranslationByKey("No_Such_Key"));
        }

        [Fact]
        public void SummaryMadeAfterTheLanguagesLoadShowsTheirText()
        {
            // The main window loads and selects the languages before it makes the summary.
            var old = LanguageEngine.GetInstance();
            LanguageEngine.SetInstance(engine);
            try
            {
                engine.SelectLanguage(null);
                Assert.Equal("No downloads", new AntDownloadSummaryData().DownloadCountText);
            }
            finally { LanguageEngine.SetInstance(old); }
        }

        [Fact]
        public void ImportedLanguageIsSelectedAndExported()
        {
            Directory.CreateDirectory(dir);
            string file = Path.Combine(dir, "german.json");
            File.WriteAllText(file, "{\"Name\":\"German\",\"Culture\":\"de-DE\",\"Keys\":{\"Message_Confirm\":\"Bestätigen\",\"Message_Error\":\"\"}}");
            engine.ImportLanguage(file);
            var german = engine.GetLanguages().Find(l => l.Name == "German");

            engine.SelectLanguage(german.Guid);
            Assert.Equal(german.Guid, engine.GetSelectedGuid());
            Assert.Equal("Bestätigen", engine.TranslationByKey("Message_Confirm"));
            Assert.Equal("Error", engine.TranslationByKey("Message_Error"));   // empty translation falls back to the default

            string exported = Path.Combine(dir, "export.json");
            engine.SaveLanguage(german.Guid, exported);
            var reread = new LanguageEngine();
            reread.SetLanguageFolder(Path.Combine(dir, "other"));
            reread.ImportLanguage(exported);
            Assert.Contains(reread.GetLanguages(), l => l.Name == "German");
            Assert.True(File.Exists(Path.Combine(dir, "languages", german.Guid)));
        }
    }
}
