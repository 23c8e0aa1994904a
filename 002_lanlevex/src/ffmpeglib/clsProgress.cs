/*
 * Event argument types for Engine. A subscriber sets Cancel on the progress arguments, and Engine
 * reads it back after the event to stop the running process.
 */
using System;

namespace ffmpeglib {
    public class EngineProgressEventArgs : EventArgs {

        public Int64 Size { get; set; }
        public TimeSpan Time { get; set; }
        public Int32 Frame { get; set; }
        public Double Bitrate { get; set; }
        public Double PercentComplete { get; set; }
        public bool Cancel { get; set; }
    }

    public class EngineCompleteEventArgs : EventArgs {
        public Result Result { get; set; }
    }
}
