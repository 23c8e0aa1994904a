using System;
using System.IO;
using ant.download.api;
using easy.vpn.BO;
using Xunit;

namespace lanlevex.Tests
{
    [Collection("settings file")]
    public class ClipboardRulesTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "lvx-clip-" + Guid.NewGuid().ToString("N"));

        public ClipboardRulesTests()
        {
            Directory.CreateDirectory(dir);
            AntHelpers.UserDataFolder = dir;
            AntSingleton<AntConfigManager>.Instance.LoadSettings();
        }

        public void Dispose()
        {
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        // null lists keep the first start's defaults.
        [Theory]
        [InlineData(true, null, null, "look: https://www.youtube.com/watch?v=abc", Misc.ClipboardLink.AddMedia, "https://www.youtube.com/watch?v=abc")]
        [InlineData(true, null, null, "http://example.com/files/Setup.EXE", Misc.ClipboardLink.AddDownload, "http://example.com/files/Setup.EXE")]
        [InlineData(true, null, null, "http://example.com/index.html", Misc.ClipboardLink.None, "http://example.com/index.html")]
        [InlineData(true, null, null, "setup.exe, no link", Misc.ClipboardLink.None, "")]
        [InlineData(false, null, null, "http://example.com/files/setup.exe", Misc.ClipboardLink.None, "http://example.com/files/setup.exe")]
        [InlineData(true, "iso", "clips.example.org", "https://clips.example.org/v/7.iso", Misc.ClipboardLink.AddMedia, "https://clips.example.org/v/7.iso")]
        public void CopiedLinkOpensTheScreenItsSiteOrExtensionAsksFor(bool monitor, string extensions, string sites, string text, Misc.ClipboardLink expected, string expectedUrl)
        {
            var config = AntSingleton<AntConfigManager>.Instance;
            config.SetMonitorClipboard(monitor);
            if (extensions != null) config.SetClipboardMonitorExtensions(extensions);
            if (sites != null) config.SetClipboardMediaSites(sites);

            string url;
            Assert.Equal(expected, Misc.ClipboardLinkAction(text, out url));
            Assert.Equal(expectedUrl, url);
        }

        [Fact]
        public void MediaSiteOpensNothingWhileMediaParsingIsOff()
        {
            AntSingleton<AntConfigManager>.Instance.SetEnableMediaParsing(false);
            string url;
            Assert.Equal(Misc.ClipboardLink.None, Misc.ClipboardLinkAction("https://www.youtube.com/watch?v=abc", out url));
        }
    }
}
