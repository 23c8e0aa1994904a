/*
 * Holds the download manager's user settings in one ConfigData object guarded by syncRoot, and
 * saves it to a file under the user data folder. The constructor calls LoadSettings, which reads
 * the file, repairs missing or invalid values, adds default entries and writes the result back. If
 * loading throws, the object settings holds at that moment is kept, and only its key bindings and
 * browser map are filled in. Most setters assign under the lock and then call Save, which rewrites
 * the whole file. GuidForFileExtension and GuidForUrl route a download to a save location by
 * extension or URL host, and the first matching entry in list order wins.
 */
using lanlevex.api;
using easy.vpn.BO;
using ninja;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AddMode = ant.download.BO.enums.DefaultAddDownloadMode;
using ContextAction = ant.download.BO.enums.DoubleClickActionEnum;
using PromptAction = ant.download.BO.enums.DownloadExistsActionEnum;
using RestartChoice = ant.download.BO.enums.ChecksumFailOptionsEnum;
using RateLimit = ant.download.api.AntMaxDownloadRate;
using GridColumn = ant.download.api.AntListColumnConfig;
using KeyBinding = lanlevex.api.KeyPressConfig;
using ProxyConfiguration = ant.download.api.AntProxyEntry;


namespace ant.download.api
{
    public sealed partial class AntConfigManager : Singleton<AntConfigManager>
    {

        /// <summary>
        /// Flag read and written through the two Loaded overloads under syncRoot. LoadSettings does
        /// not change it, and setting it does not trigger Save.
        /// </summary>
        protected bool loaded = false;

        /// <summary>
        /// Single monitor for all locked access to settings. Setters call Save while still holding
        /// it; this works because a C# lock is reentrant on the same thread, and Save takes it
        /// again.
        /// </summary>
        protected Object syncRoot = new Object();

        /// <summary>
        /// The field initializer builds a default ConfigData before the constructor body runs, so
        /// settings is not null even if LoadSettings throws before reassigning it. LoadSettings
        /// normally replaces this object with the one read from disk.
        /// </summary>
        protected AntConfigManager.ConfigData settings = new AntConfigManager.ConfigData();



        /// <summary>
        /// Public constructor for the singleton instance. It adjusts the initial default object and
        /// then loads, so construction both reads and rewrites the settings file.
        /// </summary>
        public AntConfigManager()
        {

            // ConfigData's constructor already sets 3. This matters only for the object that is
            // kept when LoadSettings throws before assigning the loaded one.
            this.settings.MaxConcurrentDownloads = 3;


            // Runs the full load and repair cycle. On success the repaired settings are written
            // back to disk before the constructor returns.
            LoadSettings();
        }


        /// <summary>
        /// Full path of the settings file: AntHelpers.UserDataFolder combined with a file name
        /// fetched from StringTable. LoadSettings and Save both use it, so changing it moves where
        /// settings are read and written.
        /// </summary>
        public static string SettingsFilePath()
        {
            return System.IO.Path.Combine(AntHelpers.UserDataFolder, StringTable.Get(-1412728539));
        }

        /// <summary>
        /// Pushes the four stored timeout values, kept in seconds, into NetworkTimeouts as
        /// milliseconds. Each getter takes the lock separately, so a setter that runs in between
        /// can change one value and not the others. Values above 2,147,483 seconds produce a
        /// product outside the int range.
        /// </summary>
        public static void ApplyNetworkTimeouts()
        {
            // With the ConfigData default ConnectionTimeout of 20, the data timeout becomes 20 *
            // 1000 = 20000 ms.
            NetworkTimeouts.SetDataTimeout(GetInstance().GetConnectionTimeout() * 1000);
            NetworkTimeouts.SetWriteTimeout(GetInstance().GetServerTimeout() * 1000);
            // The mapping does not follow the names one to one. The connection timeout comes from
            // ConnectionTimeoutRetry (default 20 s, giving 20000 ms), and the socket live duration
            // comes from ServerTimeoutRetry (default 60 s, giving 60000 ms).
            NetworkTimeouts.SetConnectionTimeout(GetInstance().GetConnectionTimeoutRetry() * 1000);
            NetworkTimeouts.SetSocketLiveDuration(GetInstance().GetServerTimeoutRetry() * 1000);
        }


        /// <summary>
        /// Reads the flag under syncRoot, so a value written by another thread is seen.
        /// </summary>
        public bool Loaded()
        {
            lock (syncRoot) { return loaded; }
        }

        /// <summary>
        /// Writes the flag. Unlike the settings setters it does not call Save, since the flag is
        /// not part of ConfigData.
        /// </summary>
        public void Loaded(bool value)
        {
            lock (syncRoot) { loaded = value; }
        }


        /// <summary>
        /// Getters follow one pattern: they read a ConfigData property under syncRoot and return
        /// it. For value types and strings, the caller gets a value it cannot use to change
        /// settings.
        /// </summary>
        public bool GetHideNonCompletedDownloadFiles()
        {
            lock (syncRoot) { return settings.HideNonCompletedDownloadFiles; }
        }

        /// <summary>
        /// Setters follow one pattern: they assign under syncRoot, then call Save while still
        /// holding the lock. Every change therefore rewrites the whole settings file, and for other
        /// callers that take the lock, the assignment and the write happen as one step.
        /// </summary>
        public void SetHideNonCompletedDownloadFiles(bool value)
        {
            lock (syncRoot) { settings.HideNonCompletedDownloadFiles = value; Save(); }
        }


        public string GetLanguageGuid()
        {
            lock (syncRoot) { return settings.LanguageGuid; }
        }

        public void SetLanguageGuid(string value)
        {
            lock (syncRoot) { settings.LanguageGuid = value; Save(); }
        }



        public bool GetCheckUpdatesOnStartup()
        {
            lock (syncRoot) { return settings.CheckUpdatesOnStartup; }
        }

        public void SetCheckUpdatesOnStartup(bool value)
        {
            lock (syncRoot) { settings.CheckUpdatesOnStartup = value; Save(); }
        }


        public bool GetOfferBetaUpgrades()
        {
            lock (syncRoot) { return settings.OfferBetaUpgrades; }
        }

        public void SetOfferBetaUpgrades(bool value)
        {
            lock (syncRoot) { settings.OfferBetaUpgrades = value; Save(); }
        }


        /// <summary>
        /// Reads the Enabled flag on the nested MaxDownloadRate object rather than a top-level
        /// field. The ConfigData constructor creates that object, and LoadSettings does not
        /// recreate it.
        /// </summary>
        public bool MaxDownloadRateEnabled()
        {
            lock (syncRoot) { return settings.MaxDownloadRate.Enabled; }
        }

        /// <summary>
        /// Changes the nested rate object in place and saves. The Rate value set through
        /// SetMaxDownloadRate is kept.
        /// </summary>
        public void MaxDownloadRateEnabled(bool value)
        {
            lock (syncRoot) { settings.MaxDownloadRate.Enabled = value; Save(); }
        }

        /// <summary>
        /// Stored as one string; this class neither parses nor validates it.
        /// </summary>
        public string GetMonitorIgnoreWebsites()
        {
            lock (syncRoot) { return settings.MonitorIgnoreWebsites; }
        }

        public void SetMonitorIgnoreWebsites(string value)
        {
            lock (syncRoot) { settings.MonitorIgnoreWebsites = value; Save(); }
        }

        public string GetMonitorIgnoreExtensions()
        {
            lock (syncRoot) { return settings.MonitorIgnoreExtensions; }
        }

        public void SetMonitorIgnoreExtensions(string value)
        {
            lock (syncRoot) { settings.MonitorIgnoreExtensions = value; Save(); }
        }


        /// <summary>
        /// Defaults to a long space-separated extension list set in the ConfigData constructor. The
        /// string is returned as stored, with no case change.
        /// </summary>
        public string GetClipboardMonitorExtensions()
        {
            lock (syncRoot) { return settings.ClipboardMonitorExtensions; }
        }

        public void SetClipboardMonitorExtensions(string value)
        {
            lock (syncRoot) { settings.ClipboardMonitorExtensions = value; Save(); }
        }


        /// <summary>
        /// Defaults to a space-separated list of keywords and hosts set in the ConfigData
        /// constructor.
        /// </summary>
        public string GetClipboardMediaSites()
        {
            lock (syncRoot) { return settings.ClipboardMediaSites; }
        }

        public void SetClipboardMediaSites(string value)
        {
            lock (syncRoot) { settings.ClipboardMediaSites = value; Save(); }
        }



        /// <summary>
        /// Returns Rate from the nested MaxDownloadRate object. No range is enforced here, so zero
        /// or negative values pass through.
        /// </summary>
        public int GetMaxDownloadRate()
        {
            lock (syncRoot) { return settings.MaxDownloadRate.Rate; }
        }

        public void SetMaxDownloadRate(int value)
        {
            lock (syncRoot) { settings.MaxDownloadRate.Rate = value; Save(); }
        }


        public bool GetAutoRemoveCompletedDownloads()
        {
            lock (syncRoot) { return settings.AutoRemoveCompletedDownloads; }
        }

        public void SetAutoRemoveCompletedDownloads(bool value)
        {
            lock (syncRoot) { settings.AutoRemoveCompletedDownloads = value; Save(); }
        }


        public bool GetStartMinimized()
        {
            lock (syncRoot) { return settings.StartMinimized; }
        }

        public void SetStartMinimized(bool value)
        {
            lock (syncRoot) { settings.StartMinimized = value; Save(); }
        }


        /// <summary>
        /// The value is in seconds, since ApplyNetworkTimeouts multiplies it by 1000. The
        /// ConfigData default is 20.
        /// </summary>
        public int GetConnectionTimeout()
        {
            lock (syncRoot) { return settings.ConnectionTimeout; }
        }

        /// <summary>
        /// Only stores and saves. NetworkTimeouts keeps its old value until ApplyNetworkTimeouts is
        /// called again.
        /// </summary>
        public void SetConnectionTimeout(int value)
        {
            lock (syncRoot) { settings.ConnectionTimeout = value; Save(); }
        }


        /// <summary>
        /// Seconds, default 20. ApplyNetworkTimeouts passes it to
        /// NetworkTimeouts.SetConnectionTimeout.
        /// </summary>
        public int GetConnectionTimeoutRetry()
        {
            lock (syncRoot) { return settings.ConnectionTimeoutRetry; }
        }

        public void SetConnectionTimeoutRetry(int value)
        {
            lock (syncRoot) { settings.ConnectionTimeoutRetry = value; Save(); }
        }


        /// <summary>
        /// Seconds, default 120. ApplyNetworkTimeouts passes it to NetworkTimeouts.SetWriteTimeout.
        /// </summary>
        public int GetServerTimeout()
        {
            lock (syncRoot) { return settings.ServerTimeout; }
        }

        public void SetServerTimeout(int value)
        {
            lock (syncRoot) { settings.ServerTimeout = value; Save(); }
        }


        /// <summary>
        /// Seconds, default 60. ApplyNetworkTimeouts passes it to
        /// NetworkTimeouts.SetSocketLiveDuration.
        /// </summary>
        public int GetServerTimeoutRetry()
        {
            lock (syncRoot) { return settings.ServerTimeoutRetry; }
        }

        public void SetServerTimeoutRetry(int value)
        {
            lock (syncRoot) { settings.ServerTimeoutRetry = value; Save(); }
        }

        public bool GetDeleteData()
        {
            lock (syncRoot) { return settings.DeleteData; }
        }

        public void SetDeleteData(bool value)
        {
            lock (syncRoot) { settings.DeleteData = value; Save(); }
        }

        public bool GetShowDownloadComplete()
        {
            lock (syncRoot) { return settings.ShowDownloadComplete; }
        }

        public void SetShowDownloadComplete(bool value)
        {
            lock (syncRoot) { settings.ShowDownloadComplete = value; Save(); }
        }

        public bool GetShowGettingStarted()
        {
            lock (syncRoot) { return settings.ShowGettingStarted; }
        }

        public void SetShowGettingStarted(bool value)
        {
            lock (syncRoot) { settings.ShowGettingStarted = value; Save(); }
        }



        public bool GetShredData()
        {
            lock (syncRoot) { return settings.ShredData; }
        }

        public void SetShredData(bool value)
        {
            lock (syncRoot) { settings.ShredData = value; Save(); }
        }



        public string GetUserAgent()
        {
            lock (syncRoot) { return settings.UserAgent; }
        }

        public void SetUserAgent(string value)
        {
            lock (syncRoot) { settings.UserAgent = value; Save(); }
        }


        /// <summary>
        /// The default is 10, from the ConfigData constructor. The setter accepts any int,
        /// including zero or negative values.
        /// </summary>
        public int GetShredPasses()
        {
            lock (syncRoot) { return settings.ShredPasses; }
        }

        public void SetShredPasses(int value)
        {
            lock (syncRoot) { settings.ShredPasses = value; Save(); }
        }


        public bool GetMainAlwaysOnTop()
        {
            lock (syncRoot) { return settings.MainAlwaysOnTop; }
        }

        public void SetMainAlwaysOnTop(bool value)
        {
            lock (syncRoot) { settings.MainAlwaysOnTop = value; Save(); }
        }


        public bool GetLogWindowVisible()
        {
            lock (syncRoot) { return settings.LogWindowVisible; }
        }

        public void SetLogWindowVisible(bool value)
        {
            lock (syncRoot) { settings.LogWindowVisible = value; Save(); }
        }

        /// <summary>
        /// The getter and setter are overloads of one name with no Get or Set prefix, backed by the
        /// LogAlwaywsOnTop property.
        /// </summary>
        public bool LogAlwaysOnTop()
        {
            lock (syncRoot) { return settings.LogAlwaywsOnTop; }
        }

        public void LogAlwaysOnTop(bool value)
        {
            lock (syncRoot) { settings.LogAlwaywsOnTop = value; Save(); }
        }

        /// <summary>
        /// Defaults to true, so a fresh settings object starts with the queue marked running.
        /// </summary>
        public bool GetQueueRunning()
        {
            lock (syncRoot) { return settings.QueueRunning; }
        }

        public void SetQueueRunning(bool value)
        {
            lock (syncRoot) { settings.QueueRunning = value; Save(); }
        }


        public bool GetShowAlertsForDownloads()
        {
            lock (syncRoot) { return settings.ShowAlertsForDownloads; }
        }

        public void SetShowAlertsForDownloads(bool value)
        {
            lock (syncRoot) { settings.ShowAlertsForDownloads = value; Save(); }
        }



        public bool GetAutoFillDownloadFromClipboard()
        {
            lock (syncRoot) { return settings.AutoFillDownloadFromClipboard; }
        }

        public void SetAutoFillDownloadFromClipboard(bool value)
        {
            lock (syncRoot) { settings.AutoFillDownloadFromClipboard = value; Save(); }
        }

        public bool GetMonitorClipboard()
        {
            lock (syncRoot) { return settings.MonitorClipboard; }
        }

        public void SetMonitorClipboard(bool value)
        {
            lock (syncRoot) { settings.MonitorClipboard = value; Save(); }
        }

        /// <summary>
        /// A stored value of zero or less is replaced by 3 the next time LoadSettings runs; the
        /// setter itself accepts it.
        /// </summary>
        public int GetMaxConcurrentDownloads()
        {
            lock (syncRoot) { return settings.MaxConcurrentDownloads; }
        }

        public void SetMaxConcurrentDownloads(int value)
        {
            lock (syncRoot) { settings.MaxConcurrentDownloads = value; Save(); }
        }


        /// <summary>
        /// Zero or negative values are replaced by 10 on the next LoadSettings. The constructor
        /// default is also 10.
        /// </summary>
        public int GetMaxConnections()
        {
            lock (syncRoot) { return settings.MaxConnections; }
        }

        public void SetMaxConnections(int value)
        {
            lock (syncRoot) { settings.MaxConnections = value; Save(); }
        }


        public bool GetSupressHideWindowMessage()
        {
            lock (syncRoot) { return settings.SupressHideWindowMessage; }
        }

        public void SetSupressHideWindowMessage(bool value)
        {
            lock (syncRoot) { settings.SupressHideWindowMessage = value; Save(); }
        }


        /// <summary>
        /// Returns a new ProxyConfiguration built from the stored one. Callers hold their own
        /// instance and must call SetProxyConfig to change the setting.
        /// </summary>
        public ProxyConfiguration GetProxyConfig()
        {
            lock (syncRoot) { return new ProxyConfiguration(settings.ProxyConfig); }
        }

        /// <summary>
        /// Stores a new instance built from value, not value itself, so later changes the caller
        /// makes to its own object are not picked up.
        /// </summary>
        public void SetProxyConfig(ProxyConfiguration value)
        {
            lock (syncRoot) { settings.ProxyConfig = new ProxyConfiguration(value); Save(); }
        }

        /// <summary>
        /// Returns the stored WindowRect itself, read without syncRoot. Callers that change its
        /// fields change the setting directly, and the change reaches the file on the next Save
        /// from any setter.
        /// </summary>
        public AntConfigManager.WindowRect GetMainWindow()
        {
            return settings.MainWindow;
        }

        public AntConfigManager.WindowRect GetLogWindow()
        {
            return settings.LogWindow;
        }

        public AntConfigManager.WindowRect GetDropWindow()
        {
            return settings.DropWindow;
        }

        public bool GetDropWindowVisible()
        {
            lock (syncRoot) { return settings.DropWindowVisible; }
        }

        public void SetDropWindowVisible(bool value)
        {
            lock (syncRoot) { settings.DropWindowVisible = value; Save(); }
        }

        /// <summary>
        /// Default 75; no range is enforced here.
        /// </summary>
        public int GetDropWindowOpacity()
        {
            lock (syncRoot) { return settings.DropWindowOpacity; }
        }

        public void SetDropWindowOpacity(int value)
        {
            lock (syncRoot) { settings.DropWindowOpacity = value; Save(); }
        }


        public AntConfigManager.WindowRect GetSummaryWindow()
        {
            return settings.SummaryWindow;
        }

        public bool GetSummaryWindowVisible()
        {
            lock (syncRoot) { return settings.SummaryWindowVisible; }
        }

        public void SetSummaryWindowVisible(bool value)
        {
            lock (syncRoot) { settings.SummaryWindowVisible = value; Save(); }
        }

        /// <summary>
        /// Default 100; no range is enforced here.
        /// </summary>
        public int GetSummaryWindowOpacity()
        {
            lock (syncRoot) { return settings.SummaryWindowOpacity; }
        }

        public void SetSummaryWindowOpacity(int value)
        {
            lock (syncRoot) { settings.SummaryWindowOpacity = value; Save(); }
        }


        /// <summary>
        /// A fresh ConfigData sets this to a new random GUID string, so two fresh objects differ
        /// until a setter stores another value.
        /// </summary>
        public string GetAppVersion()
        {
            lock (syncRoot) { return settings.AppVersion; }
        }

        public void SetAppVersion(string value)
        {
            lock (syncRoot) { settings.AppVersion = value; Save(); }
        }


        /// <summary>
        /// The ConfigData getter replaces an empty stored folder with the FolderPaths Downloads
        /// folder. If that yields null, formatting it with "{0}" turns it into an empty string.
        /// </summary>
        public string GetDownloadFolder()
        {
            lock (syncRoot) { return String.Format("{0}", settings.DownloadFolder); }
        }

        /// <summary>
        /// Formatting a null argument yields an empty string, so SetDownloadFolder(null) stores "".
        /// The ConfigData getter then substitutes the FolderPaths Downloads folder on each read.
        /// </summary>
        public void SetDownloadFolder(string value)
        {
            lock (syncRoot) { settings.DownloadFolder = String.Format("{0}", value); Save(); }
        }


        /// <summary>
        /// Reads the settings file, then repairs it in a fixed order: null object, download folder,
        /// window rectangles, save location list, proxy, concurrency and connection counts, key
        /// bindings, default save locations and browser map. It then writes the result back. Any
        /// exception is swallowed, and the catch path itself does not save.
        /// </summary>
        public void LoadSettings()
        {
            try
            {

                lock (syncRoot)
                {

                    // Whatever LoadConfig returns replaces the current object, discarding the
                    // defaults set before, including the constructor's MaxConcurrentDownloads.
                    this.settings = global::lanlevex.BO.FileExtensions.LoadConfig<AntConfigManager.ConfigData>(SettingsFilePath());

                    // A null result falls back to a fresh ConfigData with all constructor
                    // defaults.
                    if (this.settings == null)
                    {
                        this.settings = new ConfigData();
                    }


                    // The check reads through the DownloadFolder getter, which already substitutes
                    // the FolderPaths Downloads folder for an empty stored value. This branch
                    // therefore runs only when that also comes back null or empty.
                    if (this.settings.DownloadFolder == null || this.settings.DownloadFolder.Length == 0)
                    {
                        this.settings.DownloadFolder = ConfigData.DefaultDownloadLocation;
                    }


                    // Every window rectangle must be non-null before callers use GetMainWindow and
                    // the other window getters, which return them without checks.
                    SetupWindowSizes();

                    // Must run before CheckForDefaultAntSaveLocation, which calls FirstOrDefault
                    // and Insert on this list.
                    if (this.settings.SaveLocations == null)
                    {
                        this.settings.SaveLocations = new List<AntConfigManager.SaveLocation>();
                    }


                    // Gives GetProxyConfig an object to copy.
                    if (this.settings.ProxyConfig == null)
                    {
                        this.settings.ProxyConfig = new ProxyConfiguration();
                    }

                    // A stored 0 or -2 becomes 3; a stored 5 is kept.
                    if (this.settings.MaxConcurrentDownloads <= 0)
                    {

                        this.settings.MaxConcurrentDownloads = 3;
                    }

                    // A stored 0 becomes 10; a stored 4 is kept.
                    if (this.settings.MaxConnections <= 0)
                    {

                        this.settings.MaxConnections = 10;
                    }


                    // Order matters here. CheckForDefaultAntSaveLocation reads DownloadFolder for
                    // the general entry, so the folder repair above must come first.
                    CheckForDefaultKeys();
                    CheckForDefaultAntSaveLocation();
                    // Runs last before saving, so browsers found now are added to the map that
                    // gets written.
                    CheckBrowserConfig();


                    // Writes the repaired settings back, so defaults added during the load, such
                    // as new save locations or browsers, appear in the file after the first load.
                    Save();


                }
            }
            catch (Exception)
            {
                // Failure path. settings holds either the object from before the call or a partly
                // repaired loaded one. Only the key bindings and browser map are filled here;
                // default save locations are not added.
                lock (syncRoot)
                {
                    CheckForDefaultKeys();
                    if (this.settings.BrowsersEnabled == null)
                    {
                        this.settings.BrowsersEnabled = new Dictionary<BrowserEnum, Boolean>();
                    }
                }
            }

        }

        /// <summary>
        /// Adds each browser reported by GetKnownBrowsers that the map lacks, enabled by default.
        /// Entries already present keep their stored value, and entries for browsers no longer
        /// reported stay in the map.
        /// </summary>
        private void CheckBrowserConfig()
        {

            if (this.settings.BrowsersEnabled == null)
            {
                this.settings.BrowsersEnabled = new Dictionary<BrowserEnum, Boolean>();


            }

            List<BrowserInfo> installedBrowsers = global::lanlevex.api.BrowserInfo.GetKnownBrowsers();

            foreach (global::lanlevex.api.BrowserInfo browserInfo in installedBrowsers)
            {
                if (!this.settings.BrowsersEnabled.ContainsKey(browserInfo.Browser))
                {
                    this.settings.BrowsersEnabled.Add(browserInfo.Browser, true);
                }

            }


        }

        /// <summary>
        /// Creates any missing window rectangle and clamps existing ones with
        /// MakeSureSizeIsAtLeastDefault. All four windows are handled the same way, one after
        /// another.
        /// </summary>
        private void SetupWindowSizes()
        {
            if (this.settings.MainWindow == null)
            {

                this.settings.MainWindow = new AntConfigManager.WindowRect();
            }
            else
            {

                // A fresh rectangle has zero size, so with that as the floor only negative widths
                // or heights change.
                this.settings.MainWindow.MakeSureSizeIsAtLeastDefault();
            }


            if (this.settings.LogWindow == null)
            {

                this.settings.LogWindow = new AntConfigManager.WindowRect();
            }
            else
            {

                this.settings.LogWindow.MakeSureSizeIsAtLeastDefault();
            }


            if (this.settings.DropWindow == null)
            {

                this.settings.DropWindow = new AntConfigManager.WindowRect();
            }
            else
            {

                this.settings.DropWindow.MakeSureSizeIsAtLeastDefault();
            }


            if (this.settings.SummaryWindow == null)
            {

                this.settings.SummaryWindow = new AntConfigManager.WindowRect();
            }
            else
            {

                this.settings.SummaryWindow.MakeSureSizeIsAtLeastDefault();
            }

        }

        /// <summary>
        /// Seeds the save location list with a general entry at the front and five category entries
        /// at the end. It runs when no entry is marked IsGeneral, or when the list holds exactly
        /// one entry of any kind. An empty list ends with six entries, the general one first; a
        /// one-entry list ends with seven, with the old entry in second place.
        /// </summary>
        private void CheckForDefaultAntSaveLocation()
        {
            Func<SaveLocation, bool> predicate = (SaveLocation s) => s.IsGeneral;


            SaveLocation firstOrDefault = this.settings.SaveLocations.FirstOrDefault(predicate);

            if (firstOrDefault == null || this.settings.SaveLocations.Count == 1)
            {



                // The general entry's empty Domains and Extensions split into no keywords in
                // MatchesFilterList, so it never wins a lookup in GuidForFileExtension or
                // GuidForUrl. Its Location copies the current DownloadFolder.
                this.settings.SaveLocations.Insert(0, new SaveLocation()
                {
                    IsGeneral = true,
                    Domains = string.Empty,
                    Extensions = string.Empty,
                    Guid = Guid.NewGuid().ToString(),
                    Location = this.settings.DownloadFolder
                });


                // Category entries match by space-separated extensions, and their Location strings
                // come from StringTable. Their Domains stay null, so GuidForUrl never matches
                // them.
                this.settings.SaveLocations.Add(new SaveLocation()
                {
                    Name = "Music",
                    Extensions = "mp3 aac m4a flac wav m3u ra ram aif mid midi flp ogg",
                    Guid = Guid.NewGuid().ToString(),
                    Location = StringTable.Get(-1412728508)
                });


                this.settings.SaveLocations.Add(new SaveLocation()
                {
                    Name = "Documents",
                    Extensions = "txt md rtf doc docx xls xlsx ppt pptx pdf doc docx odf xhtml epub",
                    Guid = Guid.NewGuid().ToString(),
                    Location = StringTable.Get(-1412728441)
                });


                this.settings.SaveLocations.Add(new SaveLocation()
                {
                    Name = "Pictures",
                    Extensions = "bmp gif jpg jpeg png psd tga thm tif tiff yuv",
                    Guid = Guid.NewGuid().ToString(),
                    Location = StringTable.Get(-1412728384)
                });


                this.settings.SaveLocations.Add(new SaveLocation()
                {
                    Name = "Video",
                    Extensions = "avi mkv mp4 mpg mov wmv flv divx xvid vob",
                    Guid = Guid.NewGuid().ToString(),
                    Location = StringTable.Get(-1412728818)
                });

                this.settings.SaveLocations.Add(new SaveLocation()
                {
                    Name = "Archives",
                    Extensions = "zip rar tar bzip gz gzip tgz msi 7z exe dll sys",
                    Guid = Guid.NewGuid().ToString(),
                    Location = StringTable.Get(-1412728647)
                });


            }
        }

        /// <summary>
        /// Creates each of the three key bindings only when it is null, enabled with a single
        /// default key: Insert, RightAlt and Scroll in turn. A binding already stored is left
        /// alone, even one with an empty key list.
        /// </summary>
        private void CheckForDefaultKeys()
        {
            if (this.settings.ForceDNKeys == null)
            {
                this.settings.ForceDNKeys = new KeyBinding();
                this.settings.ForceDNKeys.Enabled = true;
                this.settings.ForceDNKeys.Keys = new List<System.Windows.Input.Key>();


                this.settings.ForceDNKeys.Keys.Add(System.Windows.Input.Key.Insert);

            }


            if (this.settings.ReverseDefaultDownloadActionKeys == null)
            {


                this.settings.ReverseDefaultDownloadActionKeys = new KeyBinding();
                this.settings.ReverseDefaultDownloadActionKeys.Enabled = true;
                this.settings.ReverseDefaultDownloadActionKeys.Keys = new List<System.Windows.Input.Key>();


                this.settings.ReverseDefaultDownloadActionKeys.Keys.Add(System.Windows.Input.Key.RightAlt);
            }


            if (this.settings.DisableDNKeys == null)
            {
                this.settings.DisableDNKeys = new KeyBinding();
                this.settings.DisableDNKeys.Enabled = true;
                this.settings.DisableDNKeys.Keys = new List<System.Windows.Input.Key>();


                this.settings.DisableDNKeys.Keys.Add(System.Windows.Input.Key.Scroll);
            }
        }

        /// <summary>
        /// Serializes the whole settings object to SettingsFilePath on every call, under syncRoot
        /// so two saves from this class cannot write at once. An exception from SaveConfig is not
        /// caught here: it reaches the setter's caller, or the catch block when Save runs inside
        /// LoadSettings.
        /// </summary>
        public void Save()
        {
            lock (syncRoot)
            {
                global::lanlevex.BO.FileExtensions.SaveConfig(SettingsFilePath(), this.settings);
            }
        }

        /// <summary>
        /// Replaces the entry with the same Guid in place, or appends a new one. The argument
        /// object itself is stored, not a copy, and may be changed: it gets a new Guid when it has
        /// none, and IsGeneral is forced to true when the stored entry with that Guid is general,
        /// so an update cannot demote the general entry.
        /// </summary>
        public void AddOrUpdateSaveLocation(AntConfigManager.SaveLocation theSaveLocation)
        {
            lock (syncRoot)
            {
                if (theSaveLocation == null)
                {
                    return;
                }
                // Null and empty both count as missing. A freshly generated Guid matches no stored
                // entry, so the location is appended.
                if (theSaveLocation.Guid == null || theSaveLocation.Guid == String.Empty)
                {
                    theSaveLocation.Guid = System.Guid.NewGuid().ToString();
                }

                // The position is taken before the list is filtered, so the replacement lands
                // where the old entry was.
                int indexTheSame = Array.FindIndex(this.settings.SaveLocations.ToArray(), (SaveLocation s) => s.Guid == theSaveLocation.Guid);

                SaveLocation foudnSaveLocation;

                foudnSaveLocation = this.settings.SaveLocations.FirstOrDefault((SaveLocation s) => s.Guid == theSaveLocation.Guid);

                if (foudnSaveLocation != null && foudnSaveLocation.IsGeneral == true)
                {
                    theSaveLocation.IsGeneral = foudnSaveLocation.IsGeneral;
                }



                // Drops every entry with this Guid, so duplicates collapse into the single
                // replacement.
                this.settings.SaveLocations = this.settings.SaveLocations.Where((SaveLocation s) => s.Guid != theSaveLocation.Guid).ToList();


                // For example, [General g1, Music g2, Video g3] updated with g2 gives index 1.
                // After filtering to [g1, g3], the insert yields [g1, new g2, g3].
                if (indexTheSame >= 0)
                {
                    this.settings.SaveLocations.Insert(indexTheSame, theSaveLocation);
                }
                else
                {
                    this.settings.SaveLocations.Add(theSaveLocation);
                }


                Save();

            }
        }


        /// <summary>
        /// Removes every entry with the given Guid, the general entry included, and saves. An
        /// unknown guid leaves the list unchanged but still rewrites the file. A null guid removes
        /// entries whose Guid is null.
        /// </summary>
        public void RemoveSaveLocation(string guid)
        {
            lock (syncRoot)
            {

                this.settings.SaveLocations = this.settings.SaveLocations.Where((SaveLocation s) => s.Guid != guid).ToList();

                Save();
            }
        }


        /// <summary>
        /// Three outcomes: a null map answers false, a browser missing from the map answers true,
        /// and otherwise the stored flag is returned. The AllBrowsersEnabled flag is not consulted.
        /// </summary>
        public bool IsBrowserEnabled(BrowserEnum browser)
        {
            lock (syncRoot)
            {
                if (this.settings.BrowsersEnabled == null)
                {
                    return false;
                }

                if (!this.settings.BrowsersEnabled.ContainsKey(browser))
                {
                    return true;
                }

                return this.settings.BrowsersEnabled[browser];
            }
        }


        /// <summary>
        /// Separate from the per-browser map; defaults to true in the ConfigData constructor.
        /// </summary>
        public bool GetAllBrowsersEnabled()
        {
            lock (syncRoot)
            {
                return this.settings.AllBrowsersEnabled;
            }
        }


        /// <summary>
        /// Unlike most setters this does not call Save. The value reaches the file with the next
        /// Save triggered by any other change.
        /// </summary>
        public void SetAllBrowsersEnabled(bool isEnabled)
        {
            lock (syncRoot)
            {
                this.settings.AllBrowsersEnabled = isEnabled;
            }
        }



        /// <summary>
        /// Adds or overwrites the browser's flag and saves. The map must be non-null, which
        /// LoadSettings arranges on both its success and failure paths.
        /// </summary>
        public void SetBrowserEnabled(BrowserEnum browser, bool isEnabled)
        {
            lock (syncRoot)
            {
                if (!this.settings.BrowsersEnabled.ContainsKey(browser))
                {
                    this.settings.BrowsersEnabled.Add(browser, isEnabled);
                }
                else
                {

                    this.settings.BrowsersEnabled[browser] = isEnabled;
                }


                Save();

            }
        }


        /// <summary>
        /// Returns the Guid of the first save location whose Extensions list matches the file's
        /// extension, or an empty string when nothing matches or anything throws. Matching ignores
        /// case, because MatchesFilterList lowercases both sides while SaveLocation.Extensions
        /// returns upper case.
        /// </summary>
        public string GuidForFileExtension(string fileName)
        {
            String fileExtension;
            try
            {
                // "Song.MP3" gives ".MP3", which is lowered to ".mp3" and becomes "mp3" once the
                // dot is stripped. A null fileName makes GetExtension return null, and the ToLower
                // call then throws into the empty catch.
                fileExtension = Path.GetExtension(fileName).ToLower();


                if (fileExtension.StartsWith("."))
                {
                    fileExtension = fileExtension.Substring(1);
                }


                lock (syncRoot)
                {



                    // List order decides overlaps: the first entry whose keywords match wins, so
                    // an extension listed under two locations resolves to the earlier one.
                    foreach (AntConfigManager.SaveLocation saveLocation in this.settings.SaveLocations)
                    {

                        if (MatchesFilterList(fileExtension, saveLocation.Extensions, false))
                        {



                            return saveLocation.Guid;

                        }

                    }
                }
            }
            catch (Exception)
            {
            }


            // An empty string, not null, tells callers that nothing matched.
            return string.Empty;


        }


        /// <summary>
        /// Returns the Guid of the first save location whose Domains list matches the URL's host.
        /// It returns an empty string for an unparsable URL, for no match, or when an exception
        /// occurs.
        /// </summary>
        public string GuidForUrl(string url)
        {
            try
            {
                Uri parsedUri = null;


                // Only absolute URIs pass. A relative string such as "files/a.zip" returns empty
                // at once.
                if (!Uri.TryCreate(url, UriKind.Absolute, out parsedUri)) return string.Empty;


                lock (syncRoot)
                {

                    foreach (AntConfigManager.SaveLocation saveLocation in this.settings.SaveLocations)
                    {

                        // Only the host is matched, so path, query and port do not affect the
                        // result. MatchesFilterList lowercases the host before comparing.
                        if (MatchesFilterList(parsedUri.Host, saveLocation.Domains, true))
                        {

                            return saveLocation.Guid;


                        }

                    }
                }
            }
            catch (Exception)
            {
            }

            return string.Empty;
        }

        /// <summary>
        /// Splits the keyword string on spaces, commas and semicolons and tests each keyword in
        /// turn. Domain mode uses Misc.IsSubDomain and extension mode uses Misc.MatchesKeyword.
        /// </summary>
        protected bool MatchesFilterList(string stringToSearch, string stringOfSearchKeyWords, bool useDomain)
        {
            // A null stringToSearch throws here. Both callers catch the exception and return an
            // empty string.
            stringToSearch = stringToSearch.ToLower();

            if (stringOfSearchKeyWords == null)
            {
                return false;
            }


            // "MP3, aac;;flac" lowers and splits into mp3, aac and flac, with RemoveEmptyEntries
            // dropping the empty pieces. An empty string gives no keywords, so the method returns
            // false.
            String[] keyWords = stringOfSearchKeyWords.ToLower().Split(new char[] { ' ', ',', ';' }, StringSplitOptions.RemoveEmptyEntries);



            foreach (String searchKeyWord in keyWords)
            {

                if (useDomain)
                {
                    if (easy.vpn.BO.Misc.IsSubDomain(stringToSearch, searchKeyWord))
                    {
                        return true;
                    }
                }
                else
                {
                    if (easy.vpn.BO.Misc.MatchesKeyword(stringToSearch, searchKeyWord) == true)
                    {
                        return true;
                    }

                }



            }

            return false;

        }


        /// <summary>
        /// Defaults to QuickAdd from the ConfigData constructor.
        /// </summary>
        public AddMode GetDefaultAddDownloadAction()
        {
            lock (syncRoot) { return this.settings.DefaultAddDownloadAction; }
        }

        /// <summary>
        /// Save is called after the lock is released and takes it again itself, so another thread
        /// may write between the assignment and the save.
        /// </summary>
        public void SetDefaultAddDownloadAction(AddMode value)
        {
            lock (syncRoot) { this.settings.DefaultAddDownloadAction = value; }

            Save();
        }


        /// <summary>
        /// Stores the caller's rectangle for the given list style, replacing any earlier one, and
        /// saves. The object is kept, not copied.
        /// </summary>
        public void WindowSize(App.Views.DownloadList.ListStyle listStyle, AntConfigManager.WindowRect Size)
        {
            lock (syncRoot)
            {

                if (this.settings.WindowSizes.ContainsKey(listStyle))
                {

                    this.settings.WindowSizes[listStyle] = Size;
                }
                else
                {

                    this.settings.WindowSizes.Add(listStyle, Size);
                }


                Save();
            }
        }


        /// <summary>
        /// Returns the stored rectangle itself, or null when the style has no entry. A fresh
        /// ConfigData has entries for Console (450 by 650) and Grid (700 by 450).
        /// </summary>
        public AntConfigManager.WindowRect WindowSize(App.Views.DownloadList.ListStyle listStyle)
        {
            lock (syncRoot)
            {
                if (this.settings.WindowSizes.ContainsKey(listStyle))
                {
                    return this.settings.WindowSizes[listStyle];
                }


                return null;
            }
        }


        /// <summary>
        /// The list style stored by ApplyListStyle (Grid until one is stored).
        /// </summary>
        public App.Views.DownloadList.ListStyle DefaultListStyle()
        {
            lock (syncRoot) { return settings.ListStyle; }
        }


        /// <summary>
        /// Saves right away, so the style survives a restart.
        /// </summary>
        public void ApplyListStyle(App.Views.DownloadList.ListStyle listStyle)
        {
            lock (syncRoot) { settings.ListStyle = listStyle; Save(); }
        }


        public bool GetEnableMediaParsing()
        {
            lock (syncRoot) { return settings.EnableMediaParsing; }
        }

        public void SetEnableMediaParsing(bool value)
        {
            lock (syncRoot) { settings.EnableMediaParsing = value; Save(); }
        }


        /// <summary>
        /// Stored as given; neither the program path nor its parameters are checked here.
        /// </summary>
        public string GetVirusScannerProgram()
        {
            lock (syncRoot) { return settings.VirusScannerProgram; }
        }

        public void SetVirusScannerProgram(string value)
        {
            lock (syncRoot) { settings.VirusScannerProgram = value; Save(); }
        }


        public string GetVirusScannerParams()
        {
            lock (syncRoot) { return settings.VirusScannerParams; }
        }

        public void SetVirusScannerParams(string value)
        {
            lock (syncRoot) { settings.VirusScannerParams = value; Save(); }
        }

        /// <summary>
        /// Builds a new list of new SaveLocation objects under the lock, so callers can edit the
        /// copies without touching settings. Edits take effect only when passed back through
        /// AddOrUpdateSaveLocation.
        /// </summary>
        public List<AntConfigManager.SaveLocation> SaveLocationCopies()
        {
            List<AntConfigManager.SaveLocation> list;
            lock (syncRoot)
            {
                List<AntConfigManager.SaveLocation> list2 = new List<AntConfigManager.SaveLocation>();
                foreach (AntConfigManager.SaveLocation current in this.settings.SaveLocations)
                {
                    // The copy constructor reads through the getters, so copies are normalized:
                    // Extensions "mp3 aac" becomes "MP3 AAC", Domains are lower-cased, and a
                    // general entry's Name becomes "General".
                    list2.Add(new AntConfigManager.SaveLocation(current));
                }
                list = list2;
            }
            return list;
        }


        /// <summary>
        /// Defaults to Ask.
        /// </summary>
        public RestartChoice GetChecksumFailOption()
        {
            lock (syncRoot) { return settings.ChecksumFailOption; }
        }

        public void SetChecksumFailOption(RestartChoice value)
        {
            lock (syncRoot)
            {

                this.settings.ChecksumFailOption = value;

                Save();
            }
        }


        public bool GetUseLastModifiedDate()
        {
            lock (syncRoot) { return settings.UseLastModifiedDate; }
        }

        public void SetUseLastModifiedDate(bool value)
        {
            lock (syncRoot) { settings.UseLastModifiedDate = value; Save(); }
        }


        /// <summary>
        /// Returns a new list, so callers cannot reorder or change the stored history.
        /// </summary>
        public List<string> GetRecentFolders()
        {
            lock (syncRoot)
            {
                return new List<string>(this.settings.RecentFolders);
            }
        }

        /// <summary>
        /// Keeps the most recent folder first, with no duplicates and at most 10 entries. With ten
        /// folders and "D" at position 4, adding "D" moves it to the front and the count stays 10.
        /// Adding a new folder to ten entries drops the oldest one at the end.
        /// </summary>
        public void AddRecentFolder(string value)
        {
            lock (syncRoot)
            {
                // Contains and Remove use exact string equality, so folders that differ only by
                // case or a trailing slash are kept as separate entries.
                if (this.settings.RecentFolders.Contains(value))
                {
                    this.settings.RecentFolders.Remove(value);
                }

                this.settings.RecentFolders.Insert(0, value);

                while (this.settings.RecentFolders.Count > 10)
                {
                    this.settings.RecentFolders.RemoveAt(this.settings.RecentFolders.Count - 1);
                }

                Save();

            }
        }


        /// <summary>
        /// Defaults to Ask.
        /// </summary>
        public PromptAction GetDownloadExistsAction()
        {
            lock (syncRoot)
            {
                return settings.DownloadExistsAction;
            }
        }

        public void SetDownloadExistsAction(PromptAction value)
        {
            lock (syncRoot)
            {
                settings.DownloadExistsAction = value;
                Save();
            }
        }



        /// <summary>
        /// Default 3; no range check is applied.
        /// </summary>
        public int GetMaxChecksumFailRestarts()
        {
            lock (syncRoot) { return settings.MaxChecksumFailRestarts; }
        }

        public void SetMaxChecksumFailRestarts(int value)
        {
            lock (syncRoot) { settings.MaxChecksumFailRestarts = value; Save(); }
        }


        /// <summary>
        /// Null in a fresh ConfigData until a theme is stored.
        /// </summary>
        public string GetCurrentTheme()
        {
            lock (syncRoot) { return this.settings.CurrentTheme; }
        }

        public void SetCurrentTheme(string value)
        {
            lock (syncRoot)
            {

                this.settings.CurrentTheme = value;

                Save();
            }
        }


        /// <summary>
        /// Returns the stored dictionary itself, which is null in a fresh ConfigData. Callers must
        /// check for null, and their edits go straight into settings.
        /// </summary>
        public Dictionary<string, GridColumn> GetGridColumns()
        {
            lock (syncRoot)
            {
                return this.settings.GridColumns;
            }
        }

        /// <summary>
        /// Stores the caller's dictionary reference and saves.
        /// </summary>
        public void SetGridColumns(Dictionary<string, GridColumn> value)
        {
            lock (syncRoot)
            {
                this.settings.GridColumns = value;

                Save();

            }
        }


        /// <summary>
        /// Defaults to ExecuteFile.
        /// </summary>
        public ContextAction GetDoubleClickAction()
        {
            lock (syncRoot) { return settings.DoubleClickAction; }
        }

        public void SetDoubleClickAction(ContextAction value)
        {
            lock (syncRoot)
            {

                this.settings.DoubleClickAction = value;

                Save();
            }
        }


        /// <summary>
        /// The key binding getters return the stored objects themselves. LoadSettings fills each
        /// one with a single default key when it is null.
        /// </summary>
        public KeyBinding GetReverseDefaultDownloadActionKeys()
        {
            lock (syncRoot) { return this.settings.ReverseDefaultDownloadActionKeys; }
        }

        /// <summary>
        /// Stores the reference as given. A null is accepted here, saved, and replaced by the
        /// default binding on the next LoadSettings.
        /// </summary>
        public void SetReverseDefaultDownloadActionKeys(KeyBinding value)
        {
            lock (syncRoot)
            {
                this.settings.ReverseDefaultDownloadActionKeys = value;

                Save();
            }
        }


        public KeyBinding GetDisableDNKeys()
        {
            lock (syncRoot) { return this.settings.DisableDNKeys; }
        }

        public void SetDisableDNKeys(KeyBinding value)
        {
            lock (syncRoot)
            {
                this.settings.DisableDNKeys = value;

                Save();

            }
        }

        public KeyBinding GetForceDNKeys()
        {
            lock (syncRoot) { return this.settings.ForceDNKeys; }
        }

        public void SetForceDNKeys(KeyBinding value)
        {
            lock (syncRoot)
            {
                this.settings.ForceDNKeys = value;

                Save();

            }
        }




        public sealed partial class ConfigData
        {
            /// <summary>
            /// Null by default; GetGridColumns hands out this reference directly.
            /// </summary>
            private Dictionary<string, GridColumn> gridColumns;

            private int maxConcurrentDownloads;

            private bool useLastModifiedDate;

            private List<string> recentFolders;

            private string currentTheme;

            /// <summary>
            /// Starts empty, then the constructor overwrites it with DefaultDownloadLocation.
            /// </summary>
            private string downloadFolder = string.Empty;

            private RestartChoice checksumFailOption;

            private int maxChecksumFailRestarts;

            private RateLimit maxDownloadRate;

            private string appVersion;

            private PromptAction downloadExistsAction;

            private AntConfigManager.WindowRect mainWindow;

            /// <summary>
            /// The timeout fields hold seconds; ApplyNetworkTimeouts converts them to milliseconds.
            /// </summary>
            private int connectionTimeout;

            private int connectionTimeoutRetry;

            /// <summary>
            /// Per-browser flags. A browser absent from the map counts as enabled in
            /// IsBrowserEnabled.
            /// </summary>
            private Dictionary<BrowserEnum, bool> browsersEnabled;

            private ContextAction doubleClickAction;

            private bool allBrowsersEnabled;

            private App.Views.DownloadList.ListStyle listStyle;

            private AddMode defaultAddDownloadAction;

            private KeyBinding disableDNKeys;

            private KeyBinding forceDNKeys;

            private KeyBinding reverseDefaultDownloadActionKeys;

            /// <summary>
            /// Remembered rectangle for each list style, read and written through the WindowSize
            /// overloads.
            /// </summary>
            private Dictionary<App.Views.DownloadList.ListStyle, AntConfigManager.WindowRect> windowSizes;

            private int serverTimeout;

            private int serverTimeoutRetry;

            private bool enableMediaParsing;

            private AntConfigManager.WindowRect logWindow;

            private AntConfigManager.WindowRect dropWindow;

            private bool dropWindowVisible;

            private bool hideNonCompletedDownloadFiles;

            private string clipboardMonitorExtensions;

            private string monitorIgnoreWebsites;

            private string monitorIgnoreExtensions;

            private bool autoRemoveCompletedDownloads;

            private int dropWindowOpacity;

            private AntConfigManager.WindowRect summaryWindow;

            private bool summaryWindowVisible;

            private int summaryWindowOpacity;

            private bool supressHideWindowMessage;

            private string userAgent;

            private bool monitorClipboard;

            private bool autoFillDownloadFromClipboard;

            private bool showAlertsForDownloads;

            private bool startMinimized;

            private bool queueRunning;

            private int maxConnections;

            private bool logWindowVisible;

            private bool deleteData;

            private bool shredData;

            private int shredPasses;

            private bool showDownloadComplete;

            private bool logAlwaywsOnTop;

            private bool mainAlwaysOnTop;

            private bool showGettingStarted;

            /// <summary>
            /// Order matters here: GuidForFileExtension and GuidForUrl return the first match, and
            /// the general entry is inserted at index 0.
            /// </summary>
            private List<AntConfigManager.SaveLocation> saveLocations;

            private ProxyConfiguration proxyConfig;

            private string clipboardMediaSites;

            private string languageGuid;

            private bool checkUpdatesOnStartup;

            private bool offerBetaUpgrades;

            private string virusScannerProgram;

            private string virusScannerParams;

            /// <summary>
            /// Sets every default for a fresh settings object. This covers both the field
            /// initializer in AntConfigManager and the null fallback in LoadSettings. Reading
            /// DefaultDownloadLocation here may create a folder on disk.
            /// </summary>
            public ConfigData()
            {
                this.AppVersion = Guid.NewGuid().ToString();
                // Creates the download folder on disk as a side effect, or stores an empty string
                // if that fails. In that case the DownloadFolder getter falls back to FolderPaths.
                this.DownloadFolder = ConfigData.DefaultDownloadLocation;
                this.QueueRunning = true;
                this.MainWindow = new AntConfigManager.WindowRect();
                this.LogWindow = new AntConfigManager.WindowRect();
                this.DropWindow = new AntConfigManager.WindowRect();
                this.SummaryWindow = new AntConfigManager.WindowRect();
                this.AutoFillDownloadFromClipboard = true;
                this.ShowAlertsForDownloads = true;
                this.MonitorClipboard = true;
                this.ShredPasses = 10;
                this.ShowGettingStarted = true;
                this.DropWindowVisible = false;
                this.DropWindowOpacity = 75;
                this.SummaryWindowOpacity = 100;
                this.SummaryWindowVisible = true;
                // All in seconds: 20 s connection, 120 s server, and 20 s and 60 s for the two
                // retry values.
                this.ConnectionTimeout = 20;
                this.ServerTimeout = 120;
                this.ConnectionTimeoutRetry = 20;
                this.ServerTimeoutRetry = 60;
                this.MaxConcurrentDownloads = 3;
                this.MaxDownloadRate = new RateLimit();
                this.SaveLocations = new List<AntConfigManager.SaveLocation>();
                this.MaxConnections = 10;
                this.AutoRemoveCompletedDownloads = false;
                this.ProxyConfig = new ProxyConfiguration();
                // The @{...} placeholders are stored as literal text; nothing in this class
                // substitutes them.
                this.UserAgent = "Ant-Download-Manager/@{JT.AntDownloadManager.Version} (@{MachineCode}) @{JT.AntDownloadManager.BuildID}";
                // Space-separated extensions in lower case, without dots.
                this.ClipboardMonitorExtensions = "50 3gp 7z aa ac ace aif aiff apk apdf appimage asf avi bat bin bz2 bzip css csv dmg doc docx epub exe exe flac flv gz gzip hwp img iso jar list m3u m4a m4b m4v md7 mid midi mkv mmip mov mp3 mp4 mpg mpga pdf pkg ra ram rar rpm rtf run rzip tgz torrent txt wav webm wma wmv z zip tbz tbz2 txt m4r torrent";
                this.ClipboardMediaSites = "watch? video youtube.com y2u.be";
                this.CheckUpdatesOnStartup = true;
                this.OfferBetaUpgrades = false;
                this.ListStyle = App.Views.DownloadList.ListStyle.Grid;
                // Starting sizes for each list style: Console is tall and narrow at 450 by 650,
                // Grid is wide at 700 by 450. Left and Top stay 0.
                this.WindowSizes = new Dictionary<App.Views.DownloadList.ListStyle, AntConfigManager.WindowRect>
            {

                {
                    App.Views.DownloadList.ListStyle.Console,
                    new AntConfigManager.WindowRect
                    {

                        Width = 450.0,
                        Height = 650.0
                    }
                }, 
                {
                    App.Views.DownloadList.ListStyle.Grid,
                    new AntConfigManager.WindowRect
                    {

                        Width = 700.0,
                        Height = 450.0
                    }
                }
            };


                this.DefaultAddDownloadAction = AddMode.QuickAdd;



                // GetGridColumns returns null until SetGridColumns stores a dictionary.
                this.GridColumns = null;
                this.EnableMediaParsing = true;
                this.AllBrowsersEnabled = true;
                this.DoubleClickAction = ContextAction.ExecuteFile;
                this.ShowDownloadComplete = true;
                this.ChecksumFailOption = RestartChoice.Ask;


                this.MaxChecksumFailRestarts = 3;


                this.RecentFolders = new List<string>();

                this.DownloadExistsAction = PromptAction.Ask;
                this.UseLastModifiedDate = false;
            }

            /// <summary>
            /// Computed on each read. It returns the Downloads folder from FolderPaths, or a folder
            /// under the user's Personal folder when that comes back empty, and creates the
            /// directory each time. Any exception, including a null folder result, is logged and
            /// turns the result into an empty string.
            /// </summary>
            public static string DefaultDownloadLocation
            {
                get
                {
                    try
                    {

                        String result = FolderPaths.GetFolder(FolderKind.Downloads);


                        if (result.Length == 0)
                        {

                            String path;
                            path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                            // The fallback is the relative subpath "Ant/Download" joined onto the
                            // Personal special folder.
                            result = System.IO.Path.Combine(path, "Ant/Download");
                        }


                        // CreateDirectory does nothing for an existing directory and also creates
                        // missing parent folders, so repeated reads do not fail.
                        Directory.CreateDirectory(result);

                        return result;

                    }
                    catch (Exception ex)
                    {
                        // The translated message and the exception go to the log, and execution
                        // then reaches the empty-string return below.
                        global::lanlevex.LoggingBO.Instance.Log(ninja.LanguageEngine.GetInstance().TranslationByKey("Could not create Ant Download Save Folder, Defaulting to Executing Path."), 1, ex);
                    }


                    return String.Empty;
                }
            }


            public Dictionary<string, GridColumn> GridColumns
            {
                get
                {
                    return this.gridColumns;
                }

                set
                {
                    this.gridColumns = value;
                }
            }


            public int MaxConcurrentDownloads
            {
                get
                {
                    return this.maxConcurrentDownloads;
                }

                set
                {
                    this.maxConcurrentDownloads = value;
                }
            }


            public bool UseLastModifiedDate
            {
                get
                {
                    return this.useLastModifiedDate;
                }

                set
                {
                    this.useLastModifiedDate = value;
                }
            }


            public List<string> RecentFolders
            {
                get
                {
                    return this.recentFolders;
                }

                set
                {
                    this.recentFolders = value;
                }
            }


            public string CurrentTheme
            {
                get
                {
                    return this.currentTheme;
                }

                set
                {
                    this.currentTheme = value;
                }
            }



            /// <summary>
            /// Never returns an empty stored value: a null or empty field is replaced on each read
            /// by the FolderPaths Downloads folder, which is not created here. The setter stores
            /// whatever it gets, including null.
            /// </summary>
            public string DownloadFolder
            {
                get
                {
                    if (this.downloadFolder == null || this.downloadFolder.Length == 0)
                    {
                        return FolderPaths.GetFolder(FolderKind.Downloads);
                    }

                    return this.downloadFolder;

                }
                set
                {
                    this.downloadFolder = value;
                }

            }


            public RestartChoice ChecksumFailOption
            {

                get
                {
                    return this.checksumFailOption;
                }

                set
                {
                    this.checksumFailOption = value;
                }

            }


            public int MaxChecksumFailRestarts
            {

                get
                {
                    return this.maxChecksumFailRestarts;
                }

                set
                {
                    this.maxChecksumFailRestarts = value;
                }

            }


            /// <summary>
            /// Holds both the rate and its Enabled flag, read and written through AntConfigManager.
            /// </summary>
            public RateLimit MaxDownloadRate
            {

                get
                {
                    return this.maxDownloadRate;
                }

                set
                {
                    this.maxDownloadRate = value;
                }

            }


            public string AppVersion
            {
                get
                {
                    return this.appVersion;
                }

                set
                {
                    this.appVersion = value;
                }

            }


            public PromptAction DownloadExistsAction
            {
                get
                {
                    return this.downloadExistsAction;
                }

                set
                {
                    this.downloadExistsAction = value;
                }
            }


            public AntConfigManager.WindowRect MainWindow
            {
                get
                {
                    return this.mainWindow;
                }
                set
                {
                    this.mainWindow = value;
                }
            }


            public int ConnectionTimeout
            {
                get
                {
                    return this.connectionTimeout;
                }
                set
                {
                    this.connectionTimeout = value;
                }
            }


            public int ConnectionTimeoutRetry
            {
                get
                {
                    return this.connectionTimeoutRetry;
                }
                set
                {
                    this.connectionTimeoutRetry = value;
                }
            }


            public Dictionary<BrowserEnum, bool> BrowsersEnabled
            {
                get
                {
                    return this.browsersEnabled;
                }
                set
                {
                    this.browsersEnabled = value;
                }
            }

            public ContextAction DoubleClickAction
            {
                get
                {
                    return this.doubleClickAction;
                }
                set
                {
                    this.doubleClickAction = value;
                }
            }


            public bool AllBrowsersEnabled
            {
                get
                {
                    return this.allBrowsersEnabled;
                }
                set
                {
                    this.allBrowsersEnabled = value;
                }
            }


            public App.Views.DownloadList.ListStyle ListStyle
            {
                get
                {
                    return this.listStyle;
                }
                set
                {
                    this.listStyle = value;
                }
            }


            public AddMode DefaultAddDownloadAction
            {
                get
                {
                    return this.defaultAddDownloadAction;
                }
                set
                {
                    this.defaultAddDownloadAction = value;
                }
            }


            public KeyBinding DisableDNKeys
            {
                get
                {
                    return this.disableDNKeys;
                }
                set
                {
                    this.disableDNKeys = value;
                }
            }


            public KeyBinding ForceDNKeys
            {
                get
                {
                    return this.forceDNKeys;
                }
                set
                {
                    this.forceDNKeys = value;
                }
            }


            public KeyBinding ReverseDefaultDownloadActionKeys
            {
                get
                {
                    return this.reverseDefaultDownloadActionKeys;
                }
                set
                {
                    this.reverseDefaultDownloadActionKeys = value;
                }
            }


            public Dictionary<App.Views.DownloadList.ListStyle, AntConfigManager.WindowRect> WindowSizes
            {
                get
                {
                    return this.windowSizes;
                }
                set
                {
                    this.windowSizes = value;
                }
            }


            public int ServerTimeout
            {
                get
                {
                    return this.serverTimeout;
                }
                set
                {
                    this.serverTimeout = value;
                }
            }


            public int ServerTimeoutRetry
            {
                get
                {
                    return this.serverTimeoutRetry;
                }
                set
                {
                    this.serverTimeoutRetry = value;
                }
            }


            public bool EnableMediaParsing
            {
                get
                {
                    return this.enableMediaParsing;
                }
                set
                {
                    this.enableMediaParsing = value;
                }
            }


            public AntConfigManager.WindowRect LogWindow
            {
                get
                {
                    return this.logWindow;
                }
                set
                {
                    this.logWindow = value;
                }
            }


            public AntConfigManager.WindowRect DropWindow
            {
                get
                {
                    return this.dropWindow;
                }
                set
                {
                    this.dropWindow = value;
                }
            }


            public bool DropWindowVisible
            {
                get
                {
                    return this.dropWindowVisible;
                }
                set
                {
                    this.dropWindowVisible = value;
                }
            }


            public bool HideNonCompletedDownloadFiles
            {
                get
                {
                    return this.hideNonCompletedDownloadFiles;
                }
                set
                {
                    this.hideNonCompletedDownloadFiles = value;
                }
            }


            public string ClipboardMonitorExtensions
            {
                get
                {
                    return this.clipboardMonitorExtensions;
                }
                set
                {
                    this.clipboardMonitorExtensions = value;
                }
            }


            public string MonitorIgnoreWebsites
            {
                get
                {
                    return this.monitorIgnoreWebsites;
                }
                set
                {
                    this.monitorIgnoreWebsites = value;
                }
            }


            public string MonitorIgnoreExtensions
            {
                get
                {
                    return this.monitorIgnoreExtensions;
                }
                set
                {
                    this.monitorIgnoreExtensions = value;
                }
            }


            public bool AutoRemoveCompletedDownloads
            {
                get
                {
                    return this.autoRemoveCompletedDownloads;
                }
                set
                {
                    this.autoRemoveCompletedDownloads = value;
                }
            }


            public int DropWindowOpacity
            {
                get
                {
                    return this.dropWindowOpacity;
                }
                set
                {
                    this.dropWindowOpacity = value;
                }
            }


            public AntConfigManager.WindowRect SummaryWindow
            {
                get
                {
                    return this.summaryWindow;
                }
                set
                {
                    this.summaryWindow = value;
                }
            }


            public bool SummaryWindowVisible
            {
                get
                {
                    return this.summaryWindowVisible;
                }
                set
                {
                    this.summaryWindowVisible = value;
                }
            }


            public int SummaryWindowOpacity
            {
                get
                {
                    return this.summaryWindowOpacity;
                }
                set
                {
                    this.summaryWindowOpacity = value;
                }
            }


            public bool SupressHideWindowMessage
            {
                get
                {
                    return this.supressHideWindowMessage;
                }
                set
                {
                    this.supressHideWindowMessage = value;
                }
            }


            public string UserAgent
            {
                get
                {
                    return this.userAgent;
                }
                set
                {
                    this.userAgent = value;
                }
            }


            public bool MonitorClipboard
            {
                get
                {
                    return this.monitorClipboard;
                }
                set
                {
                    this.monitorClipboard = value;
                }
            }


            public bool AutoFillDownloadFromClipboard
            {
                get
                {
                    return this.autoFillDownloadFromClipboard;
                }
                set
                {
                    this.autoFillDownloadFromClipboard = value;
                }
            }


            public bool ShowAlertsForDownloads
            {
                get
                {
                    return this.showAlertsForDownloads;
                }
                set
                {
                    this.showAlertsForDownloads = value;
                }
            }


            public bool StartMinimized
            {
                get
                {
                    return this.startMinimized;
                }
                set
                {
                    this.startMinimized = value;
                }
            }


            public bool QueueRunning
            {
                get
                {
                    return this.queueRunning;
                }
                set
                {
                    this.queueRunning = value;
                }
            }


            public int MaxConnections
            {
                get
                {
                    return this.maxConnections;
                }
                set
                {
                    this.maxConnections = value;
                }
            }


            public bool LogWindowVisible
            {
                get
                {
                    return this.logWindowVisible;
                }
                set
                {
                    this.logWindowVisible = value;
                }
            }


            public bool DeleteData
            {
                get
                {
                    return this.deleteData;
                }
                set
                {
                    this.deleteData = value;
                }
            }


            public bool ShredData
            {
                get
                {
                    return this.shredData;
                }
                set
                {
                    this.shredData = value;
                }
            }


            public int ShredPasses
            {
                get
                {
                    return this.shredPasses;
                }
                set
                {
                    this.shredPasses = value;
                }
            }


            public bool ShowDownloadComplete
            {
                get
                {
                    return this.showDownloadComplete;
                }
                set
                {
                    this.showDownloadComplete = value;
                }
            }


            public bool LogAlwaywsOnTop
            {
                get
                {
                    return this.logAlwaywsOnTop;
                }
                set
                {
                    this.logAlwaywsOnTop = value;
                }
            }


            public bool MainAlwaysOnTop
            {
                get
                {
                    return this.mainAlwaysOnTop;
                }
                set
                {
                    this.mainAlwaysOnTop = value;
                }
            }


            public bool ShowGettingStarted
            {
                get
                {
                    return this.showGettingStarted;
                }
                set
                {
                    this.showGettingStarted = value;
                }
            }


            public List<AntConfigManager.SaveLocation> SaveLocations
            {
                get
                {
                    return this.saveLocations;
                }
                set
                {
                    this.saveLocations = value;
                }
            }


            public ProxyConfiguration ProxyConfig
            {
                get
                {
                    return this.proxyConfig;
                }
                set
                {
                    this.proxyConfig = value;
                }
            }


            public string ClipboardMediaSites
            {
                get
                {
                    return this.clipboardMediaSites;
                }
                set
                {
                    this.clipboardMediaSites = value;
                }
            }


            public string LanguageGuid
            {
                get
                {
                    return this.languageGuid;
                }
                set
                {
                    this.languageGuid = value;
                }
            }


            public bool CheckUpdatesOnStartup
            {
                get
                {
                    return this.checkUpdatesOnStartup;
                }
                set
                {
                    this.checkUpdatesOnStartup = value;
                }
            }


            public bool OfferBetaUpgrades
            {
                get
                {
                    return this.offerBetaUpgrades;
                }
                set
                {
                    this.offerBetaUpgrades = value;
                }
            }


            public string VirusScannerProgram
            {
                get
                {
                    return this.virusScannerProgram;
                }
                set
                {
                    this.virusScannerProgram = value;
                }
            }


            public string VirusScannerParams
            {
                get
                {
                    return this.virusScannerParams;
                }
                set
                {
                    this.virusScannerParams = value;
                }
            }
        }

        /// <summary>
        /// Position and size of a window, kept as doubles that all start at 0.
        /// </summary>
        public sealed class WindowRect
        {
            private double width;

            private double height;

            private double left;

            private double top;

            public double Width
            {
                get
                {
                    return this.width;
                }
                set
                {
                    this.width = value;
                }
            }

            public double Height
            {
                get
                {
                    return this.height;
                }
                set
                {
                    this.height = value;
                }
            }

            public double Left
            {
                get
                {
                    return this.left;
                }
                set
                {
                    this.left = value;
                }
            }

            public double Top
            {
                get
                {
                    return this.top;
                }
                set
                {
                    this.top = value;
                }
            }

            /// <summary>
            /// Raises a width or height below that of a fresh rectangle back to it.
            /// </summary>
            public void MakeSureSizeIsAtLeastDefault()
            {
                // A fresh WindowRect has width and height 0, so this raises only negative values,
                // for example -5 to 0. A stored 300 by 200 is left unchanged.
                WindowRect defaults = new WindowRect();
                if (this.width < defaults.width) this.width = defaults.width;
                if (this.height < defaults.height) this.height = defaults.height;
            }
        }


        /// <summary>
        /// One download destination: a folder plus the extensions and domains that route files to
        /// it, identified by its Guid.
        /// </summary>
        public sealed class SaveLocation
        {
            protected String name;

            private string extensions;

            private string domains;

            private string location;

            private bool isGeneral;

            private string guid;


            /// <summary>
            /// All strings start null and IsGeneral false. MatchesFilterList treats a null
            /// Extensions or Domains as matching nothing.
            /// </summary>
            public SaveLocation()
            {
            }


            /// <summary>
            /// Copies through the public getters, so the copy holds the normalized forms:
            /// upper-case Extensions, lower-case Domains, and the Name "General" for a general
            /// entry. refLocation must not be null.
            /// </summary>
            public SaveLocation(AntConfigManager.SaveLocation refLocation)
            {
                this.Domains = refLocation.Domains;
                this.Guid = refLocation.Guid;
                this.Extensions = refLocation.Extensions;
                this.IsGeneral = refLocation.IsGeneral;
                this.Location = refLocation.Location;
                this.Name = refLocation.Name;

            }


            /// <summary>
            /// A general entry reports "General" whatever name is stored. The stored name is kept
            /// and is returned again if IsGeneral is cleared.
            /// </summary>
            public string Name
            {
                get
                {
                    if (this.IsGeneral)
                    {
                        return "General";
                    }


                    return this.name;
                }
                set
                {
                    this.name = value;
                }
            }


            /// <summary>
            /// Returned upper-cased on each read, while the stored text keeps its case; null stays
            /// null.
            /// </summary>
            public string Extensions
            {
                get
                {

                    if (this.extensions == null)
                    {
                        return null;
                    }

                    return this.extensions.ToUpper();
                }
                set
                {
                    this.extensions = value;
                }
            }


            /// <summary>
            /// Returned lower-cased on each read. Null stays null, which MatchesFilterList treats
            /// as no match.
            /// </summary>
            public string Domains
            {
                get
                {

                    if (this.domains == null)
                    {
                        return null;
                    }


                    return this.domains.ToLower();


                }
                set
                {
                    this.domains = value;
                }
            }


            public string Location
            {
                get
                {
                    return this.location;
                }
                set
                {
                    this.location = value;

                }
            }


            /// <summary>
            /// Marks the catch-all entry created by CheckForDefaultAntSaveLocation.
            /// AddOrUpdateSaveLocation keeps this true for an entry already stored as general.
            /// </summary>
            public bool IsGeneral
            {
                get
                {
                    return this.isGeneral;
                }
                set
                {
                    this.isGeneral = value;
                }
            }


            /// <summary>
            /// Key used by AddOrUpdateSaveLocation, RemoveSaveLocation and both lookups.
            /// AddOrUpdateSaveLocation fills a null or empty value with a new GUID string.
            /// </summary>
            public string Guid
            {

                get
                {
                    return this.guid;
                }
                set
                {
                    this.guid = value;
                }
            }
        }
    }
}
