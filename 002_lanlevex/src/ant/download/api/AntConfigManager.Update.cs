namespace ant.download.api
{
    public sealed partial class AntConfigManager
    {
        /// <summary>Address of the update server's version query (AutoUpdateChecker).</summary>
        public string GetUpdateServer()
        {
            lock (syncRoot) { return settings.UpdateServer; }
        }

        public void SetUpdateServer(string value)
        {
            lock (syncRoot) { settings.UpdateServer = value; Save(); }
        }

        public sealed partial class ConfigData
        {
            public string UpdateServer { get; set; } = "http://update.example/v2";
        }
    }
}
