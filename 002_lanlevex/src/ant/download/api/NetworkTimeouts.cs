using System.Net;

namespace ant.download.api
{
    /// <summary>
    /// Network timeouts in milliseconds, pushed from the settings (AntConfigManager.ApplyNetworkTimeouts,
    /// also when the download engine starts). The idle time takes effect here (ServicePointManager), the
    /// connection timeout is the engine's wait for an answer; the engine's wait for data is the
    /// ConnectionTimeout it takes from the settings when it starts.
    /// </summary>
    public static class NetworkTimeouts
    {
        public static int DataTimeout { get; private set; }
        public static int WriteTimeout { get; private set; }
        public static int ConnectionTimeout { get; private set; }
        public static int SocketLiveDuration { get; private set; }

        public static void SetDataTimeout(int ms) { DataTimeout = ms; }

        public static void SetWriteTimeout(int ms) { WriteTimeout = ms; }

        public static void SetConnectionTimeout(int ms) { ConnectionTimeout = ms; }

        /// <summary>How long an idle connection is kept open for reuse.</summary>
        public static void SetSocketLiveDuration(int ms)
        {
            SocketLiveDuration = ms;
            ServicePointManager.MaxServicePointIdleTime = ms;
        }
    }
}
