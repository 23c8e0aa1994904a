/*
 * Event arguments that carry a single byte count in Bytes.
 */
using System;

namespace ant.download.api
{
    public class AntDelayDownloadEventArgs : EventArgs
    {
        public long Bytes { get; set; }
    }
}
