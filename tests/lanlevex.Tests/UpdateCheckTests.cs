using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using ant.download.api;
using easy.vpn.BO;
using lanlevex.BO;
using Xunit;

namespace lanlevex.Tests
{
    /// <summary>Runs the stand-in update server (stubs/update-server) on a free 127.0.0.1 port.</summary>
    [Collection("settings file")]
    public class UpdateCheckTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "lvx-update-" + Guid.NewGuid().ToString("N"));
        readonly string data;
        readonly Process server;

        public UpdateCheckTests()
        {
            Directory.CreateDirectory(dir);
            AntHelpers.UserDataFolder = dir;
            data = Path.Combine(dir, "releases.json");
            var root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "stubs", "update-server", "update_server.py"))) root = Path.GetDirectoryName(root.TrimEnd('/', '\\'));
            server = Process.Start(new ProcessStartInfo("python3", string.Format("\"{0}\" --port 0 --data \"{1}\"", Path.Combine(root, "stubs", "update-server", "update_server.py"), data))
            { UseShellExecute = false, RedirectStandardOutput = true });
            int port = int.Parse(server.StandardOutput.ReadLine().Split(' ')[1]);
            AntSingleton<AntConfigManager>.Instance.SetUpdateServer("http://127.0.0.1:" + port + "/v2");
        }

        public void Dispose()
        {
            server.Kill();
            server.WaitForExit();
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        // stable: the stable release's version against this one's; beta: a beta released after it, with a higher build.
        [Theory]
        [InlineData(0.1, false, false, true, false)]
        [InlineData(0.0, true, false, false, false)]
        [InlineData(0.0, true, true, true, true)]
        [InlineData(-0.1, false, true, false, false)]
        public void LatestVersionIsOfferedWhenNewerAndBetaOnlyWhenAsked(double stableAhead, bool newerBeta, bool offerBeta, bool newer, bool beta)
        {
            double stable = Math.Round(Misc.AppVersionNumeric + stableAhead, 1);
            string releases = string.Format(CultureInfo.InvariantCulture,
                "{{\"releases\": [{{\"channel\": \"stable\", \"version\": {0}, \"url\": \"http://127.0.0.1/stable.exe\", \"released\": 100}}{1}]}}",
                stable, newerBeta ? string.Format(", {{\"channel\": \"beta\", \"version\": {0}, \"url\": \"http://127.0.0.1/beta.exe\", \"released\": 200}}", Misc.BetaBuild + 1) : "");
            File.WriteAllText(data, releases);
            AntSingleton<AntConfigManager>.Instance.SetOfferBetaUpgrades(offerBeta);

            var version = AutoUpdateChecker.GetLatestVersion(AntSingleton<AntConfigManager>.Instance.GetAppVersion());
            Assert.Equal(newer, version.IsNewer);
            Assert.Equal(beta, version.IsBeta);
            Assert.Equal(beta ? "http://127.0.0.1/beta.exe" : "http://127.0.0.1/stable.exe", version.Url);
        }

        [Fact]
        public void ServerThatDropsTheQueryGivesNoVersion()
        {
            File.WriteAllText(data, "not json"); // the stand-in fails reading its data and closes the connection unanswered
            Assert.Null(AutoUpdateChecker.GetLatestVersion(AntSingleton<AntConfigManager>.Instance.GetAppVersion()));
        }
    }
}
