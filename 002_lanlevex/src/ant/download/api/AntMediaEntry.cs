using System.Collections.Generic;

namespace ant.download.api
{
    /// <summary>
    /// One downloadable media stream found on a page, or (with Children) one media item and its
    /// streams. Entries of one item share MediaGuid.
    /// </summary>
    public class AntMediaEntry
    {
        public enum antMediaTypes { VideoAndAudio, VideoOnly, AudioOnly }

        public AntMediaEntry()
        {
            Children = new List<AntMediaEntry>();
        }

        public string Title { get; set; }
        public string Extension { get; set; }
        public string Filename { get; set; }
        public string DownloadUrl { get; set; }
        /// <summary>
        /// Conversion asked for after download, for example "Mp4Compatible:Audio".
        /// </summary>
        public string Options { get; set; }
        public string MediaGuid { get; set; }
        /// <summary>
        /// Frame height in pixels; 0 for audio.
        /// </summary>
        public int Resolution { get; set; }
        public int AudioBitrate { get; set; }
        /// <summary>
        /// Size in bytes; 0 when unknown.
        /// </summary>
        public long Length { get; set; }
        public bool VideoOnly { get; set; }
        public bool AudioOnly { get; set; }
        public bool IsDefault { get; set; }
        public bool Is3D { get; set; }
        public antMediaTypes MediaType { get; set; }
        public List<AntMediaEntry> Children { get; set; }
    }
}
