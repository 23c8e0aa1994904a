using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using ant.download.BO.enums;
using easy.vpn.BO;
using lanlevex;
using lanlevex.api;
using lanlevex.BO;
using Newtonsoft.Json;

namespace ant.download.api
{
    /// <summary>
    /// The download list, the queues and the queue runner. The list and the queues are kept in
    /// downloads.json in the data folder. The runner starts downloads in list order while fewer
    /// than MaxDownloads run, starts and stops queues on their schedule and carries out a queue's
    /// finish actions when its last download has ended.
    /// </summary>
    public class AntDownloadManager : IDisposable
    {
        public class UpdateDownloadInfo
        {
            public string Url { get; set; }
            public string DestFilename { get; set; }
            public string DestFolder { get; set; }
            public string Username { get; set; }
            public string Password { get; set; }
            public string Md5 { get; set; }
            public string Referer { get; set; }
            public string CategoryGuid { get; set; }
            public string QueueGuid { get; set; }
            public AntMaxDownloadRate MaxDownloadRate { get; set; }
            public AntDownloadProcess.AntMediaConversionInfo MediaConversion { get; set; }
            public ChecksumAlgoEnum? ChecksumAlgo { get; set; }
            public Dictionary<string, string> Headers { get; set; }
        }

        /// <summary>Files to combine with a download once all of them are done.</summary>
        public class DownloadOptions
        {
            AntDownloadProcess.CombineConfig combine;
            string title;
            List<string> items;

            public void setCombineConfig(AntDownloadProcess.CombineConfig v) { combine = v; }
            public AntDownloadProcess.CombineConfig getCombineConfig() { return combine; }
            public void setTitle(string v) { title = v; }
            public void setItems(List<string> v) { items = v; }
            public List<string> getItems() { return items; }
        }

        public class DownloadEventArgs : EventArgs
        {
            public string Guid { get; set; }
            public AntDownloadEntry Entry { get; set; }
        }

        public class QueueEventArgs : EventArgs
        {
            public AntQueueInfo Queue { get; set; }
        }

        public class ShutdownRequestEventArgs : QueueEventArgs
        {
            public SystemShutdownType ShutdownType { get; set; }
            public bool Force { get; set; }
        }

        class SavedState
        {
            public List<AntDownloadEntry> Downloads { get; set; }
            public List<AntQueueInfo> Queues { get; set; }
        }

        public const string DefaultUserAgent = "Mozilla/5.0 (Windows NT 10.0; Win64; x64)";

        static AntDownloadManager _instance;
        static readonly object instanceLock = new object();

        /// <summary>Settings folder the list, the queues and the logins are saved in.</summary>
        public static string DataFolder { get { return AntHelpers.UserDataFolder; } }

        /// <summary>Converts or combines a finished media download.</summary>
        public static Action<AntDownloadEntry> MediaConversionHook = AntMediaConverter.Convert;

        public static AntDownloadManager Instance
        {
            get
            {
                lock (instanceLock) return _instance ?? (_instance = new AntDownloadManager(DataFolder));
            }
        }

        public static AntDownloadManager getInstance() { return Instance; }

        public static AntDownloadManager GetInstance() { return Instance; }

        readonly object _sync = new object();
        readonly string _file;
        readonly List<AntDownloadEntry> _downloads = new List<AntDownloadEntry>();
        readonly List<AntQueueInfo> _queues = new List<AntQueueInfo>();
        readonly Dictionary<string, AntDownloadProcess> _running = new Dictionary<string, AntDownloadProcess>();
        readonly HashSet<string> _held = new HashSet<string>();
        readonly object _globalLock = new object();
        ConnectionSpeedLog _globalLog = new ConnectionSpeedLog();
        readonly Timer _timer;
        DateTime _lastSave = DateTime.UtcNow, _lastTick = DateTime.UtcNow;
        bool _disposed;

        public AntDownloadManager(string dataFolder)
        {
            _file = Path.Combine(dataFolder, "downloads.json");
            var cfg = AntSingleton<AntConfigManager>.Instance;
            MaxDownloads = cfg.GetMaxConcurrentDownloads();
            MaxConnections = cfg.GetMaxConnections();
            TimeoutMilliseconds = cfg.GetConnectionTimeout() > 0 ? cfg.GetConnectionTimeout() * 1000 : 30000;
            AntConfigManager.ApplyNetworkTimeouts();
            UserAgent = DefaultUserAgent;
            Load();
            _timer = new Timer(delegate { Tick(); }, null, 500, 500);
        }

        public int MaxDownloads { get; set; }
        public int MaxConnections { get; set; }
        public int TimeoutMilliseconds { get; set; }
        public string UserAgent { get; set; }

        /// <summary>The global limit of the settings.</summary>
        public AntMaxDownloadRate GlobalMaxDownloadRate
        {
            get
            {
                var cfg = AntSingleton<AntConfigManager>.Instance;
                return new AntMaxDownloadRate { Enabled = cfg.MaxDownloadRateEnabled(), Rate = cfg.GetMaxDownloadRate() };
            }
        }

        /// <summary>Overwrite passes when data is deleted, as the settings say; 0 deletes without shredding.</summary>
        public static int ShredPasses
        {
            get
            {
                var cfg = AntSingleton<AntConfigManager>.Instance;
                return cfg.GetShredData() ? Math.Max(1, cfg.GetShredPasses()) : 0;
            }
        }

        public event EventHandler OnListUpdated;
        public event EventHandler<DownloadEventArgs> OnProgress;
        public event EventHandler<DownloadEventArgs> OnDownloadCompleted;
        public event EventHandler<DownloadEventArgs> OnDownloadError;
        /// <summary>A checksum did not match and the settings say to ask (the answer may call Restart).</summary>
        public event EventHandler<DownloadEventArgs> OnChecksumFailed;
        public event EventHandler<QueueEventArgs> OnQueueFinished;
        /// <summary>A finished queue asks to turn the computer off; the main window warns first.</summary>
        public event EventHandler<ShutdownRequestEventArgs> OnShutdownRequested;
        /// <summary>A finished queue asks the program to exit.</summary>
        public event EventHandler<QueueEventArgs> OnExitRequested;

        #region list

        public string AddDownload(AntNewDownloadInfo info)
        {
            var e = new AntDownloadEntry
            {
                Guid = System.Guid.NewGuid().ToString(),
                Source = info.Url,
                Destination = Path.Combine(info.DestFolder ?? string.Empty, info.DestFilename ?? string.Empty),
                Username = info.Username,
                Password = info.Password,
                MD5 = info.Md5,
                Referer = info.Referer,
                Headers = info.Headers == null ? null : new Dictionary<string, string>(info.Headers),
                QueueGuid = info.QueueGuid ?? string.Empty,
                CategoryGuid = info.CategoryGuid,
                MediaConversion = info.MediaConversion,
                Paused = info.Paused,
                CanResume = info.CanResume,
                Length = info.Length,
                ChecksumAlgo = info.ChecksumAlgo
            };
            if (info.MaxDownloadRate != null)
            {
                e.MaxDownloadRateEnabled = info.MaxDownloadRate.Enabled;
                e.MaxDownloadRateKbps = info.MaxDownloadRate.Rate;
            }
            lock (_sync)
            {
                if (info.InsertAtTop) _downloads.Insert(0, e);
                else _downloads.Add(e);
            }
            Changed();
            return e.Guid;
        }

        /// <summary>
        /// Adds a download of the media window; returns its guid. A relative save location lies
        /// under the general one; an incremental name gets " (2)", " (3)" ... while the name is taken.
        /// </summary>
        public string addDownloadingItem(DownloadRequest request)
        {
            var folder = request.getSaveLocation() ?? string.Empty;
            if (!Path.IsPathRooted(folder))
            {
                var general = AntSingleton<AntConfigManager>.Instance.SaveLocationCopies().FirstOrDefault(l => l.IsGeneral);
                if (general != null) folder = Path.Combine(general.Location, folder);
            }
            var name = request.getFilename();
            for (int n = 2; request.getIncremental() && Taken(Path.Combine(folder, name)); n++)
                name = string.Format("{0} ({1}){2}", Path.GetFileNameWithoutExtension(request.getFilename()), n, Path.GetExtension(request.getFilename()));
            var cc = request.getCombineConfig();
            return AddDownload(new AntNewDownloadInfo
            {
                Url = request.getUrl(),
                DestFolder = folder,
                DestFilename = name,
                Length = request.getLength(),
                CanResume = request.getLength() > 0,
                MediaConversion = cc == null || (cc.Type != MediaFormat.MP3 && cc.Type != MediaFormat.WMA) ? null
                    : new AntDownloadProcess.AntMediaConversionInfo { Type = cc.Type == MediaFormat.WMA ? AntMediaConversionType.wma : AntMediaConversionType.mp3, DeleteOriginalFiles = cc.DeleteOriginalFiles }
            });
        }

        bool Taken(string path)
        {
            lock (_sync) return File.Exists(path) || _downloads.Any(d => string.Equals(d.Destination, path, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Attaches files to be combined with the download id when all are done.</summary>
        public void addDownloadingItem(string id, DownloadOptions options)
        {
            lock (_sync)
            {
                var e = Find(id);
                if (e == null) return;
                e.Combine = options.getCombineConfig();
                e.CombineItems = options.getItems();
            }
            Changed();
        }

        /// <summary>All downloads in list order; without includeCompleted only the unfinished ones.</summary>
        public IEnumerable<AntDownloadEntry> List(bool includeCompleted)
        {
            lock (_sync) return _downloads.Where(d => includeCompleted || !d.Completed).ToList();
        }

        public AntDownloadEntry Get(string guid)
        {
            lock (_sync) return Find(guid);
        }

        AntDownloadEntry Find(string guid)
        {
            return _downloads.FirstOrDefault(d => d.Guid == guid);
        }

        /// <summary>Changes the given (non-null) fields of a download.</summary>
        public void UpdateDownload(string guid, UpdateDownloadInfo u)
        {
            var e = Get(guid);
            if (e == null) return;
            Action change = delegate
            {
                if (u.Url != null) e.Source = u.Url;
                if (u.DestFolder != null || u.DestFilename != null)
                {
                    var dest = Path.Combine(u.DestFolder ?? Path.GetDirectoryName(e.Destination), u.DestFilename ?? Path.GetFileName(e.Destination));
                    if (dest != e.Destination) MoveData(e, dest);
                }
                if (u.Username != null) e.Username = u.Username;
                if (u.Password != null) e.Password = u.Password;
                if (u.Md5 != null) e.MD5 = u.Md5;
                if (u.Referer != null) e.Referer = u.Referer;
                if (u.CategoryGuid != null) e.CategoryGuid = u.CategoryGuid;
                if (u.QueueGuid != null) e.QueueGuid = u.QueueGuid;
                if (u.MediaConversion != null) e.MediaConversion = u.MediaConversion;
                if (u.ChecksumAlgo != null) e.ChecksumAlgo = u.ChecksumAlgo.Value;
                if (u.Headers != null) e.Headers = new Dictionary<string, string>(u.Headers);
                if (u.MaxDownloadRate != null)
                {
                    e.MaxDownloadRateEnabled = u.MaxDownloadRate.Enabled;
                    e.MaxDownloadRateKbps = u.MaxDownloadRate.Rate;
                }
                if (u.Url != null && !e.Completed) e.Error = null;
            };
            // Limits, queue, category and checks apply to a running download as it goes; a new
            // address, file, login or header needs new connections.
            if (u.Url != null || u.DestFolder != null || u.DestFilename != null || u.Username != null
                || u.Password != null || u.Referer != null || u.Headers != null) WhileStopped(guid, change);
            else lock (_sync) change();
            Changed();
        }

        static void MoveData(AntDownloadEntry e, string dest)
        {
            var part = AntDownloadProcess.PartPath(e);
            var source = e.Completed ? e.Destination : part;
            e.Destination = dest;
            if (!File.Exists(source)) return;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(dest)));
            File.Move(source, e.Completed ? dest : AntDownloadProcess.PartPath(e));
        }

        /// <summary>Pauses (true), resumes (false) or flips (null) a download.</summary>
        public void TogglePause(string guid, bool? pause = null)
        {
            var e = Get(guid);
            if (e == null || e.Completed) return;
            bool p = pause ?? !e.Paused;
            e.Paused = p;
            if (p) WhileStopped(guid, delegate { });
            else e.Error = null;
            Changed();
        }

        public void PauseTask(string guid) { TogglePause(guid, true); }
        public void ResumeTask(string guid) { TogglePause(guid, false); }
        public void RestartTask(string guid) { Restart(guid); }
        public void DeleteTask(string guid) { Delete(guid, false); }

        /// <summary>Downloads the file again from the start.</summary>
        public void Restart(string guid)
        {
            var e = Get(guid);
            if (e == null) return;
            WhileStopped(guid, delegate
            {
                DeleteFile(AntDownloadProcess.PartPath(e), 0);
                e.Chunks = new List<AntDownloadEntry.Chunk>();
                e.BytesDone = 0;
                e.Completed = false;
                e.Verified = false;
                e.Error = null;
                e.Paused = false;
                e.SetRetryCount(e.GetRetryCount() + 1);
            });
            Changed();
        }

        /// <summary>Runs the media conversion of a finished download again.</summary>
        public void RerunConvert(string guid)
        {
            var e = Get(guid);
            if (e == null || !e.Completed || MediaConversionHook == null) return;
            try { MediaConversionHook(e); }
            catch (Exception ex) { e.Error = ex.Message; }
            Changed();
        }

        public void MoveTop(string guid) { Move(guid, true); }

        public void MoveBottom(string guid) { Move(guid, false); }

        void Move(string guid, bool top)
        {
            lock (_sync)
            {
                var e = Find(guid);
                if (e == null) return;
                _downloads.Remove(e);
                if (top) _downloads.Insert(0, e);
                else _downloads.Add(e);
            }
            Changed();
        }

        public void Delete(string guid, bool deleteData)
        {
            Delete(new List<string> { guid }, deleteData);
        }

        /// <summary>Removes downloads from the list; with deleteData their files go too (shredded when ShredPasses is set).</summary>
        public void Delete(List<string> guids, bool deleteData)
        {
            foreach (var guid in guids)
            {
                AntDownloadEntry e = null;
                WhileStopped(guid, delegate
                {
                    lock (_sync)
                    {
                        e = Find(guid);
                        if (e != null) _downloads.Remove(e);
                    }
                });
                if (e == null) continue;
                DeleteFile(AntDownloadProcess.PartPath(e), 0);
                if (deleteData) DeleteFile(e.Destination, ShredPasses);
            }
            Changed();
        }

        public void DeleteAll(bool deleteData)
        {
            Delete(List(true).Select(d => d.Guid).ToList(), deleteData);
        }

        public void DeleteAllCompleted(bool deleteData)
        {
            Delete(List(true).Where(d => d.Completed).Select(d => d.Guid).ToList(), deleteData);
        }

        static void DeleteFile(string path, int passes)
        {
            try
            {
                if (!File.Exists(path)) return;
                if (passes > 0) new NinjaFileShredder { DeleteOnComplete = true }.Shred(path, passes);
                else File.Delete(path);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>Shows the file in Explorer (its folder when the file is not there yet).</summary>
        public void OpenLocation(string guid)
        {
            var e = Get(guid);
            if (e == null) return;
            try
            {
                if (File.Exists(e.Destination)) Process.Start("explorer.exe", "/select,\"" + e.Destination + "\"");
                else Process.Start("explorer.exe", "\"" + Path.GetDirectoryName(e.Destination) + "\"");
            }
            catch (Exception)
            {
            }
        }

        /// <summary>Opens a finished file with its program; elevated asks to run it as administrator.</summary>
        public void Execute(string guid, bool elevated)
        {
            var e = Get(guid);
            if (e == null || !File.Exists(e.Destination)) return;
            try
            {
                Process.Start(new ProcessStartInfo(e.Destination) { UseShellExecute = true, Verb = elevated ? "runas" : string.Empty });
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Brings the summary window's data up to date: one row per running download, their count
        /// and the newest total rate first in the chart's history. Call it on the UI thread.
        /// </summary>
        public void UpdateSummary(AntDownloadSummaryData summary)
        {
            var active = List(false).Where(d => d.IsDownloading).ToList();
            foreach (var row in summary.DataList.Where(r => !active.Any(d => d.Guid == r.Guid)).ToList()) summary.DataList.Remove(row);
            foreach (var d in active)
            {
                var row = summary.DataList.FirstOrDefault(r => r.Guid == d.Guid);
                if (row == null) summary.DataList.Add(row = new AntDownloadSummaryEntry { Guid = d.Guid });
                row.Filename = Path.GetFileName(d.Destination);
                row.ConvertTo = d.MediaConversion == null || d.MediaConversion.Type == AntMediaConversionType.None
                    ? string.Empty : Path.ChangeExtension(row.Filename, "." + d.MediaConversion.Type);
                row.ProgressComplete = d.PercentComplete;
                row.DownloadRate = Misc.FormatSize(d.DownloadRate, true);
                row.Paused = d.Paused;
            }
            summary.DownloadCount = active.Count;
            var rates = new List<double>(summary.DownloadRate);
            rates.Insert(0, active.Sum(d => d.DownloadRate));
            while (rates.Count > 500) rates.RemoveAt(rates.Count - 1);
            summary.DownloadRate = rates;
        }

        #endregion

        #region queues

        /// <summary>The main queue (empty Guid) first, then the user's queues.</summary>
        public IEnumerable<AntQueueInfo> ListQueues()
        {
            lock (_sync) return _queues.ToList();
        }

        public AntQueueInfo GetQueue(string guid)
        {
            lock (_sync) return _queues.FirstOrDefault(q => q.Guid == (guid ?? string.Empty));
        }

        /// <summary>A queue with a null Guid is added; otherwise the queue with its Guid is replaced.</summary>
        public void AddUpdateQueue(AntQueueInfo info)
        {
            lock (_sync)
            {
                if (info.Guid == null)
                {
                    info.Guid = System.Guid.NewGuid().ToString();
                    info.Running = info.StartAtStartup;
                    _queues.Add(info);
                }
                else
                {
                    int i = _queues.FindIndex(q => q.Guid == info.Guid);
                    if (i < 0)
                    {
                        _queues.Add(info);
                        info.Running = info.StartAtStartup;
                    }
                    else
                    {
                        info.Running = _queues[i].Running;
                        info.HadWork = _queues[i].HadWork;
                        _queues[i] = info;
                    }
                }
            }
            Changed();
        }

        /// <summary>Removes a queue; its downloads move to the main queue.</summary>
        public void DeleteQueue(string guid)
        {
            if (string.IsNullOrEmpty(guid)) return;
            lock (_sync)
            {
                _queues.RemoveAll(q => q.Guid == guid);
                foreach (var d in _downloads.Where(d => d.QueueGuid == guid)) d.QueueGuid = string.Empty;
            }
            Changed();
        }

        public void StartQueue(string guid)
        {
            var q = GetQueue(guid);
            if (q == null) return;
            q.Running = true;
            Pump();
        }

        /// <summary>Stops a queue and the downloads of it that run; they go on when it starts again.</summary>
        public void StopQueue(string guid)
        {
            var q = GetQueue(guid);
            if (q == null) return;
            q.Running = false;
            foreach (var d in List(false).Where(d => (d.QueueGuid ?? string.Empty) == q.Guid)) StopProcess(d.Guid);
            Changed();
        }

        #endregion

        #region runner

        void Tick()
        {
            try
            {
                // In UTC, as the schedule screen (AntScheduleSettings) puts its dates and times.
                var now = DateTime.UtcNow;
                var from = _lastTick;
                _lastTick = now;
                foreach (var q in ListQueues())
                {
                    if (q.StopDue(from, now)) StopQueue(q.Guid);
                    else if (q.StartDue(from, now)) q.Running = true;
                }
                Pump();
                bool active;
                lock (_sync) active = _running.Count > 0;
                if (active && DateTime.UtcNow - _lastSave > TimeSpan.FromSeconds(5)) Save();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>Starts waiting downloads of running queues, in list order, up to MaxDownloads.</summary>
        public void Pump()
        {
            var finished = new List<AntQueueInfo>();
            lock (_sync)
            {
                if (_disposed) return;
                foreach (var e in _downloads)
                {
                    if (_running.Count >= MaxDownloads) break;
                    if (e.Completed || e.Paused || e.Error != null || _running.ContainsKey(e.Guid) || _held.Contains(e.Guid)) continue;
                    var q = _queues.FirstOrDefault(x => x.Guid == (e.QueueGuid ?? string.Empty)) ?? _queues[0];
                    if (!q.Running) continue;
                    var p = new AntDownloadProcess(this, e);
                    _running[e.Guid] = p;
                    p.Start();
                }
                foreach (var q in _queues.Where(q => q.HadWork))
                {
                    bool waiting = _downloads.Any(d => (d.QueueGuid ?? string.Empty) == q.Guid
                        && (_running.ContainsKey(d.Guid) || (!d.Completed && !d.Paused && d.Error == null)));
                    if (waiting) continue;
                    q.HadWork = false;
                    finished.Add(q);
                }
            }
            foreach (var q in finished) QueueFinished(q);
        }

        /// <summary>Runs the queue's file, then asks for exit or shutdown as the queue says.</summary>
        void QueueFinished(AntQueueInfo q)
        {
            Raise(OnQueueFinished, new QueueEventArgs { Queue = q });
            if (q.RunFileWhenFinished && !string.IsNullOrEmpty(q.RunFile))
            {
                try { Process.Start(new ProcessStartInfo(q.RunFile) { UseShellExecute = true }); }
                catch (Exception) { }
            }
            if (q.ShutdownWhenFinished)
                Raise(OnShutdownRequested, new ShutdownRequestEventArgs { Queue = q, ShutdownType = q.ShutdownType, Force = q.ForceProcesses });
            else if (q.CloseDNWhenFinished)
                Raise(OnExitRequested, new QueueEventArgs { Queue = q });
        }

        /// <summary>Called by a download's worker when it has stopped, finished or failed.</summary>
        internal void ProcessEnded(AntDownloadProcess p)
        {
            var e = p.Entry;
            lock (_sync)
            {
                _running.Remove(e.Guid);
                var q = _queues.FirstOrDefault(x => x.Guid == (e.QueueGuid ?? string.Empty));
                if (q != null && (e.Completed || e.Error != null)) q.HadWork = true;
            }
            if (e.Completed && MediaConversionHook != null)
            {
                // The download's own conversion, and the combine of a download waiting for this one.
                List<AntDownloadEntry> media;
                lock (_sync)
                    media = _downloads.Where(d => d == e && (d.MediaConversion != null && d.MediaConversion.Type != AntMediaConversionType.None || d.Combine != null)
                        || d != e && d.Completed && d.Combine != null && d.CombineItems != null && d.CombineItems.Contains(e.Guid)).ToList();
                foreach (var d in media)
                {
                    try { MediaConversionHook(d); }
                    catch (Exception ex) { d.Error = ex.Message; }
                }
            }
            if (e.Completed && !e.Verified && !string.IsNullOrEmpty(e.MD5))
            {
                // A mismatch restarts the download as often as the settings allow, or asks.
                var cfg = AntSingleton<AntConfigManager>.Instance;
                if (cfg.GetChecksumFailOption() == ChecksumFailOptionsEnum.Restart && e.GetRetryCount() < cfg.GetMaxChecksumFailRestarts())
                {
                    Restart(e.Guid);
                    return;
                }
                if (cfg.GetChecksumFailOption() == ChecksumFailOptionsEnum.Ask)
                    Raise(OnChecksumFailed, new DownloadEventArgs { Guid = e.Guid, Entry = e });
            }
            // A finished download leaves the list when the settings say so, unless a combine waits for it.
            if (e.Completed && e.Error == null && AntSingleton<AntConfigManager>.Instance.GetAutoRemoveCompletedDownloads())
                lock (_sync)
                    if (e.Combine == null && !_downloads.Any(d => d.CombineItems != null && d.CombineItems.Contains(e.Guid))) _downloads.Remove(e);
            Save();
            if (e.Error != null) Raise(OnDownloadError, new DownloadEventArgs { Guid = e.Guid, Entry = e });
            else if (e.Completed) Raise(OnDownloadCompleted, new DownloadEventArgs { Guid = e.Guid, Entry = e });
            Raise(OnListUpdated, EventArgs.Empty);
            Pump();
        }

        internal void RaiseProgress(AntDownloadEntry e)
        {
            Raise(OnProgress, new DownloadEventArgs { Guid = e.Guid, Entry = e });
        }

        /// <summary>Keeps a download to its queue's limit and the global limit.</summary>
        internal void Throttle(AntDownloadEntry e, int bytes)
        {
            var g = GlobalMaxDownloadRate;
            if (g != null && g.Enabled && g.Rate > 0) BandwidthThrottle.DelayDownloadTime(ref _globalLog, _globalLock, bytes, g.Rate);
            var q = GetQueue(e.QueueGuid);
            if (q == null || q.MaxDownloadRate == null || !q.MaxDownloadRate.Enabled || q.MaxDownloadRate.Rate <= 0) return;
            BandwidthThrottle.DelayDownloadTime(ref q.SpeedLog, q, bytes, q.MaxDownloadRate.Rate);
        }

        /// <summary>Stops the download and keeps the runner from starting it until the change is made.</summary>
        void WhileStopped(string guid, Action change)
        {
            lock (_sync) _held.Add(guid);
            try
            {
                StopProcess(guid);
                lock (_sync) change();
            }
            finally
            {
                lock (_sync) _held.Remove(guid);
            }
        }

        bool StopProcess(string guid)
        {
            AntDownloadProcess p;
            lock (_sync)
                if (!_running.TryGetValue(guid, out p)) return false;
            p.Stop();
            return true;
        }

        #endregion

        #region storage

        void Load()
        {
            SavedState s = null;
            try
            {
                if (File.Exists(_file)) s = JsonConvert.DeserializeObject<SavedState>(File.ReadAllText(_file));
            }
            catch (Exception)
            {
            }
            if (s != null && s.Downloads != null) _downloads.AddRange(s.Downloads.Where(d => d != null && d.Guid != null));
            if (s != null && s.Queues != null) _queues.AddRange(s.Queues.Where(q => q != null && q.Guid != null));
            if (!_queues.Any(q => q.Guid == string.Empty))
                _queues.Insert(0, new AntQueueInfo { Guid = string.Empty, Name = "Main", StartAtStartup = true, MaxDownloadRate = new AntMaxDownloadRate() });
            foreach (var q in _queues) q.Running = q.StartAtStartup;
        }

        public void Save()
        {
            string json;
            lock (_sync)
            {
                json = JsonConvert.SerializeObject(new SavedState { Downloads = _downloads, Queues = _queues }, Formatting.Indented);
                _lastSave = DateTime.UtcNow;
            }
            lock (_file)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(_file));
                File.WriteAllText(_file + ".tmp", json);
                if (File.Exists(_file)) File.Delete(_file);
                File.Move(_file + ".tmp", _file);
            }
        }

        void Changed()
        {
            Save();
            Raise(OnListUpdated, EventArgs.Empty);
            Pump();
        }

        void Raise<T>(EventHandler<T> handler, T args) where T : EventArgs
        {
            if (handler != null) handler(this, args);
        }

        void Raise(EventHandler handler, EventArgs args)
        {
            if (handler != null) handler(this, args);
        }

        /// <summary>Stops the runner and every download, and saves the list.</summary>
        public void Dispose()
        {
            lock (_sync) _disposed = true;
            _timer.Dispose();
            List<string> running;
            lock (_sync) running = _running.Keys.ToList();
            foreach (var guid in running) StopProcess(guid);
            Save();
        }

        #endregion
    }
}
