using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DownLoad.Helper;
using DownLoad.Helper.DownDir;
using DownLoad.Helper.Web;
using DownLoad.Mivoro;
using LoadHelper;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GameDownloader.Tests
{
    public class GameDownloaderTests
    {
        const string Done = "下载完毕 点我打开目录";
        const long PatchSize = 6291456;

        [Fact]
        public void StartAsksTheServerAndFillsTheWindow()
        {
            using (var app = new App("demo"))
            {
                Assert.Equal("欢迎使用高速下载器", Env.Answer("欢迎使用"));
                app.WaitReady();
                var items = Env.Ui(() => ((ComboBox)Env.Get(Env.Get(app.Form, "comBoxEx1"), "comboBox1")).Items.Cast<string>().ToArray());
                Assert.Equal(new[] { "完整客户端(自动安装)", "完整客户端(安装向导)", "补丁包(仅下载)" }, items);
                Env.Until(() => Env.Ui(() => app.Form.Text) == "测试游戏 高速下载器");
            }
        }

        [Theory]
        [InlineData("nobody", null, "账号不存在", null)]
        [InlineData("quiet", "99", "下载链接不存在或已被删除", "BtIEDown_Click")]
        [InlineData("quiet", "99", "下载链接不存在或已被删除", "BtDownStart_Click")]
        public void ServerErrorsAreShown(string account, string link, string text, string button)
        {
            using (var app = new App(account))
            {
                if (link != null)
                {
                    app.WaitReady();
                    Env.Ui(() => { var c = (DownLoadTool.Mivoro.ComBoxEx)Env.Get(app.Form, "comBoxEx1"); c.AddCom(link, "x"); c.SetSelectIndex(1); return 0; });
                    new Thread(() => app.Click(button)) { IsBackground = true }.Start();
                }
                Assert.Equal(text, Env.Answer(text));
            }
        }

        [Fact]
        public void ExpiredMembershipDownloadsNothing()
        {
            using (var app = new App("expired"))
            {
                app.WaitReady();
                app.Choose(0);
                app.Click("BtDownStart_Click");
                Env.Until(() => DownHelper.LoadData.State?.Contains("下载器会员已到期") == true);
                app.WaitReady();
                Thread.Sleep(1000);
                Assert.Empty(Directory.EnumerateFileSystemEntries(app.SavePath));
            }
        }

        [Fact]
        public void DownloadsWithProgressPausesAndContinues()
        {
            using (var app = new App("demo"))
            {
                Env.Answer("欢迎使用");
                app.WaitReady();
                app.Choose(2);
                app.Click("BtDownStart_Click");
                app.WaitState(s => s.StartsWith("进度："));
                Assert.Contains("/6.00MB 剩余时间：", app.State2);
                app.Click("BtDownStart_Click");
                app.WaitState(s => s == "下载已暂停");
                string file = Path.Combine(app.SavePath, "patch.bin");
                Assert.True(File.Exists(file + ".td") && File.Exists(file + ".td.cfg"));
                app.Click("BtDownStart_Click");
                app.WaitState(s => s == Done);
                Assert.Equal(PatchSize, new FileInfo(file).Length);
            }
        }

        [Fact]
        public void UnfinishedDownloadIsResumedAtTheNextStart()
        {
            string file;
            using (var app = new App("demo"))
            {
                Env.Answer("欢迎使用");
                app.WaitReady();
                app.Choose(2);
                app.Click("BtDownStart_Click");
                app.WaitState(s => s.StartsWith("进度："));
                app.Click("BtDownStart_Click");
                app.WaitState(s => s == "下载已暂停");
                file = Path.Combine(app.SavePath, "patch.bin");
            }
            using (var app = new App("demo", keepData: true))
            {
                Env.Answer("欢迎使用");
                Env.Answer("您有一个未下载完成的任务");
                app.WaitState(s => s == Done);
                Assert.Equal(file, Path.Combine(app.SavePath, "patch.bin"));
            }
            Assert.Equal(PatchSize, new FileInfo(file).Length);
            // The resumed task's data keeps its link, so a later start can offer it again.
            string data = PublicClass.TextDecrypt(File.ReadAllText(Path.Combine(Env.Base, "download", "data.dt")), "ENCRYPTION_KEY_PLACEHOLDER");
            Assert.StartsWith(Server.ServerUrl + "/files/", (string)JObject.Parse(data)["Url"]);
        }

        [Fact]
        public void FailedTaskStartLetsTheUserRetry()
        {
            using (var app = new App("quiet"))
            {
                app.WaitReady();
                DownHelper.LoadData = new DownLoadData { IsNewTask = false };
                new Thread(() => Env.Call(app.Form, "DownStart")) { IsBackground = true }.Start();
                Env.Answer("下载任务启动失败，请重试");
                app.WaitReady();
            }
        }

        [Fact]
        public void DownloadedGameIsExtractedLinkedAndStarted()
        {
            string lnk = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), "测试游戏.desktop");
            File.Delete(lnk);
            using (var app = new App("quiet"))
            {
                app.WaitReady();
                app.Choose(0);
                app.Click("BtDownStart_Click");
                app.WaitState(s => s == "安装完毕 点我打开目录");
                string game = Path.Combine(app.SavePath, "Game", "start.sh");
                Assert.True(File.Exists(Path.Combine(app.SavePath, "Game", "data", "pak2.bin")));
                Assert.StartsWith("抽取中：Game", app.State2);
                Assert.Contains("Exec=\"" + game + "\"", File.ReadAllText(lnk));
                Env.Until(() => Env.Log(Env.OpenLog).Contains("start.sh"));
                File.Delete(lnk);
            }
        }

        [Fact]
        public void InstallWizardExtractsWithProgress()
        {
            using (var app = new App("demo"))
            {
                Env.Answer("欢迎使用");
                app.WaitReady();
                app.Choose(1);
                app.Click("BtDownStart_Click");
                InstallForm wizard = null;
                Env.Until(() => (wizard = Env.Ui(() => Application.OpenForms.OfType<InstallForm>().FirstOrDefault(f => f.Visible))) != null);
                Assert.False(Env.Ui(() => app.Form.Visible));
                string dir = Path.Combine(app.Dir, "install");
                var tabs = (DSkin.Controls.DSkinTabControl)Env.Get(wizard, "TabIndex");
                Env.Ui(() => { Env.Call(wizard, "BtnNex1_Click", null, EventArgs.Empty); return 0; });
                Assert.Equal(1, Env.Ui(() => tabs.SelectedIndex));
                Env.Ui(() => { ((Control)Env.Get(wizard, "TextPath")).Text = dir; Env.Call(wizard, "BtnStartInstall1_Click", null, EventArgs.Empty); return 0; });
                Env.Until(() => Env.Ui(() => tabs.SelectedIndex) == 3);
                Assert.Equal(100, Env.Ui(() => ((ProgressBar)Env.Get(wizard, "progressBar1")).Value));
                Assert.Contains("抽取中：Game\\data\\pak1.bin", Env.Ui(() => ((Control)Env.Get(wizard, "richTextBox1")).Text));
                Assert.True(File.Exists(Path.Combine(dir, "Game", "start.sh")));
                Env.Ui(() => { wizard.Hide(); return 0; });
            }
        }

        [Fact]
        public void ExtractionErrorIsReported()
        {
            Zip7zHelper.ZipFileName = Path.Combine(Path.GetTempPath(), "missing.zip");
            Zip7zHelper.ZipDriFile = Path.GetTempPath();
            Assert.NotEqual(0, Zip7zHelper.SStart());
            Assert.NotEqual("", Zip7zHelper.Error);
        }

        [Fact]
        public void MusicPlaysAndTheCheckBoxPausesIt()
        {
            using (var app = new App("demo"))
            {
                Env.Answer("欢迎使用");
                Env.Until(() => Env.Log(Env.MciLog).Contains("play media"));
                var check = (Control)Env.Get(app.Form, "BgmCheck");
                MethodInfo click = typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance);
                File.WriteAllText(Env.MciLog, "");
                Env.Ui(() => click.Invoke(check, new object[] { EventArgs.Empty }));
                Env.Ui(() => click.Invoke(check, new object[] { EventArgs.Empty }));
                Assert.Equal(new[] { "pause media", "play media" }, File.ReadAllLines(Env.MciLog).Select(l => l.Substring(4, l.IndexOf(" ->") - 4)));
            }
        }

        [Fact]
        public void ResumeDataIsEncryptedReversibly()
        {
            string plain = "{\"Url\": \"http://127.0.0.1/files/游戏.zip\"}";
            string cipher = PublicClass.TextEncrypt(plain, "ENCRYPTION_KEY_PLACEHOLDER");
            Assert.DoesNotContain("Url", cipher);
            Assert.Equal(plain, PublicClass.TextDecrypt(cipher, "ENCRYPTION_KEY_PLACEHOLDER"));
        }
    }
}
