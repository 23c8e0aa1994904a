/*
 * Holds the state of one download as a mutable record: request inputs such as the source URL,
 * referrer, cookies, user agent, proxy and retry settings, plus progress counters, status flags
 * and error text. The constructor gives every entry empty chunk and rate-sample lists and MD5 as
 * the checksum algorithm, so those members can be used before any setter runs. Filename and
 * PercentComplete are read-only and are worked out from stored fields on each read. The nested
 * types describe chunk progress and speed samples.
 */
using System;
using System.IO;
using System.Net;
using System.Collections.Generic;
using ant.download.BO.enums;

namespace ant.download.api
{
    public sealed partial class AntDownloadEntry {
        ///<summary>Enumeration for chunk download states.</summary>
        public enum ChunkState {
            /// <summary>
            /// The explicit numbers tie each state to a fixed integer, so any code that stores the
            /// numeric value still maps it to the same name if members are reordered.
            /// </summary>
            Pending = 0,

            Downloading = 1,

            Downloaded = 2
        }

        /// <summary>
        /// Goes through the setters rather than leaving the fields unset, so a new entry has
        /// non-null lists and a defined hash algorithm instead of nulls and the enum's zero value.
        /// </summary>
        public AntDownloadEntry() {
            SetRateSamples(new List<RateSample>());
            Chunks = new List<Chunk>();
            SetHashAlgorithm(ChecksumAlgoEnum.md5);
        }

        private AntDownloadProcess.SessionInfo sessionInfo;

        public AntDownloadProcess.SessionInfo GetSessionInfo() {
            return sessionInfo;
        }

        public void SetSessionInfo(AntDownloadProcess.SessionInfo value) {
            sessionInfo = value;
        }

        ///<summary>Http status code if the download process stopped due to http errors.</summary>
        private HttpStatusCode? httpStatus;

        /// <summary>
        /// Returns null until a status is stored, because a nullable field starts out empty.
        /// </summary>
        public HttpStatusCode? GetHttpStatus() {
            return httpStatus;
        }

        public void SetFtpStatus(HttpStatusCode? value) {
            httpStatus = value;
        }

        ///<summary>Ftp status code if the download process stopped due to ftp errors.</summary>
        private FtpStatusCode? ftpStatus;

        /// <summary>
        /// Null means no FTP status has been recorded; passing null to the setter clears it again.
        /// </summary>
        public FtpStatusCode? GetFtpStatus() {
            return ftpStatus;
        }

        public void SetFtpStatus(FtpStatusCode? value) {
            ftpStatus = value;
        }

        ///<summary>List of downloaded file chunks.</summary>
        private List<Chunk> chunks;

        /// <summary>
        /// Returns the list itself, so callers that add or remove through the getter change this
        /// entry's chunks directly; the setter also accepts null, which undoes the constructor's
        /// non-null guarantee.
        /// </summary>
        public List<Chunk> Chunks {
            get { return chunks; }
            set { chunks = value; }
        }

        ///<summary>List of download speeds used for time remaining calculations.</summary>
        private List<RateSample> rateSamples;

        /// <summary>
        /// Returns the live list, not a copy, so samples added by a caller become part of this
        /// entry's history.
        /// </summary>
        public List<RateSample> GetRateSamples() {
            return rateSamples;
        }

        public void SetRateSamples(List<RateSample> value) {
            rateSamples = value;
        }

        ///<summary>An overall speed of the download process.</summary>
        private double downloadRate;

        /// <summary>
        /// Starts at 0.0 and is only changed through the setter; nothing here recomputes it from
        /// the rate samples.
        /// </summary>
        public double DownloadRate {
            get { return downloadRate; }
            set { downloadRate = value; }
        }

        private string sourceUrl;

        public string GetSourceUrl() {
            return sourceUrl;
        }

        public void SetSourceUrl(string value) {
            sourceUrl = value;
        }

        ///<summary>File path to save the file to.</summary>
        private string targetPath;

        public string GetTargetPath() {
            return targetPath;
        }

        public void SetTargetPath(String value) {
            targetPath = value;
        }

        private bool isResumable;

        public bool GetIsResumable() {
            return isResumable;
        }

        public void SetIsResumable(bool value) {
            isResumable = value;
        }

        private bool isActive;

        public bool GetIsActive() {
            return isActive;
        }
        public void SetIsActive(bool value) {
            isActive = value;
        }

        ///<summary>Amount of bytes that have been received.</summary>
        private long bytesReceived;

        /// <summary>
        /// Read by PercentComplete; a value of 0 there makes the percentage 0 even when the total
        /// is known.
        /// </summary>
        public long GetBytesReceived() {
            return bytesReceived;
        }

        public void SetBytesReceived(long value) {
            bytesReceived = value;
        }

        ///<summary>File size of the remote file.</summary>
        private long totalBytes;

        public long GetTotalBytes() {
            return totalBytes;
        }

        /// <summary>
        /// A total of 0 makes PercentComplete return 0 instead of dividing by zero.
        /// </summary>
        public void SetTotalBytes(long value) {
            totalBytes = value;
        }

        ///<summary>Amount of time left to finish the download</summary>
        private TimeSpan eta;

        /// <summary>
        /// Defaults to TimeSpan.Zero until a caller assigns an estimate.
        /// </summary>
        public TimeSpan ETA {
            get { return eta; }
            set { eta = value; }
        }

        private int retryCount;

        public int GetRetryCount() {
            return retryCount;
        }

        /// <summary>
        /// Stores any integer, including negative values; no limit is checked here.
        /// </summary>
        public void SetRetryCount(int value) {
            retryCount = value;
        }

        ///<summary>Download unique id.</summary>
        private string guid;

        /// <summary>
        /// Inside this class the name Guid refers to this string property, so code here that needs
        /// the System.Guid type must qualify it.
        /// </summary>
        public string Guid {
            get { return guid; }
            set { guid = value; }
        }

        private string referrer;

        public string GetReferrer() {
            return referrer;
        }

        public void SetReferrer(string value) {
            referrer = value;
        }

        private string cookies;

        public string GetCookies() {
            return cookies;
        }

        public void SetCookies(String value) {
            cookies = value;
        }

        private ChecksumAlgoEnum hashAlgorithm;

        public ChecksumAlgoEnum GetHashAlgorithm() {
            return hashAlgorithm;
        }

        /// <summary>
        /// The constructor calls this with md5, so an entry uses MD5 unless a caller picks another
        /// algorithm.
        /// </summary>
        public void SetHashAlgorithm(ChecksumAlgoEnum value) {
            hashAlgorithm = value;
        }

        public String Filename {
            get { return Path.GetFileName(GetSourceUrl()); }
        }

        ///<summary>Calculates a total download progress.</summary>
        public double PercentComplete {
            get {
                // The completion flag wins over the counters, so a finished entry reports 100 even
                // if the stored byte counts disagree.
                if (IsComplete()) return 100;
                // Guards the division below: with a total of 0 the double division would give NaN
                // or Infinity, so 0 is returned instead.
                if (GetTotalBytes() == 0 || GetBytesReceived() == 0) return 0;
                // Example: 250 of 1000 bytes gives (250.0 / 1000.0) * 100 = 25; the value is not
                // capped, so a received count above the total yields more than 100.
                return ((double)GetBytesReceived() / (double)GetTotalBytes()) * 100;
            }
        }

        ///<summary>Download complete flag.</summary>
        private bool isComplete;

        public bool IsComplete() {
            return isComplete;
        }

        /// <summary>
        /// Setting true makes PercentComplete report 100 regardless of the byte counters.
        /// </summary>
        public void SetIsComplete(bool value) {
            isComplete = value;
        }

        private String errorMessage;

        public String GetErrorMessage() {
            return errorMessage;
        }

        public void SetErrorMessage(String value) {
            errorMessage = value;
        }

        private AntDownloadProcess.ProxySettings proxySettings;

        public AntDownloadProcess.ProxySettings GetProxySettings() {
            return proxySettings;
        }

        public void SetProxySettings(AntDownloadProcess.ProxySettings value) {
            proxySettings = value;
        }

        ///<summary>The download speed limit.</summary>
        private double speedLimit;

        public double GetSpeedLimit() {
            return speedLimit;
        }

        /// <summary>
        /// Stores the value as given; no check for negative or zero values happens here.
        /// </summary>
        public void SetSpeedLimit(double value) {
            speedLimit = value;
        }

        private String userAgent;

        public string GetUserAgent() {
            return userAgent;
        }

        public void SetUserAgent(string value) {
            userAgent = value;
        }

        private bool isPaused;

        public bool IsPaused() {
            return isPaused;
        }

        public void SetIsPaused(bool value) {
            isPaused = value;
        }

        private String localPath;

        public String GetLocalPath() {
            return localPath;
        }

        public void SetLocalPath(String value) {
            localPath = value;
        }

        private String tempPath;

        public String GetTempPath() {
            return tempPath;
        }

        public void SetTempPath(String value) {
            tempPath = value;
        }

        private String errorDetail;

        public String GetErrorDetail() {
            return errorDetail;
        }

        public void SetErrorDetail(String value) {
            errorDetail = value;
        }

        private bool isVerified;

        public bool GetIsVerified() {
            return isVerified;
        }

        public void SetIsVerified(bool value) {
            isVerified = value;
        }

        private int priority;

        public int GetPriority() {
            return priority;
        }

        /// <summary>
        /// Accepts any integer; this class applies no ordering or range to priorities.
        /// </summary>
        public void SetPriority(int value) {
            priority = value;
        }

        private AntDownloadProcess.RetryPolicy retryPolicy;

        public AntDownloadProcess.RetryPolicy GetRetryPolicy() {
            return retryPolicy;
        }

        public void SetRetryPolicy(AntDownloadProcess.RetryPolicy value) {
            retryPolicy = value;
        }

        private bool isQueued;

        public bool GetIsQueued() {
            return isQueued;
        }

        public void SetIsQueued(bool value) {
            isQueued = value;
        }

        private string reason;

        public string GetReason() {
            return reason;
        }

        public void SetReason(string value) {
            reason = value;
        }

        private bool isCancelled;

        public bool GetIsCancelled() {
            return isCancelled;
        }

        public void SetIsCancelled(bool value) {
            isCancelled = value;
        }

        /// <summary>
        /// Download speed sample.
        /// </summary>
        public sealed class RateSample {
            private long sampleSize;

            /// <summary>
            /// Download speed.
            /// </summary>
            private double downloadRate;

            /// <summary>
            /// This sample's own speed, kept apart from the entry-level DownloadRate that holds the
            /// overall speed.
            /// </summary>
            public double DownloadRate {
                get { return downloadRate; }
                set { downloadRate = value; }
            }

            private System.Diagnostics.Stopwatch sampleTimer;
        }

        /// <summary>
        /// Class for chunk info.
        /// </summary>
        public sealed partial class Chunk {
            ///<summary>this chunk's current state</summary>
            private ChunkState state;

            ///<summary>chunk download progress</summary>
            private double percentComplete;

            /// <summary>
            /// A stored value set by callers, unlike the entry's PercentComplete, which is computed
            /// from byte counters; no range is enforced.
            /// </summary>
            public double PercentComplete {
                get { return percentComplete; }
                set { percentComplete = value; }
            }
        }
    }
}
