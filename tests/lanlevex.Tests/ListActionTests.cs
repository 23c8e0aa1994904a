using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ant.download.api;
using Xunit;

namespace lanlevex.Tests
{
    /// <summary>The engine calls behind the download list's menu actions (DownloadListBase is WPF, which Mono lacks).</summary>
    public class ListActionTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "lvx-list-" + Guid.NewGuid().ToString("N"));
        readonly AntDownloadManager manager;

        public ListActionTests()
        {
            Directory.CreateDirectory(dir);
            manager = new AntDownloadManager(dir);
            manager.StopQueue(string.Empty);
        }

        public void Dispose()
        {
            manager.Dispose();
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        /// <summary>A download with its file on disk: the finished file, or the part file of an unfinished one.</summary>
        string Add(string name, bool completed)
        {
            var guid = manager.AddDownload(new AntNewDownloadInfo { Url = "http://127.0.0.1/" + name, DestFolder = dir, DestFilename = name, Paused = true });
            var e = manager.Get(guid);
            File.WriteAllText(completed ? e.Destination : AntDownloadProcess.PartPath(e), name);
            e.Completed = completed;
            e.BytesDone = name.Length;
            return guid;
        }

        List<string> Order()
        {
            return manager.List(true).Select(d => d.Guid).ToList();
        }

        [Fact]
        public void MoveTopAndBottomPutTheDownloadAtEitherEnd()
        {
            var g = new[] { "a", "b", "c" }.Select(n => Add(n, false)).ToArray();

            manager.MoveTop(g[2]);
            Assert.Equal(new[] { g[2], g[0], g[1] }, Order());

            manager.MoveBottom(g[2]);
            Assert.Equal(new[] { g[0], g[1], g[2] }, Order());
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void DeleteCompletedTakesOnlyFinishedDownloads(bool withFiles)
        {
            var done = Add("done.bin", true);
            var open = Add("open.bin", false);
            var donePath = manager.Get(done).Destination;
            var openPart = AntDownloadProcess.PartPath(manager.Get(open));

            // Menu_DeleteAllDownloadData_Click (true) and Menu_DeleteAllDownload_Click (false).
            manager.DeleteAllCompleted(withFiles);

            Assert.Equal(new[] { open }, Order());
            Assert.Equal(!withFiles, File.Exists(donePath));
            Assert.True(File.Exists(openPart));
        }

        [Fact]
        public void RestartDownloadsFromTheStart()
        {
            var guid = Add("again.bin", false);
            var part = AntDownloadProcess.PartPath(manager.Get(guid));

            // Menu_RestartDownload_Click restarts each selected download once confirmed.
            manager.Restart(guid);

            var e = manager.Get(guid);
            Assert.False(File.Exists(part));
            Assert.Equal(0, e.BytesDone);
            Assert.False(e.Completed || e.Paused);
            Assert.Equal(1, e.GetRetryCount());
        }
    }
}
