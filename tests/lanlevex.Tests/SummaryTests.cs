using System;
using System.IO;
using System.Linq;
using System.Threading;
using ant.download.api;
using easy.vpn.BO;
using ninja;
using Xunit;

namespace lanlevex.Tests
{
    public class SummaryTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "lvx-summary-" + Guid.NewGuid().ToString("N"));
        readonly AntDownloadManager manager;

        public SummaryTests()
        {
            Directory.CreateDirectory(dir);
            manager = new AntDownloadManager(dir) { MaxConnections = 1, MaxDownloads = 3, TimeoutMilliseconds = 5000 };
        }

        public void Dispose()
        {
            manager.Dispose();
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        string Add(FileServer server, string name)
        {
            var stub = AntDownloadInfo.GetInfoAsync(server.Url + name, null, null, null, null, (s, a) => { });
            return manager.AddDownload(new AntNewDownloadInfo
            {
                Url = stub.Info.Location, DestFolder = dir, DestFilename = name,
                CanResume = stub.Info.CanResume, Length = stub.Info.LengthBytes, MaxDownloadRate = new AntMaxDownloadRate()
            });
        }

        static string Text(string key) { return LanguageEngine.GetInstance().TranslationByKey(key); }

        [Fact]
        public void SummaryCountsRunningDownloadsAndKeepsTheirRatesNewestFirst()
        {
            using (var a = new FileServer(800000, true) { DelayPer16K = 40 })
            using (var b = new FileServer(800000, true) { DelayPer16K = 40 })
            {
                string ga = Add(a, "a.bin"), gb = Add(b, "b.bin");
                var until = DateTime.UtcNow.AddSeconds(10);
                while (manager.Get(ga).DownloadRate <= 0 || manager.Get(gb).DownloadRate <= 0)
                {
                    Assert.True(DateTime.UtcNow < until, "downloads did not start");
                    Thread.Sleep(20);
                }

                var summary = new AntDownloadSummaryData();
                Assert.Equal(Text("Summary_NoDownloads"), summary.DownloadCountText);
                manager.UpdateSummary(summary);
                double first = summary.DownloadRate[0];
                manager.UpdateSummary(summary);
                Assert.Equal(2, summary.DownloadCount);
                Assert.Equal(Misc.Format(Text("Summary_NDownloads"), 2), summary.DownloadCountText);
                Assert.Equal(new[] { ga, gb }.OrderBy(g => g), summary.DataList.Select(r => r.Guid).OrderBy(g => g));
                Assert.Equal(2, summary.DownloadRate.Count);
                Assert.Equal(first, summary.DownloadRate[1]);
                Assert.True(first > 0 && summary.DownloadRate[0] > 0);

                manager.TogglePause(ga, null);
                manager.UpdateSummary(summary);
                Assert.Equal(1, summary.DownloadCount);
                Assert.Equal(Text("Summary_OneDownload"), summary.DownloadCountText);
                Assert.Equal(gb, summary.DataList.Single().Guid);
                Assert.Equal("b.bin", summary.DataList.Single().FileInfo);
            }
        }
    }
}
