// Stand-in for Microsoft.Shell.SingleInstance (the single-instance helper for WPF applications, not served by NuGet
// here). A named mutex per user decides which start is the first instance. The first instance listens on a local
// named pipe; a later start sends its command line there and ends, and the first instance passes those arguments to
// SignalExternalCommandLineArgs on its dispatcher.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Windows;

namespace Microsoft.Shell
{
    public interface ISingleInstanceApp
    {
        bool SignalExternalCommandLineArgs(IList<string> args);
    }

    public static class SingleInstance<TApplication> where TApplication : Application, ISingleInstanceApp
    {
        private static Mutex _mutex;
        private static string _pipeName;
        private static volatile bool _stopping;

        /// <summary>True for the first instance; otherwise the arguments have been sent to it.</summary>
        public static bool InitializeAsFirstInstance(string uniqueName)
        {
            string id = uniqueName + Environment.UserName;
            _pipeName = id + ".args";
            bool first;
            _mutex = new Mutex(true, id, out first);
            if (first)
                new Thread(Listen) { IsBackground = true }.Start();
            else
                Send(Environment.GetCommandLineArgs());
            return first;
        }

        public static void Cleanup()
        {
            if (_mutex == null)
                return;
            _mutex.Close();
            _mutex = null;
            // Wake the listener so that it sees the stop flag.
            _stopping = true;
            Send(new string[0]);
        }

        private static void Listen()
        {
            while (!_stopping)
            {
                var args = new List<string>();
                using (var pipe = new NamedPipeServerStream(_pipeName, PipeDirection.In))
                {
                    pipe.WaitForConnection();
                    try
                    {
                        var reader = new BinaryReader(pipe);
                        for (int n = reader.ReadInt32(); n > 0; n--)
                            args.Add(reader.ReadString());
                    }
                    catch (IOException)
                    {
                        continue;
                    }
                }
                Application app = Application.Current;
                if (!_stopping && app != null)
                    app.Dispatcher.BeginInvoke(new Action(() => ((TApplication)app).SignalExternalCommandLineArgs(args)));
            }
        }

        private static void Send(IList<string> args)
        {
            try
            {
                using (var pipe = new NamedPipeClientStream(".", _pipeName, PipeDirection.Out))
                {
                    pipe.Connect(3000);
                    var writer = new BinaryWriter(pipe);
                    writer.Write(args.Count);
                    foreach (string arg in args)
                        writer.Write(arg);
                    writer.Flush();
                }
            }
            catch (Exception ex) when (ex is IOException || ex is TimeoutException)
            {
                // The first instance is not listening (still starting or already gone): nothing to hand over.
            }
        }
    }
}
