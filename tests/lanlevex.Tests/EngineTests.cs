using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading;
using ant.download.api;
using lanlevex.api;
using lanlevex.BO;
using Xunit;

namespace lanlevex.Tests
{
    /// <summary>A file server on 127.0.0.1 that serves byte ranges or not, and counts requests.</summary>
    sealed class FileServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        public readonly byte[] Data;
        public readonly bool Ranges, IgnoreRange;
        public int DelayPer16K;
        public DateTime? LastModified;
        public readonly List<long> RequestStarts = new List<long>();
        public readonly string Url;

        public FileServer(int size, bool ranges, bool ignoreRange = false)
        {
            IgnoreRange = ignoreRange;
            Data = new byte[size];
            new Random(size).NextBytes(Data);
            Ranges = ranges;
            Url = "http://127.0.0.1:" + FreePort() + "/";
            listener.Prefixes.Add(Url);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext c;
                try { c = listener.GetContext(); } catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Answer(c));
            }
        }

        void Answer(HttpListenerContext c)
        {
            try
            {
                var res = c.Response;
                if (!c.Request.Url.AbsolutePath.EndsWith(".bin")) { res.StatusCode = 404; res.Close(); return; }
                long from = 0, to = Data.Length - 1;
                var range = c.Request.Headers["Range"];
                if (Ranges)
                {
                    res.AddHeader("Accept-Ranges", "bytes");
                    if (range != null && !IgnoreRange)
                    {
                        var p = range.Substring(6).Split('-');
                        from = long.Parse(p[0]);
                        if (p[1].Length > 0) to = long.Parse(p[1]);
                        res.StatusCode = 206;
                        res.AddHeader("Content-Range", string.Format("bytes {0}-{1}/{2}", from, to, Data.Length));
                    }
                }
                lock (RequestStarts) RequestStarts.Add(from);
                if (LastModified != null) res.AddHeader("Last-Modified", LastModified.Value.ToString("R"));
                res.ContentLength64 = to - from + 1;
                for (long i = from; i <= to; i += 16384)
                {
                    res.OutputStream.Write(Data, (int)i, (int)Math.Min(16384, to - i + 1));
                    if (DelayPer16K > 0) Thread.Sleep(DelayPer16K);
                }
                res.Close();
            }
            catch (Exception) { }
        }

        public void Dispose() { listener.Close(); }
    }

    [Collection("settings file")]
    public class EngineTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "lvx-engine-" + Guid.NewGuid().ToString("N"));
        readonly AntDownloadManager manager;

        public EngineTests()
        {
            Directory.CreateDirectory(dir);
            AntHelpers.UserDataFolder = dir;
            manager = new AntDownloadManager(dir) { MaxConnections = 4, MaxDownloads = 3, TimeoutMilliseconds = 5000 };
        }

        public void Dispose()
        {
            manager.Dispose();
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        static string Md5(byte[] data)
        {
            using (var md5 = MD5.Create()) return BitConverter.ToString(md5.ComputeHash(data)).Replace("-", "").ToLower();
        }

        /// <summary>Checks the URL and adds it, as AddDownloadControl does.</summary>
        string Add(string url, string name, string md5 = null, bool paused = false, string queue = null)
        {
            var stub = AntDownloadInfo.GetInfoAsync(url, null, null, null, null, (s, a) => { });
            return manager.AddDownload(new AntNewDownloadInfo
            {
                Url = stub.Info.Location, DestFolder = dir, DestFilename = name, Md5 = md5, Paused = paused, QueueGuid = queue,
                CanResume = stub.Info.CanResume, Length = stub.Info.LengthBytes, MaxDownloadRate = new AntMaxDownloadRate()
            });
        }

        AntDownloadEntry WaitEnd(string guid)
        {
            var until = DateTime.UtcNow.AddSeconds(20);
            AntDownloadEntry e;
            while (!((e = manager.Get(guid)).Completed || e.Error != null) || e.IsDownloading)
            {
                Assert.True(DateTime.UtcNow < until, "download did not end");
                Thread.Sleep(50);
            }
            return e;
        }

        [Theory]
        [InlineData(true, true, false)]
        [InlineData(false, false, false)]
        [InlineData(true, true, true)]
        public void DownloadCompletesWithRightBytesAndChecksChecksum(bool ranges, bool md5Right, bool rangesIgnored)
        {
            using (var server = new FileServer(700000, ranges, rangesIgnored))
            {
                var guid = Add(server.Url + "f.bin", "f.bin", md5Right ? Md5(server.Data) : "0123456789abcdef0123456789abcdef");
                var e = WaitEnd(guid);
                Assert.True(e.Completed);
                Assert.Equal(server.Data, File.ReadAllBytes(Path.Combine(dir, "f.bin")));
                Assert.Equal(md5Right, e.Verified);
                Assert.Equal(md5Right, e.Error == null);
                // GetInfoAsync's request plus the download's: four ranges, or one whole-file request;
                // a server that ignores ranges is asked again for the whole file.
                if (!rangesIgnored) Assert.Equal(ranges ? 5 : 2, server.RequestStarts.Count);
                Assert.Equal(ranges && !rangesIgnored ? 4 : 1, e.Chunks.Count);
            }
        }

        [Fact]
        public void PauseAndResumeGoOnFromWhereTheyStopped()
        {
            using (var server = new FileServer(600000, true) { DelayPer16K = 30 })
            {
                manager.MaxConnections = 1;
                var guid = Add(server.Url + "p.bin", "p.bin");
                while (manager.Get(guid).BytesDone < 100000) Thread.Sleep(20);
                var summary = new AntDownloadSummaryData();
                manager.UpdateSummary(summary);
                Assert.Equal(guid, summary.DataList.Single().Guid);
                Assert.Equal(1, summary.DownloadCount);
                manager.TogglePause(guid, null);
                var e = manager.Get(guid);
                Assert.True(e.Paused);
                Assert.False(e.IsDownloading);
                long done = e.BytesDone;
                Thread.Sleep(300);
                Assert.Equal(done, manager.Get(guid).BytesDone);
                server.DelayPer16K = 0;
                manager.TogglePause(guid, false);
                e = WaitEnd(guid);
                Assert.True(e.Completed);
                Assert.Equal(server.Data, File.ReadAllBytes(Path.Combine(dir, "p.bin")));
                Assert.Equal(done, server.RequestStarts.Last());
            }
        }

        [Theory]
        [InlineData("missing.txt", AntDownloadStub.AntDownloadHeaderStatus.HttpError)]
        [InlineData(null, AntDownloadStub.AntDownloadHeaderStatus.ConnectionFailed)]
        public void NotFoundAndRefusedEndInError(string path, AntDownloadStub.AntDownloadHeaderStatus status)
        {
            using (var server = new FileServer(1000, true))
            {
                var url = path == null ? "http://127.0.0.1:" + FileServer.FreePort() + "/x.bin" : server.Url + path;
                Assert.Equal(status, AntDownloadInfo.GetInfoAsync(url, null, null, null, null, null).Status);
                var e = WaitEnd(Add(url, "e.bin"));
                Assert.False(e.Completed);
                Assert.NotNull(e.Error);
                Assert.False(File.Exists(Path.Combine(dir, "e.bin")));
            }
        }

        [Fact]
        public void QueueRunsOneAtATimeThenAsksForShutdown()
        {
            using (var server = new FileServer(300000, true) { DelayPer16K = 10 })
            {
                manager.MaxDownloads = 1;
                var q = new AntQueueInfo { Name = "night", StartAtStartup = true, ShutdownWhenFinished = true, ShutdownType = SystemShutdownType.Hibernate };
                manager.AddUpdateQueue(q);
                AntDownloadManager.ShutdownRequestEventArgs asked = null;
                manager.OnShutdownRequested += (s, a) => asked = a;
                var first = Add(server.Url + "1.bin", "1.bin", queue: q.Guid);
                var second = Add(server.Url + "2.bin", "2.bin", queue: q.Guid);
                for (int i = 0; i < 400 && !manager.Get(second).Completed; i++)
                {
                    Assert.True(manager.List(true).Count(d => d.IsDownloading) <= 1);
                    Assert.True(!manager.Get(second).IsDownloading || manager.Get(first).Completed);
                    Thread.Sleep(50);
                }
                Assert.True(WaitEnd(second).Completed);
                for (int i = 0; i < 40 && asked == null; i++) Thread.Sleep(50);
                Assert.Equal(SystemShutdownType.Hibernate, asked.ShutdownType);

                // The warning window's answer, with the recording shutdown.exe of stubs/bin first in PATH.
                var bin = AppDomain.CurrentDomain.BaseDirectory;
                while (!File.Exists(Path.Combine(bin, "stubs", "bin", "shutdown.exe"))) bin = Path.GetDirectoryName(bin.TrimEnd('/', '\\'));
                var log = Path.Combine(dir, "open.log");
                Environment.SetEnvironmentVariable("STUB_OPEN_LOG", log);
                Environment.SetEnvironmentVariable("PATH", Path.Combine(bin, "stubs", "bin") + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
                SystemShutdownManager.Shutdown(asked.ShutdownType, asked.Force);
                for (int i = 0; i < 40 && !File.Exists(log); i++) Thread.Sleep(50);
                Assert.Equal("shutdown.exe /h", File.ReadAllText(log).Trim());
            }
        }

        [Fact]
        public void ScheduledQueueStartsAtItsTime()
        {
            using (var server = new FileServer(20000, true))
            {
                var at = DateTime.UtcNow.AddSeconds(2);
                var q = new AntQueueInfo { Name = "timed", StartAtEnabled = true, StartType = AntQueueInfo.StartTypeEnum.StartEvery, StartAtTime = at.TimeOfDay,
                    StartMon = true, StartTue = true, StartWed = true, StartThu = true, StartFri = true, StartSat = true, StartSun = true };
                manager.AddUpdateQueue(q);
                var guid = Add(server.Url + "s.bin", "s.bin", queue: q.Guid);
                while (!(manager.Get(guid).Completed || manager.Get(guid).IsDownloading))
                {
                    Assert.True(DateTime.UtcNow < at.AddSeconds(5), "queue did not start");
                    Thread.Sleep(20);
                }
                Assert.True(DateTime.UtcNow >= at);
                Assert.True(WaitEnd(guid).Completed);
            }
        }

        [Fact]
        public void SpeedLimitFromTheListMenuSlowsTheDownload()
        {
            using (var server = new FileServer(150000, true))
            {
                var guid = Add(server.Url + "l.bin", "l.bin", paused: true);
                manager.UpdateDownload(guid, new AntDownloadManager.UpdateDownloadInfo { MaxDownloadRate = new AntMaxDownloadRate { Enabled = true, Rate = 100 } });
                var started = DateTime.UtcNow;
                manager.TogglePause(guid, false);
                Assert.True(WaitEnd(guid).Completed);
                Assert.True(DateTime.UtcNow - started > TimeSpan.FromSeconds(0.9));
            }
        }

        [Fact]
        public void QueueLimitHoldsForAllItsConnections()
        {
            // Two queues with the same limit, run side by side: one connection in the first, eight
            // in the second; the eight together take about as long as the one.
            using (var server = new FileServer(600000, true))
            {
                var seconds = new Dictionary<int, double>();
                var started = new Dictionary<int, DateTime>();
                var guids = new Dictionary<int, string>();
                foreach (int connections in new[] { 1, 8 })
                {
                    var q = new AntQueueInfo { Name = "q" + connections, StartAtStartup = true, MaxDownloadRate = new AntMaxDownloadRate { Enabled = true, Rate = 300 } };
                    manager.AddUpdateQueue(q);
                    manager.MaxConnections = connections;
                    started[connections] = DateTime.UtcNow;
                    guids[connections] = Add(server.Url + connections + ".bin", connections + ".bin", queue: q.Guid);
                    for (int i = 0; i < 500 && manager.Get(guids[connections]).Chunks.Count != connections; i++) Thread.Sleep(10);
                }
                for (int i = 0; i < 400 && seconds.Count < 2; i++, Thread.Sleep(20))
                    foreach (var g in guids.Where(g => !seconds.ContainsKey(g.Key) && manager.Get(g.Value).Completed))
                        seconds[g.Key] = (DateTime.UtcNow - started[g.Key]).TotalSeconds;
                Assert.True(seconds[8] > 0.75 * seconds[1], string.Format("1 connection {0:F2} s, 8 connections {1:F2} s", seconds[1], seconds[8]));
            }
        }

        [Fact]
        public void DownloadRequestsGoThroughTheProxyOfTheSettings()
        {
            var proxy = new TcpListener(IPAddress.Loopback, 0);
            proxy.Start();
            var requests = new List<string>();
            new Thread(() =>
            {
                try
                {
                    while (true)
                        using (var client = proxy.AcceptTcpClient())
                        {
                            var stream = client.GetStream();
                            var reader = new StreamReader(stream);
                            lock (requests) requests.Add(reader.ReadLine());
                            while (reader.ReadLine().Length > 0) { }
                            var answer = System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 5\r\nConnection: close\r\n\r\nproxy");
                            stream.Write(answer, 0, answer.Length);
                        }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
            var config = AntSingleton<AntConfigManager>.Instance;
            config.SetProxyConfig(new AntProxyEntry { ProxyType = AntProxyEntry.ProxyTypes.HTTP, Address = "127.0.0.1", Port = ((IPEndPoint)proxy.LocalEndpoint).Port });
            try
            {
                Assert.True(WaitEnd(Add("http://files.test/x.bin", "x.bin")).Completed);
                Assert.Equal("proxy", File.ReadAllText(Path.Combine(dir, "x.bin")));
                Assert.Equal(new[] { "GET http://files.test/x.bin HTTP/1.1", "GET http://files.test/x.bin HTTP/1.1" }, requests);
            }
            finally
            {
                config.SetProxyConfig(new AntProxyEntry());
                proxy.Stop();
            }
        }

        [Fact]
        public void FinishedFileLeavesTheListTakesTheServerDateAndIsScanned()
        {
            var config = AntSingleton<AntConfigManager>.Instance;
            var log = Path.Combine(dir, "scan.log");
            var date = new DateTime(2020, 5, 4, 3, 2, 1, DateTimeKind.Utc);
            config.SetAutoRemoveCompletedDownloads(true);
            config.SetUseLastModifiedDate(true);
            config.SetVirusScannerProgram("/bin/sh");
            config.SetVirusScannerParams("-c \"echo $0 > " + log + "\"");
            try
            {
                using (var server = new FileServer(100000, true) { LastModified = date })
                {
                    AntDownloadManager.DownloadEventArgs done = null;
                    manager.OnDownloadCompleted += (s, a) => done = a;
                    var guid = Add(server.Url + "a.bin", "a.bin");
                    for (int i = 0; i < 200 && (done == null || !File.Exists(log)); i++) Thread.Sleep(50);
                    var path = Path.Combine(dir, "a.bin");
                    Assert.Equal(guid, done.Guid);
                    Assert.Null(manager.Get(guid));
                    Assert.Equal(server.Data, File.ReadAllBytes(path));
                    Assert.Equal(date, File.GetLastWriteTimeUtc(path));
                    for (int i = 0; i < 40 && File.ReadAllText(log).Length == 0; i++) Thread.Sleep(50);
                    Assert.Equal(path, File.ReadAllText(log).Trim());
                }
            }
            finally
            {
                config.SetAutoRemoveCompletedDownloads(false);
                config.SetUseLastModifiedDate(false);
                config.SetVirusScannerProgram(null);
                config.SetVirusScannerParams(null);
            }
        }

        [Fact]
        public void ConnectionTimeoutOfTheSettingsEndsASilentRequest()
        {
            var silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            var config = AntSingleton<AntConfigManager>.Instance;
            config.SetConnectionTimeoutRetry(1);
            AntConfigManager.ApplyNetworkTimeouts();
            try
            {
                manager.TimeoutMilliseconds = 60000;
                var e = WaitEnd(manager.AddDownload(new AntNewDownloadInfo
                {
                    Url = "http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/s.bin", DestFolder = dir, DestFilename = "s.bin"
                }));
                Assert.Equal("No response from server", e.Error);
            }
            finally
            {
                config.SetConnectionTimeoutRetry(20);
                AntConfigManager.ApplyNetworkTimeouts();
                silent.Stop();
            }
        }

        [Fact]
        public void ListAndQueuesSurviveReload()
        {
            var q = new AntQueueInfo { Name = "later", StopAtEnabled = true, StopAtTime = new TimeSpan(6, 30, 0) };
            manager.AddUpdateQueue(q);
            var guid = manager.AddDownload(new AntNewDownloadInfo
            {
                Url = "http://127.0.0.1:1/a.zip", DestFolder = dir, DestFilename = "a.zip", Paused = true, QueueGuid = q.Guid,
                Md5 = "abc", MaxDownloadRate = new AntMaxDownloadRate { Enabled = true, Rate = 50 }
            });
            manager.MoveTop(guid);
            manager.Dispose();

            using (var reloaded = new AntDownloadManager(dir))
            {
                var e = reloaded.Get(guid);
                Assert.Equal("http://127.0.0.1:1/a.zip", e.Source);
                Assert.Equal(Path.Combine(dir, "a.zip"), e.Destination);
                Assert.True(e.Paused && e.MaxDownloadRateEnabled);
                Assert.Equal(50, e.MaxDownloadRateKbps);
                Assert.Equal(q.Guid, e.QueueGuid);
                Assert.Equal(new TimeSpan(6, 30, 0), reloaded.ListQueues().Single(x => x.Guid == q.Guid).StopAtTime);
            }
        }

        [Fact]
        public void MediaDownloadsTakeAFreeName()
        {
            manager.MaxDownloads = 0;
            File.WriteAllText(Path.Combine(dir, "clip.mp4"), "");
            var names = new[] { 1, 2 }.Select(i =>
            {
                var request = new DownloadRequest();
                request.setUrl("http://127.0.0.1:1/clip.mp4");
                request.setFilename("clip.mp4");
                request.setIncremental(true);
                request.setSaveLocation(dir);
                return Path.GetFileName(manager.Get(manager.addDownloadingItem(request)).Destination);
            });
            Assert.Equal(new[] { "clip (2).mp4", "clip (3).mp4" }, names.ToArray());
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ShredderOverwritesAndDeletesUnlessCancelled(bool cancel)
        {
            var path = Path.Combine(dir, "secret.txt");
            var data = new byte[15000];
            File.WriteAllBytes(path, data);
            var shredder = new NinjaFileShredder { DeleteOnComplete = false };
            shredder.Shred(path, 1);
            var shredded = File.ReadAllBytes(path);
            Assert.Equal(data.Length, shredded.Length);
            Assert.NotEqual(data, shredded);

            shredder = new NinjaFileShredder();
            shredder.OnProgress += (s, a) => a.Cancel = cancel;
            shredder.Shred(path, 2);
            Assert.Equal(cancel, File.Exists(path));
        }
    }
}
