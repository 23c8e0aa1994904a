/*
 * Records each log message in two places: an observable list for display and a queue that a
 * background loop appends to a per-user log file. Log adds the display entry, going through
 * Dispatcher when called off the UI thread, and enqueues a separate entry under _lock. The loop
 * starts from the constructor of the static instance and deletes the previous file on startup.
 * Each pass then drains the whole queue in one file write. GetText renders the displayed list as
 * timestamped lines.
 */
using ant.download.api;
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Diagnostics;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows.Threading;

namespace lanlevex
{
    /// <summary>
    /// DateTime defaults to the construction time, and Log sets it again explicitly. ColorIndex
    /// holds the level given to Log: 1 by default for the int overload, 2 for the message-only one.
    /// </summary>
    public class AntLogEntry
    {
        public AntLogEntry()
        {
            DateTime = DateTime.Now;
        }

        public Exception Ex { get; set; }
        public DateTime DateTime { get; set; }
        public string Message { get; set; }
        public int ColorIndex { get; set; }    
    }

    /// <summary>
    /// Keeps two sinks. _log is the on-screen list and, once Dispatcher is set, is only changed on its thread.
    /// _messageLog is a queue drained to the log file by the background loop.
    /// </summary>
    class LoggingBO : ThreadBase
    {
        /// <summary>
        /// Created when the class is first used, which also starts the writer thread.
        /// </summary>
        static LoggingBO _instance = new LoggingBO();

        /// <summary>
        /// Shared between Log callers and the writer loop, and only touched under _lock.
        /// </summary>
        Queue<AntLogEntry> _messageLog = new Queue<AntLogEntry>();
        ObservableCollection<AntLogEntry> _log = new ObservableCollection<AntLogEntry>();
        public ObservableCollection<AntLogEntry> LogEntries
        {
            get { return _log; }
        }

        int _processId;

        /// <summary>
        /// The UI dispatcher; entries logged on other threads reach the on-screen list through it.
        /// Until it is set, entries go into the list on the calling thread.
        /// </summary>
        public Dispatcher Dispatcher { get; set; }

        public int ProcessId
        {
            get { lock (_lock) { return _processId; } }
            set { lock (_lock) { _processId = value; } }
        }

        static public LoggingBO Instance
        {
            get { return _instance; }
            set { _instance = value; }
        }

        public LoggingBO()
        {
            Start();
            // The writer must not keep the process alive once Main has returned.
            _thread.IsBackground = true;
        }

        /// <summary>
        /// Message-only calls log at colour index 2.
        /// </summary>
        public void Log(string msg, Exception ex = null)
        {
            Log(msg, 2, ex);
        }

        public void Log(string msg, lanlevex.BO.LoggingType.LogLevel level, Exception ex = null)
        {
            Log(msg, (int)level, ex);
        }

        /// <summary>
        /// The display entry and the file entry are separate objects, each with its own timestamp.
        /// A dispatched display entry is stamped when the dispatcher runs it, so it can lag the
        /// file entry slightly.
        /// </summary>
        public void Log(string msg, int colorIndex = 1, Exception ex = null)
        {   
            // On the dispatcher's own thread the entry is added at once; BeginInvoke queues it
            // without waiting, so entries from other threads appear in the list later.
            if (Dispatcher != null && Dispatcher.Thread != Thread.CurrentThread)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    _log.Add(new AntLogEntry { Message = msg, DateTime = DateTime.Now, Ex = ex, ColorIndex = colorIndex });

                }));
            }
            else
            {
                _log.Add(new AntLogEntry { Message = msg, DateTime = DateTime.Now, Ex = ex, ColorIndex = colorIndex });
            }

            var entry = new AntLogEntry { Message = msg, DateTime = DateTime.Now, ColorIndex = colorIndex, Ex = ex };

            // Locked because the writer loop dequeues on its own thread.
            lock (_lock)
            {
                _messageLog.Enqueue(entry);
            }
        }

        protected override bool OnStartup()
        {
            Interval = 1000;

            try
            {
                var process = Process.GetCurrentProcess();
                ProcessId = process.Id;

                // Each run starts with an empty log file.
                if (File.Exists(LogPath))
                {
                    File.Delete(LogPath);
                }
            }
            catch (Exception ex)
            {
                // This call only queues the error; it is written on the loop's first pass.
                Log("Error loading process id (logger)", ex);
            }

            return base.OnStartup();
        }

        protected int PendingCount
        {
            get { lock (_lock) { return _messageLog.Count; } }
        }

        public static string BasePath
        {
            get
            {
                var appDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

                return string.Format("{0}\\LanleVex", appDataFolder);                
            }
        }

        

        protected override bool OnThreadLoop()
        {
            // When nothing is waiting, the file is not opened at all.
            if (PendingCount == 0) return true;

            if (!Directory.Exists(BasePath))
            {
                Directory.CreateDirectory(BasePath);
            }

            // Opened in append mode and closed after every pass, so the file is not held between
            // passes.
            using (var writer = new StreamWriter(LogPath, true))
            {
                // The lock is held for the whole drain, so Log calls on other threads wait at
                // their enqueue until this pass finishes writing.
                lock (_lock)
                {
                    while (_messageLog.Count > 0)
                    {
                        var m = _messageLog.Dequeue();
                        // The process id fills placeholder 2 and the message placeholder 1, giving
                        // lines such as "<time> (4120): Queue started".
                        writer.WriteLine(string.Format("{0} ({2}): {1}", m.DateTime, m.Message, ProcessId));

                        if (m.Ex != null)
                        {
                            // Writes the outer exception first, then each InnerException in turn.
                            for(var ex = m.Ex; ex != null; ex = ex.InnerException)
                            {
                                writer.WriteLine(ex.ToString());
                            }

                            writer.WriteLine("------");
                        }
                    }
                }
            }

            return base.OnThreadLoop();
        }

        /// <summary>
        /// Resolves to %APPDATA%\LanleVex\lanlevex.log for the current user.
        /// </summary>
        static string LogPath
        {
            get { return BasePath + "\\lanlevex.log"; }
        }


        /// <summary>
        /// Produces a plain-text copy of the on-screen list, one "[HH:mm:ss] message" line per
        /// entry, without exception details.
        /// </summary>
        internal string GetText()
        {
            lock (_lock)
            {
                StringBuilder builder = new StringBuilder();

                foreach(var entry in _log)
                {
                    builder.AppendLine(string.Format("[{0}] {1}", entry.DateTime.ToString("HH:mm:ss"), entry.Message));
                }

                return builder.ToString();
            }
        }
    }
}
