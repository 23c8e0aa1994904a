using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.CSharp;
using Xunit;

namespace lanlevex.Tests
{
    /// <summary>The log file lives in the user's application-data folder, which Mono takes from XDG_CONFIG_HOME.</summary>
    [Collection("settings file")]
    public class LogTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "lvx-log-" + Guid.NewGuid().ToString("N"));
        readonly string oldConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");

        public LogTests()
        {
            Directory.CreateDirectory(dir);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", dir);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldConfigHome);
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        [Fact]
        public void LogWritesMessageWithExceptionChainToFileBeforeAnyDispatcherIsSet()
        {
            Assert.Null(LoggingBO.Instance.Dispatcher);
            string message = "check " + Guid.NewGuid().ToString("N");
            LoggingBO.Instance.Log(message, 3, new InvalidOperationException("outer failure", new IOException("inner failure")));

            string path = LoggingBO.BasePath + "\\lanlevex.log";
            string text = string.Empty;
            for (int i = 0; i < 60 && !text.Contains("------"); i++)
            {
                Thread.Sleep(100);
                try { text = File.ReadAllText(path); } catch (IOException) { }
            }
            Assert.Contains("(" + Process.GetCurrentProcess().Id + "): " + message, text);
            Assert.True(text.IndexOf("outer failure") < text.IndexOf("inner failure"));
            Assert.Contains("------", text);
            var entry = LoggingBO.Instance.LogEntries.Single(e => e.Message == message);
            Assert.Equal(3, entry.ColorIndex);
            Assert.Contains("[" + entry.DateTime.ToString("HH:mm:ss") + "] " + message, LoggingBO.Instance.GetText());
            try { Directory.Delete(LoggingBO.BasePath, true); File.Delete(path); } catch (IOException) { }
        }

        [Fact]
        public void ProcessEndsWhenMainReturnsWithTheLogWriterRunning()
        {
            // Once the main window has closed, App.Main returns while the log writer still runs.
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ends-" + Guid.NewGuid().ToString("N") + ".exe");
            var built = new CSharpCodeProvider().CompileAssemblyFromSource(new CompilerParameters { GenerateExecutable = true, OutputAssembly = exe },
                "class P { static void Main() { System.Type.GetType(\"lanlevex.LoggingBO, lanlevex\").GetProperty(\"Instance\").GetValue(null, null); } }");
            Assert.Empty(built.Errors);
            using (var p = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\"") { UseShellExecute = false }))
            {
                bool ended = p.WaitForExit(10000);
                if (!ended)
                    p.Kill();
                File.Delete(exe);
                Assert.True(ended);
                Assert.Equal(0, p.ExitCode);
            }
        }
    }
}
