using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using lanlevex;
using ant.download.BO.enums;

namespace ant.download.api
{
    /// <summary>
    /// What the check of a URL found out before the download is added.
    /// </summary>
    public class AntDownloadStub
    {
        public enum AntDownloadHeaderStatus { OK, HttpError, ConnectionFailed, Unknown }

        public class StubInfo
        {
            /// <summary>The URL the request ended at, after redirects.</summary>
            public string FinalLocation { get; set; }
            /// <summary>The URL to download from.</summary>
            public string Location { get; set; }
            public string CookieHeader { get; set; }
            public string ContentDispositionFilename { get; set; }
            public bool CanResume { get; set; }
            public long LengthBytes { get; set; }
            public string ContentType { get; set; }
            public DateTime? LastModified { get; set; }
            public string Referer { get; set; }
        }

        public AntDownloadHeaderStatus Status { get; set; }
        public string ErrorText { get; set; }
        public HttpStatusCode? HttpStatus { get; set; }
        public StubInfo Info { get; set; }
    }

    public static class AntDownloadInfo
    {
        public class GetInfoAsyncEventArgs : EventArgs
        {
            public bool Cancelled { get; set; }
        }

        /// <summary>Longest wait for the server's answer.</summary>
        public static int TimeoutMilliseconds = 30000;

        /// <summary>
        /// Asks the server for the URL and returns the answer's details without reading the body.
        /// Runs on the calling thread; the callback is polled while waiting and a Cancelled answer
        /// gives null.
        /// </summary>
        public static AntDownloadStub GetInfoAsync(string url, string username, string password, string referer,
            Dictionary<string, string> headers, EventHandler<GetInfoAsyncEventArgs> callback)
        {
            var http = new AntHTTP();
            try
            {
                http.SetUserName(username);
                http.SetPassword(password);
                http.SetReferer(referer);
                http.SetUserAgent(AntDownloadManager.DefaultUserAgent);
                if (headers != null)
                    foreach (var h in headers)
                        if (!WebHeaderCollection.IsRestricted(h.Key)) http.AddHeader(h.Key, h.Value);
                http.StartDownload(url);

                var args = new GetInfoAsyncEventArgs();
                var until = DateTime.UtcNow.AddMilliseconds(TimeoutMilliseconds);
                while (!http.IsResponseReceived())
                {
                    if (callback != null) callback(http, args);
                    if (args.Cancelled) return null;
                    if (DateTime.UtcNow > until)
                        return new AntDownloadStub { Status = AntDownloadStub.AntDownloadHeaderStatus.ConnectionFailed, ErrorText = "Timed out", Info = new AntDownloadStub.StubInfo { Location = url } };
                    Thread.Sleep(20);
                }
                return ToStub(url, referer, http.Info);
            }
            finally
            {
                http.Dispose();
            }
        }

        static AntDownloadStub ToStub(string url, string referer, AntHTTP.DownloadInfo info)
        {
            var stub = new AntDownloadStub { Info = new AntDownloadStub.StubInfo { Location = url, Referer = referer } };
            if (info == null)
            {
                stub.Status = AntDownloadStub.AntDownloadHeaderStatus.Unknown;
                stub.ErrorText = "No answer";
                return stub;
            }
            stub.HttpStatus = info.GetHttpStatusCode();
            switch (info.GetError())
            {
                case AntHTTP.DownloadInfo.ErrorKind.OK:
                    stub.Status = AntDownloadStub.AntDownloadHeaderStatus.OK;
                    break;
                case AntHTTP.DownloadInfo.ErrorKind.HTTP:
                    stub.Status = AntDownloadStub.AntDownloadHeaderStatus.HttpError;
                    break;
                case AntHTTP.DownloadInfo.ErrorKind.CONNECTION_FAILED:
                    stub.Status = AntDownloadStub.AntDownloadHeaderStatus.ConnectionFailed;
                    break;
                default:
                    stub.Status = AntDownloadStub.AntDownloadHeaderStatus.Unknown;
                    break;
            }
            stub.ErrorText = stub.HttpStatus != null && stub.Status != AntDownloadStub.AntDownloadHeaderStatus.OK
                ? string.Format("HTTP {0}: {1}", (int)stub.HttpStatus, info.GetErrorMessage())
                : info.GetErrorMessage() ?? string.Empty;
            if (stub.Status != AntDownloadStub.AntDownloadHeaderStatus.OK) return stub;

            stub.Info.FinalLocation = info.Location;
            if (!string.IsNullOrEmpty(info.Location)) stub.Info.Location = info.Location;
            stub.Info.LengthBytes = info.GetSize();
            // A server that names no length cannot be split into ranges.
            stub.Info.CanResume = info.IsServesSegments() && info.GetSize() > 0;
            stub.Info.ContentDispositionFilename = info.GetFileName();
            stub.Info.ContentType = info.GetContentType();
            stub.Info.LastModified = info.GetLastModified();
            var cookies = info.GetCookies();
            if (cookies != null && cookies.Count > 0)
                stub.Info.CookieHeader = string.Join("; ", cookies.Select(c => c.Name + "=" + c.Value));
            return stub;
        }
    }

    /// <summary>A new download as the add panel hands it to AntDownloadManager.AddDownload.</summary>
    public class AntNewDownloadInfo
    {
        public string Url { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string Md5 { get; set; }
        public string Referer { get; set; }
        public string DestFolder { get; set; }
        public string DestFilename { get; set; }
        public bool InsertAtTop { get; set; }
        public bool CanResume { get; set; }
        public long Length { get; set; }
        public Dictionary<string, string> Headers { get; set; }
        public string QueueGuid { get; set; }
        public string CategoryGuid { get; set; }
        public AntDownloadProcess.AntMediaConversionInfo MediaConversion { get; set; }
        public bool Paused { get; set; }
        public AntMaxDownloadRate MaxDownloadRate { get; set; }
        public bool IsMedia { get; set; }
        public ChecksumAlgoEnum ChecksumAlgo { get; set; }
    }

    /// <summary>The result of a probe: the URL check's details.</summary>
    public class DownloadRecord
    {
        public AntDownloadStub.StubInfo Info { get; set; }
        public AntDownloadStub Stub { get; set; }
    }

    public static class Downloader
    {
        /// <summary>Progress of a probe.</summary>
        public class ProgressEventArgs : EventArgs
        {
            public bool Cancelled { get; set; }
        }

        /// <summary>Checks a URL (see AntDownloadInfo.GetInfoAsync); progress is called while waiting and may cancel.</summary>
        public static DownloadRecord GetInfo(string url, string username, string password, string referer,
            Dictionary<string, string> headers, EventHandler<ProgressEventArgs> progress)
        {
            var stub = AntDownloadInfo.GetInfoAsync(url, username, password, referer, headers, delegate(object s, AntDownloadInfo.GetInfoAsyncEventArgs a)
            {
                if (progress == null) return;
                var args = new ProgressEventArgs();
                progress(s, args);
                a.Cancelled = args.Cancelled;
            });
            if (stub == null) return null;
            return new DownloadRecord { Stub = stub, Info = stub.Info };
        }
    }

    /// <summary>A download added by the media window, Java style.</summary>
    public class DownloadRequest
    {
        string url, filename, originalFilename, title, saveLocation;
        bool incremental, useTemp;
        long length;
        AntDownloadProcess.CombineConfig combine;

        public void setUrl(string v) { url = v; }
        public string getUrl() { return url; }
        public void setFilename(string v) { filename = v; }
        public string getFilename() { return filename; }
        public void setOriginalFilename(string v) { originalFilename = v; }
        public void setIncremental(bool v) { incremental = v; }
        public bool getIncremental() { return incremental; }
        public void setUseTemp(bool v) { useTemp = v; }
        public void setCombineConfig(AntDownloadProcess.CombineConfig v) { combine = v; }
        public AntDownloadProcess.CombineConfig getCombineConfig() { return combine; }
        public void setTitle(string v) { title = v; }
        public void setLength(long v) { length = v; }
        public long getLength() { return length; }
        public void setSaveLocation(string v) { saveLocation = v; }
        public string getSaveLocation() { return saveLocation; }
    }
}
