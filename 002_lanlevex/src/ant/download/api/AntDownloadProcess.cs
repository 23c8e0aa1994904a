using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using lanlevex;
using lanlevex.api;

namespace ant.download.api
{
    /// <summary>Media format a finished download is converted or combined to.</summary>
    public enum MediaFormat { None, MP3, WMA, Combine, Audio }

    /// <summary>Conversion picked in the add panel ("convertTo:mp3").</summary>
    public enum AntMediaConversionType { None, mp3, wma }

    /// <summary>
    /// Runs one download: the file is fetched over HTTP with AntHTTP, in parallel byte ranges when
    /// the server serves them, into Destination + ".part"; the part file is renamed and its
    /// checksum checked at the end. Stop keeps the chunk state so a later start resumes.
    /// </summary>
    public sealed class AntDownloadProcess
    {
        /// <summary>Session details of a download (cookies handed over by the browser).</summary>
        public sealed class SessionInfo
        {
            public string Cookies { get; set; }
        }

        /// <summary>Proxy for a download.</summary>
        public sealed class ProxySettings
        {
            public string Address { get; set; }
            public int Port { get; set; }
            public string Username { get; set; }
            public string Password { get; set; }
        }

        /// <summary>How often and how soon a failed connection is tried again.</summary>
        public sealed class RetryPolicy
        {
            public int MaxRetries { get; set; }
            public int DelayMilliseconds { get; set; }
        }

        public class CombineConfig
        {
            public bool DeleteOriginalFiles { get; set; }
            public MediaFormat Type { get; set; }
        }

        public class AntMediaConversionInfo
        {
            public AntMediaConversionType Type { get; set; }
            public bool DeleteOriginalFiles { get; set; }
        }

        /// <summary>Ranges are not split below this size.</summary>
        public const long MinChunkSize = 64 * 1024;

        static readonly object checksumLock = new object();

        readonly AntDownloadManager _manager;
        readonly AntDownloadEntry _entry;
        readonly List<AntHTTP> _connections = new List<AntHTTP>();
        readonly object _fileLock = new object();
        readonly object _speedLock = new object();
        ConnectionSpeedLog _speedLog = new ConnectionSpeedLog();
        volatile bool _stop;
        Thread _thread;
        FileStream _file;
        string _error;
        bool _fatal, _rangeRefused;
        DateTime? _lastModified;

        public AntDownloadProcess(AntDownloadManager manager, AntDownloadEntry entry)
        {
            _manager = manager;
            _entry = entry;
        }

        public AntDownloadEntry Entry { get { return _entry; } }

        public bool IsRunning { get { return _thread != null && _thread.IsAlive; } }

        public static string PartPath(AntDownloadEntry entry)
        {
            return entry.Destination + ".part";
        }

        public void Start()
        {
            _entry.SetIsActive(true);
            _entry.Error = null;
            _thread = new Thread(Run) { IsBackground = true, Name = "download " + _entry.Guid };
            _thread.Start();
        }

        /// <summary>Closes every connection and waits for the worker; the chunks stay for a resume.</summary>
        public void Stop()
        {
            _stop = true;
            lock (_connections)
            {
                foreach (var c in _connections) c.Dispose();
            }
            if (_thread != null && _thread != Thread.CurrentThread) _thread.Join(10000);
        }

        void Run()
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_entry.Destination)));
                var chunks = Plan();
                _file = new FileStream(PartPath(_entry), FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite);
                if (AntSingleton<AntConfigManager>.Instance.GetHideNonCompletedDownloadFiles())
                    File.SetAttributes(PartPath(_entry), File.GetAttributes(PartPath(_entry)) | FileAttributes.Hidden);
                if (chunks.Count == 1 && chunks[0].End < 0) _file.SetLength(0);

                var workers = chunks.Where(c => c.End < 0 || c.Done < c.Length)
                    .Select(c => new Thread(() => Fetch(c)) { IsBackground = true }).ToList();
                workers.ForEach(w => w.Start());
                while (workers.Any(w => w.IsAlive))
                {
                    Thread.Sleep(200);
                    UpdateProgress(chunks);
                }
                UpdateProgress(chunks);
                _file.Dispose();
                _file = null;

                if (_stop) return;
                if (_rangeRefused)
                {
                    // The server names ranges but sends the whole file: the next start uses one
                    // connection for all of it.
                    _entry.CanResume = false;
                    _entry.Chunks = new List<AntDownloadEntry.Chunk>();
                    return;
                }
                if (_error == null && chunks.Any(c => c.End >= 0 && c.Done < c.Length)) _error = "Download incomplete";
                if (_error != null)
                {
                    _entry.Error = _error;
                    return;
                }
                Finish(chunks);
            }
            catch (Exception ex)
            {
                _entry.Error = ex.Message;
            }
            finally
            {
                if (_file != null) _file.Dispose();
                _entry.SetIsActive(false);
                _entry.DownloadRate = 0;
                _manager.ProcessEnded(this);
            }
        }

        /// <summary>
        /// Splits the file into up to MaxConnections ranges when its length is known and the
        /// server serves ranges; otherwise one connection fetches it whole, from the start.
        /// </summary>
        List<AntDownloadEntry.Chunk> Plan()
        {
            var chunks = _entry.Chunks;
            bool ranged = _entry.CanResume && _entry.Length > 0;
            if (ranged && chunks.Count > 0 && chunks.All(c => c.End >= 0) && chunks.Max(c => c.End) == _entry.Length - 1)
            {
                // Without the part file the bytes counted as done are gone.
                if (!File.Exists(PartPath(_entry))) chunks.ForEach(c => c.Done = 0);
                return chunks;
            }

            chunks = new List<AntDownloadEntry.Chunk>();
            if (!ranged)
            {
                chunks.Add(new AntDownloadEntry.Chunk { Start = 0, End = -1 });
            }
            else
            {
                long len = _entry.Length;
                int n = (int)Math.Max(1, Math.Min(_manager.MaxConnections, len / MinChunkSize));
                long size = len / n;
                for (int i = 0; i < n; i++)
                    chunks.Add(new AntDownloadEntry.Chunk { Start = i * size, End = i == n - 1 ? len - 1 : (i + 1) * size - 1 });
            }
            _entry.Chunks = chunks;
            return chunks;
        }

        void Fetch(AntDownloadEntry.Chunk chunk)
        {
            var policy = _entry.GetRetryPolicy() ?? new RetryPolicy { MaxRetries = 2, DelayMilliseconds = 500 };
            for (int attempt = 0; !_stop && !_fatal; attempt++)
            {
                string failure = FetchOnce(chunk);
                if (failure == null || _stop) return;
                if (_fatal || attempt >= policy.MaxRetries)
                {
                    _error = _error ?? failure;
                    _fatal = true;
                    return;
                }
                Thread.Sleep(policy.DelayMilliseconds);
            }
        }

        /// <summary>One request for the rest of the chunk. Returns null when it is done or stopped.</summary>
        string FetchOnce(AntDownloadEntry.Chunk chunk)
        {
            var http = new AntHTTP();
            http.SetUserName(_entry.Username);
            http.SetPassword(_entry.Password);
            http.SetReferer(_entry.Referer);
            http.SetUserAgent(_manager.UserAgent);
            if (_entry.Headers != null)
                foreach (var h in _entry.Headers)
                    if (!WebHeaderCollection.IsRestricted(h.Key)) http.AddHeader(h.Key, h.Value);

            long from = chunk.Start + chunk.Done;
            if (chunk.End >= 0)
            {
                http.SetRangeStart(from);
                http.SetRangeEnd(chunk.End);
            }
            else
            {
                chunk.Done = 0;
            }

            var evt = new AutoResetEvent(false);
            http.SetCompletedEvent(evt);
            lock (_connections) _connections.Add(http);
            try
            {
                http.StartDownload(_entry.Source);
                // The wait for the answer is the connection timeout of the settings (NetworkTimeouts).
                var until = DateTime.UtcNow.AddMilliseconds(NetworkTimeouts.ConnectionTimeout > 0 ? NetworkTimeouts.ConnectionTimeout : _manager.TimeoutMilliseconds);
                while (!http.IsResponseReceived() && !_stop && DateTime.UtcNow < until) Thread.Sleep(10);
                if (_stop) return null;

                var info = http.Info;
                if (info == null) return "No response from server";
                if (info.GetError() != AntHTTP.DownloadInfo.ErrorKind.OK)
                {
                    // An HTTP error answer (404, 403 ...) will not change on a retry.
                    if (info.GetError() == AntHTTP.DownloadInfo.ErrorKind.HTTP) _fatal = true;
                    return info.GetHttpStatusCode() != null
                        ? string.Format("HTTP {0} ({1})", (int)info.GetHttpStatusCode(), info.GetErrorMessage())
                        : info.GetErrorMessage();
                }
                if (chunk.End >= 0 && from > 0 && info.GetHttpStatusCode() != HttpStatusCode.PartialContent)
                {
                    _fatal = _rangeRefused = true;
                    return "The server did not send the requested range";
                }
                _lastModified = info.GetLastModified();

                chunk.State = AntDownloadEntry.ChunkState.Downloading;
                while (!_stop)
                {
                    http.BeginReading();
                    var readUntil = DateTime.UtcNow.AddMilliseconds(_manager.TimeoutMilliseconds);
                    while (!evt.WaitOne(50))
                    {
                        if (_stop) return null;
                        if (DateTime.UtcNow > readUntil) return "Timed out reading data";
                    }
                    var data = http.GetData() ?? new byte[0];
                    if (data.Length > 0)
                    {
                        lock (_fileLock)
                        {
                            if (_file == null) return null;
                            _file.Position = chunk.Start + chunk.Done;
                            _file.Write(data, 0, data.Length);
                        }
                        chunk.Done += data.Length;
                        http.RecordProgress(data.Length);
                        lock (_connections) _rate[chunk] = http.DownloadRate;
                        Throttle(data.Length);
                    }
                    if (http.IsEndOfStream()) break;
                }
                if (_stop) return null;
                if (http.IsCancelled() || chunk.End >= 0 && chunk.Done < chunk.Length) return "Connection closed early";
                chunk.State = AntDownloadEntry.ChunkState.Downloaded;
                chunk.PercentComplete = 100;
                return null;
            }
            finally
            {
                lock (_connections) { _connections.Remove(http); _rate.Remove(chunk); }
                http.Dispose();
            }
        }

        readonly Dictionary<AntDownloadEntry.Chunk, double> _rate = new Dictionary<AntDownloadEntry.Chunk, double>();

        /// <summary>Keeps to the download's own limit, its queue's limit and the global limit.</summary>
        void Throttle(int bytes)
        {
            if (_entry.MaxDownloadRateEnabled && _entry.MaxDownloadRateKbps > 0)
                BandwidthThrottle.DelayDownloadTime(ref _speedLog, _speedLock, bytes, _entry.MaxDownloadRateKbps);
            _manager.Throttle(_entry, bytes);
        }

        void UpdateProgress(List<AntDownloadEntry.Chunk> chunks)
        {
            foreach (var c in chunks)
                if (c.Length > 0) c.PercentComplete = 100.0 * c.Done / c.Length;
            _entry.BytesDone = chunks.Sum(c => c.Done);
            double rate;
            lock (_connections) rate = _rate.Values.Sum();
            _entry.DownloadRate = rate;
            var samples = _entry.GetRateSamples();
            lock (samples)
            {
                samples.Add(new AntDownloadEntry.RateSample { DownloadRate = rate });
                while (samples.Count > 500) samples.RemoveAt(0);
            }
            _entry.ETA = rate > 0 && _entry.Length > 0 ? TimeSpan.FromSeconds((_entry.Length - _entry.BytesDone) / rate) : TimeSpan.Zero;
            _manager.RaiseProgress(_entry);
        }

        void Finish(List<AntDownloadEntry.Chunk> chunks)
        {
            if (chunks.Count == 1 && chunks[0].End < 0) _entry.Length = chunks[0].Done;
            if (File.Exists(_entry.Destination)) File.Delete(_entry.Destination);
            File.Move(PartPath(_entry), _entry.Destination);
            File.SetAttributes(_entry.Destination, File.GetAttributes(_entry.Destination) & ~FileAttributes.Hidden);
            var cfg = AntSingleton<AntConfigManager>.Instance;
            if (cfg.GetUseLastModifiedDate() && _lastModified != null) File.SetLastWriteTime(_entry.Destination, _lastModified.Value);
            _entry.Completed = true;

            if (!string.IsNullOrEmpty(_entry.MD5))
            {
                string sum;
                // The hash objects of FileChecksumAlgo are shared, so one file is hashed at a time.
                lock (checksumLock) sum = FileChecksumAlgo.GetChecksum(_entry.Destination, _entry.ChecksumAlgo);
                _entry.Verified = string.Equals(sum, _entry.MD5.Trim(), StringComparison.OrdinalIgnoreCase);
                if (!_entry.Verified) _entry.Error = string.Format("Checksum mismatch: expected {0}, got {1}", _entry.MD5.Trim(), sum);
            }
            // The virus scanner of the settings is started on the file, after its parameters.
            if (_entry.Error == null && !string.IsNullOrEmpty(cfg.GetVirusScannerProgram()))
            {
                try { System.Diagnostics.Process.Start(cfg.GetVirusScannerProgram(), (cfg.GetVirusScannerParams() + " \"" + _entry.Destination + "\"").Trim()); }
                catch (Exception) { }
            }
        }
    }
}
