using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DownLoad.Helper;
using DownLoad.Helper.DownDir;
using DownLoad.Helper.Web;
using DownLoad.Mivoro;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GameDownloader.Tests
{
    /// <summary>
    /// The console stand-in server on a free 127.0.0.1 port, the recording stand-ins of stubs/bin on PATH, and one
    /// UI thread on which the tests create the program's windows.
    /// </summary>
    static class Env
    {
        public static readonly string Root, Base = AppDomain.CurrentDomain.BaseDirectory, Temp = Path.Combine(Path.GetTempPath(), "gd-" + Guid.NewGuid().ToString("N")), OpenLog, MciLog;
        static Control host;

        static Env()
        {
            Root = Base;
            while (!File.Exists(Path.Combine(Root, "stubs", "console-server", "server.py"))) Root = Path.GetDirectoryName(Root.TrimEnd('/'));
            Directory.CreateDirectory(Temp);
            OpenLog = Path.Combine(Temp, "open.log");
            MciLog = Path.Combine(Temp, "mci.log");
            File.WriteAllText(OpenLog, "");
            File.WriteAllText(MciLog, "");
            Environment.SetEnvironmentVariable("STUB_OPEN_LOG", OpenLog);
            Environment.SetEnvironmentVariable("STUB_MCI_LOG", MciLog);
            Environment.SetEnvironmentVariable("PATH", Path.Combine(Root, "stubs", "bin") + ":" + Environment.GetEnvironmentVariable("PATH"));
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var server = Process.Start(new ProcessStartInfo("python3", $"stubs/console-server/server.py --port {port} --rate 2000000")
                { WorkingDirectory = Root, UseShellExecute = false });
            EventHandler stop = (s, e) => { if (!server.HasExited) server.Kill(); if (Directory.Exists(Temp)) Directory.Delete(Temp, true); };
            AppDomain.CurrentDomain.ProcessExit += stop;
            AppDomain.CurrentDomain.DomainUnload += stop;
            Server.ServerUrl = "http://127.0.0.1:" + port;
            Until(() => { try { return Server.DownInt("demo").Length > 0; } catch (WebException) { return false; } });
            Directory.CreateDirectory(Path.Combine(Base, "download"));
            // The UI thread must not touch Env's statics while this constructor runs.
            var ready = new ManualResetEventSlim();
            Control ui = null;
            var thread = new Thread(() => { ui = new Control(); ui.CreateControl(); ready.Set(); Application.Run(); }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.Wait();
            host = ui;
            AppDomain.CurrentDomain.DomainUnload += (s, e) => { host.BeginInvoke(new MethodInvoker(Application.ExitThread)); thread.Join(5000); };
        }

        public static T Ui<T>(Func<T> f) => (T)host.Invoke(f);

        public static void Until(Func<bool> done, int seconds = 30, Func<string> seen = null)
        {
            var sw = Stopwatch.StartNew();
            while (!done())
            {
                if (sw.Elapsed.TotalSeconds > seconds) throw new TimeoutException(seen?.Invoke());
                Thread.Sleep(100);
            }
        }

        public static object Get(object o, string field) =>
            o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

        public static object Call(object o, string method, params object[] args) =>
            o.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args);

        /// <summary>Waits for the program's message box whose text contains text, answers it with OK and returns its text.</summary>
        public static string Answer(string text)
        {
            NewMessageBox box = null;
            Until(() => (box = Ui(() => Application.OpenForms.OfType<NewMessageBox>().FirstOrDefault(b => b.Visible && b.Msg.Contains(text)))) != null);
            Ui(() => box.DialogResult = DialogResult.Yes);
            return box.Msg;
        }

        public static string Log(string file) => File.ReadAllText(file);
    }

    /// <summary>The main window DownLoad.DownLoad of a fresh program start for the given console account.</summary>
    sealed class App : IDisposable
    {
        public readonly DownLoad.DownLoad Form;
        public readonly string Dir = Path.Combine(Env.Temp, Guid.NewGuid().ToString("N"));

        public App(string account, bool keepData = false)
        {
            string data = Path.Combine(Env.Base, "download", "data.dt");
            if (!keepData && File.Exists(data)) File.Delete(data);
            DownHelper.AccountName = account;
            DownHelper.LoadData = new DownLoadData();
            DownHelper.Param = null;
            Form = Env.Ui(() => { var f = new DownLoad.DownLoad(); f.Show(); return f; });
        }

        public string State1 => Env.Ui(() => ((Control)Env.Get(Env.Get(Form, "LabDownState"), "dSkinLabel1")).Text);
        public string State2 => Env.Ui(() => ((Control)Env.Get(Env.Get(Form, "LabDownState"), "dSkinLabel2")).Text);
        public string SavePath => Env.Ui(() => ((DownLoadTool.Mivoro.TextPathEx)Env.Get(Form, "textPathEx1")).PathText);

        public void WaitState(Func<string, bool> done, int seconds = 30) => Env.Until(() => done(State1), seconds, () => State1 + " | " + State2);

        public void WaitReady() => WaitState(s => s.StartsWith("初始化完毕点击开始下载游戏") && Env.Ui(() => ((Control)Env.Get(Form, "BtDownStart")).Enabled));

        /// <summary>Chooses the link at index and a fresh save folder.</summary>
        public void Choose(int index) => Env.Ui(() =>
        {
            ((DownLoadTool.Mivoro.ComBoxEx)Env.Get(Form, "comBoxEx1")).SetSelectIndex(index);
            ((DownLoadTool.Mivoro.TextPathEx)Env.Get(Form, "textPathEx1")).SetPathText(Dir);
            return 0;
        });

        public void Click(string handler) => Env.Ui(() => Env.Call(Form, handler, null, EventArgs.Empty));

        public void Dispose() => Env.Ui(() => { Form.Hide(); return 0; });
    }
}
