using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace FtpUpdater.Tests
{
    // A temp root holding /var/www/html/exampleapps/catalog, served on 127.0.0.1:21 by Debian's python3-pyftpdlib
    // with the user and password the updater holds. download.exe.config points the updater at 127.0.0.1.
    public sealed class FtpFixture : IDisposable
    {
        public readonly string Root = Path.Combine(Path.GetTempPath(), "ftpupd-" + Guid.NewGuid().ToString("N"));
        public string Catalog => Path.Combine(Root, "var", "www", "html", "exampleapps", "catalog");
        Process server;

        public FtpFixture()
        {
            Directory.CreateDirectory(Catalog);
            foreach (var name in new[] { "index.php", "list.php", "logo.png", "configmain.php", "readme.txt" })
                File.WriteAllText(Path.Combine(Catalog, name), "content of " + name);
        }

        public void StartServer()
        {
            server = Process.Start(new ProcessStartInfo("/usr/bin/python3",
                $"-m pyftpdlib -i 127.0.0.1 -p 21 -u \"<ftp-user>\" -P \"<ftp-password>\" -d \"{Root}\"")
                { UseShellExecute = false, RedirectStandardError = true });
            server.BeginErrorReadLine();
            for (int i = 0; i < 100 && !server.HasExited; i++, Thread.Sleep(100))
                try { using (new TcpClient("127.0.0.1", 21)) return; } catch (SocketException) { }
            throw new InvalidOperationException("FTP server did not start on 127.0.0.1:21");
        }

        public void StopServer()
        {
            if (server != null && !server.HasExited) { server.Kill(); server.WaitForExit(); }
        }

        // Runs download.exe under Mono in a fresh working folder, as a user starts it: returns exit code, output, files.
        public (int Exit, string Output, string[] Files, string Work) RunUpdater()
        {
            var work = Directory.CreateDirectory(Path.Combine(Root, "work-" + Guid.NewGuid().ToString("N"))).FullName;
            var p = Process.Start(new ProcessStartInfo("mono", "\"" + new Uri(typeof(download.Form1).Assembly.CodeBase).LocalPath + "\"")
                { UseShellExecute = false, RedirectStandardOutput = true, WorkingDirectory = work });
            var output = p.StandardOutput.ReadToEndAsync();
            if (!p.WaitForExit(60000)) { p.Kill(); throw new TimeoutException("the updater did not exit"); }
            return (p.ExitCode, output.Result, Directory.GetFiles(work).Select(Path.GetFileName).OrderBy(f => f).ToArray(), work);
        }

        public void Dispose()
        {
            StopServer();
            Directory.Delete(Root, true);
        }
    }

    public class UpdaterTests : IClassFixture<FtpFixture>
    {
        readonly FtpFixture ftp;
        public UpdaterTests(FtpFixture ftp) { this.ftp = ftp; }

        [Fact]
        public void Mirrors_php_and_png_files_except_configmain_then_exits()
        {
            ftp.StartServer();
            try
            {
                var run = ftp.RunUpdater();
                Assert.Equal(1, run.Exit);
                Assert.Contains("Status:1", run.Output);
                Assert.Equal(new[] { "index.php", "list.php", "logo.png" }, run.Files);
                foreach (var f in run.Files)
                    Assert.Equal(File.ReadAllBytes(Path.Combine(ftp.Catalog, f)), File.ReadAllBytes(Path.Combine(run.Work, f)));
            }
            finally { ftp.StopServer(); }
        }

        [Fact]
        public void A_file_that_fails_to_download_prints_error_status()
        {
            var folder = Directory.CreateDirectory(Path.Combine(ftp.Catalog, "old.php"));
            ftp.StartServer();
            try
            {
                var run = ftp.RunUpdater();
                Assert.Equal(1, run.Exit);
                Assert.Contains("Status:0", run.Output);
            }
            finally { ftp.StopServer(); folder.Delete(); }
        }

        [Fact]
        public void Without_server_prints_error_status_and_exits()
        {
            var run = ftp.RunUpdater();
            Assert.Equal(1, run.Exit);
            Assert.Contains("Status:0", run.Output);
            Assert.DoesNotContain("Status:1", run.Output);
            Assert.Empty(run.Files);
        }
    }
}
