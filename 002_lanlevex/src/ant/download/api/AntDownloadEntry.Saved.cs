using System;
using System.Collections.Generic;
using ant.download.BO.enums;
using Newtonsoft.Json;

namespace ant.download.api
{
    /// <summary>
    /// The saved-download members the list, the add/edit panel and the engine use. Only the
    /// members marked JsonProperty go into the saved list.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public sealed partial class AntDownloadEntry
    {
        [JsonProperty("Guid")] private string SavedGuid { get { return Guid; } set { Guid = value; } }
        [JsonProperty] public string Source { get { return GetSourceUrl(); } set { SetSourceUrl(value); } }
        [JsonProperty] public string Destination { get { return GetTargetPath(); } set { SetTargetPath(value); } }
        [JsonProperty] public string Referer { get { return GetReferrer(); } set { SetReferrer(value); } }
        [JsonProperty] public string Username { get; set; }
        [JsonProperty] public string Password { get; set; }
        [JsonProperty] public string QueueGuid { get; set; }
        [JsonProperty] public string CategoryGuid { get; set; }
        [JsonProperty] public string MD5 { get; set; }
        [JsonProperty] public ChecksumAlgoEnum ChecksumAlgo { get { return GetHashAlgorithm(); } set { SetHashAlgorithm(value); } }
        [JsonProperty] public bool MaxDownloadRateEnabled { get; set; }
        [JsonProperty] public int MaxDownloadRateKbps { get; set; }
        [JsonProperty] public AntDownloadProcess.AntMediaConversionInfo MediaConversion { get; set; }
        [JsonProperty] public AntDownloadProcess.CombineConfig Combine { get; set; }
        [JsonProperty] public List<string> CombineItems { get; set; }
        [JsonProperty] public Dictionary<string, string> Headers { get; set; }
        [JsonProperty] public long Length { get { return GetTotalBytes(); } set { SetTotalBytes(value); } }
        [JsonProperty] public long BytesDone { get { return GetBytesReceived(); } set { SetBytesReceived(value); } }
        [JsonProperty] public bool CanResume { get { return GetIsResumable(); } set { SetIsResumable(value); } }
        [JsonProperty] public bool Paused { get { return IsPaused(); } set { SetIsPaused(value); } }
        [JsonProperty] public bool Completed { get { return IsComplete(); } set { SetIsComplete(value); } }
        [JsonProperty] public bool Verified { get { return GetIsVerified(); } set { SetIsVerified(value); } }
        [JsonProperty] public string Error { get { return GetErrorMessage(); } set { SetErrorMessage(value); } }
        [JsonProperty("Chunks")] private List<Chunk> SavedChunks { get { return Chunks; } set { Chunks = value ?? new List<Chunk>(); } }

        /// <summary>A connection of this download is running.</summary>
        public bool IsDownloading { get { return GetIsActive(); } }

        /// <summary>
        /// One byte range of the file: Start and End are inclusive, Done counts the bytes written
        /// from Start. End is -1 while the length is unknown (one connection, no range).
        /// </summary>
        public sealed partial class Chunk
        {
            public long Start { get; set; }
            public long End { get; set; }
            public long Done { get; set; }

            public ChunkState State { get { return state; } set { state = value; } }

            [JsonIgnore]
            public long Length { get { return End < 0 ? -1 : End - Start + 1; } }
        }
    }
}
