using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using ant.download.api;
using ant.download.BO.enums;
using Xunit;

namespace lanlevex.Tests
{
    /// <summary>The rules under the add, edit and refresh-link screens, the login store and the save locations.</summary>
    [Collection("settings file")]
    public class AddDownloadRulesTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "lvx-add-" + Guid.NewGuid().ToString("N"));
        readonly AntDownloadManager manager;

        public AddDownloadRulesTests()
        {
            Directory.CreateDirectory(dir);
            AntHelpers.UserDataFolder = dir;
            manager = new AntDownloadManager(dir);
        }

        public void Dispose()
        {
            manager.Dispose();
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        /// <summary>The new download as ConfirmAddDownload builds it.</summary>
        AntNewDownloadInfo Info(bool top)
        {
            return new AntNewDownloadInfo
            {
                Url = "http://127.0.0.1:1/a.iso", Username = "u", Password = "p", Md5 = "abc", Referer = "http://127.0.0.1:1/page",
                DestFolder = dir, DestFilename = "a.iso", InsertAtTop = top, CanResume = true, Length = 1234,
                Headers = new Dictionary<string, string> { { "Cookie", "k=v" } }, QueueGuid = "", CategoryGuid = "cat",
                MediaConversion = new AntDownloadProcess.AntMediaConversionInfo { Type = AntMediaConversionType.mp3, DeleteOriginalFiles = true },
                Paused = true, MaxDownloadRate = new AntMaxDownloadRate { Enabled = true, Rate = 64 }, ChecksumAlgo = ChecksumAlgoEnum.sha256
            };
        }

        [Fact]
        public void AddKeepsEveryFieldOfTheScreenAndInsertsAtTop()
        {
            manager.AddDownload(Info(false));
            var guid = manager.AddDownload(Info(true));
            var e = manager.List(true).First();
            Assert.Equal(guid, e.Guid);
            Assert.Equal(new object[] { "http://127.0.0.1:1/a.iso", "u", "p", "abc", "http://127.0.0.1:1/page", Path.Combine(dir, "a.iso"), "", "cat", "k=v" },
                new object[] { e.Source, e.Username, e.Password, e.MD5, e.Referer, e.Destination, e.QueueGuid, e.CategoryGuid, e.Headers["Cookie"] });
            Assert.True(e.Paused && e.CanResume && e.MaxDownloadRateEnabled && e.MediaConversion.DeleteOriginalFiles);
            Assert.Equal(1234, e.Length);
            Assert.Equal(64, e.MaxDownloadRateKbps);
            Assert.Equal(AntMediaConversionType.mp3, e.MediaConversion.Type);
            Assert.Equal(ChecksumAlgoEnum.sha256, e.ChecksumAlgo);
        }

        [Fact]
        public void EditChangesEveryFieldItIsGiven()
        {
            var guid = manager.AddDownload(Info(false));
            manager.UpdateDownload(guid, new AntDownloadManager.UpdateDownloadInfo
            {
                Url = "http://127.0.0.1:1/b.iso", DestFolder = dir, DestFilename = "b.iso", Username = "", Password = "", Md5 = "def",
                Referer = "", CategoryGuid = "", QueueGuid = "q2", MaxDownloadRate = new AntMaxDownloadRate { Enabled = false, Rate = 0 },
                MediaConversion = new AntDownloadProcess.AntMediaConversionInfo(), ChecksumAlgo = ChecksumAlgoEnum.md5
            });
            var e = manager.Get(guid);
            Assert.Equal(new object[] { "http://127.0.0.1:1/b.iso", Path.Combine(dir, "b.iso"), "", "", "def", "", "", "q2", false, AntMediaConversionType.None, ChecksumAlgoEnum.md5 },
                new object[] { e.Source, e.Destination, e.Username, e.Password, e.MD5, e.Referer, e.CategoryGuid, e.QueueGuid, e.MaxDownloadRateEnabled, e.MediaConversion.Type, e.ChecksumAlgo });
        }

        [Fact]
        public void RefreshedLinkKeepsHeadersLoginAndPlace()
        {
            var guid = manager.AddDownload(Info(false));
            var old = manager.Get(guid);
            manager.UpdateDownload(guid, new AntDownloadManager.UpdateDownloadInfo { Url = "http://127.0.0.1:1/fresh.iso", Headers = null, Referer = old.Referer });
            var e = manager.Get(guid);
            Assert.Equal("http://127.0.0.1:1/fresh.iso", e.Source);
            Assert.Equal(new object[] { "http://127.0.0.1:1/page", "k=v", "u", Path.Combine(dir, "a.iso"), "cat" },
                new object[] { e.Referer, e.Headers["Cookie"], e.Username, e.Destination, e.CategoryGuid });
        }

        [Fact]
        public void UrlCheckFollowsRedirectAndTakesTheServersFileName()
        {
            using (var listener = new HttpListener())
            {
                string root = "http://127.0.0.1:" + FileServer.FreePort() + "/";
                listener.Prefixes.Add(root);
                listener.Start();
                new Thread(() =>
                {
                    for (int i = 0; i < 2; i++)
                    {
                        var c = listener.GetContext();
                        if (c.Request.Url.AbsolutePath == "/go") c.Response.Redirect(root + "file.bin");
                        else
                        {
                            c.Response.AddHeader("Content-Disposition", "attachment; filename=\"report.pdf\"");
                            c.Response.ContentLength64 = 5;
                            c.Response.OutputStream.Write(new byte[5], 0, 5);
                        }
                        c.Response.Close();
                    }
                }) { IsBackground = true }.Start();

                var url = "127.0.0.1:" + new Uri(root).Port + "/go";
                Assert.True(easy.vpn.BO.Misc.GetValidUrl(ref url));
                var stub = AntDownloadInfo.GetInfoAsync(url, null, null, null, null, (s, a) => { });
                Assert.Equal(AntDownloadStub.AntDownloadHeaderStatus.OK, stub.Status);
                Assert.Equal(root + "file.bin", stub.Info.Location);
                Assert.Equal("report.pdf", stub.Info.ContentDispositionFilename);
                Assert.Equal(5, stub.Info.LengthBytes);
            }
        }

        [Fact]
        public void LoginIsFoundForSubdomainsAndMovesWithARenamedHost()
        {
            var logins = new AntLoginManager();
            logins.Set("example.com", "me", "secret");
            Assert.Equal("secret", logins.FindLogin("dl.example.com").GetPassword());
            Assert.Null(logins.Get("dl.example.com"));
            Assert.Null(logins.FindLogin("badexample.com"));

            // EditLoginControl on a renamed host: the old entry goes, the new one is stored.
            logins.Delete("example.com");
            logins.Set("example.org", "me", "secret2");
            Assert.Equal(new[] { "example.org" }, logins.GetLogins().Select(l => l.Domain));
            Assert.Equal("me", logins.Get("EXAMPLE.org").Username);
        }

        [Fact]
        public void NewSaveLocationGetsAGuidAndItsEditRoutesFiles()
        {
            var config = new AntConfigManager();
            var location = new AntConfigManager.SaveLocation { Guid = "", Name = "Images", Extensions = "iso", Domains = "", Location = dir };
            config.AddOrUpdateSaveLocation(location);
            Assert.NotEqual("", location.Guid);
            Assert.Equal(location.Guid, config.GuidForFileExtension("disk.ISO"));

            int count = config.SaveLocationCopies().Count;
            config.AddOrUpdateSaveLocation(new AntConfigManager.SaveLocation { Guid = location.Guid, Name = "Images", Extensions = "img", Domains = "", Location = dir });
            Assert.Equal(count, config.SaveLocationCopies().Count);
            Assert.Equal(location.Guid, config.GuidForFileExtension("disk.img"));
            Assert.NotEqual(location.Guid, config.GuidForFileExtension("disk.iso"));
        }
    }
}
