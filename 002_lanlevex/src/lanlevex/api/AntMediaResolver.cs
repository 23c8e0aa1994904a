/*
 * Turns a page URL into a list of downloadable media entries by running the YoutubeDL class on it
 * and reshaping the media and formats it reports. RunYoutubeDL sets up the run with proxy
 * arguments from the shared config and links cancellation to the caller's callback. On success,
 * BuildEntries makes one entry per usable format, either grouped under a parent per media item or
 * in a flat list. Sizes the tool leaves unknown come from a network probe through
 * Downloader.GetInfo, kept in a static, lock-guarded cache shared by all calls. The same callback
 * is polled during the tool run and during each probe, so the caller's handler can cancel either.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ant.download.api;
using ant.youtube;
using easy.vpn.BO;
using ProxyConfiguration = ant.download.api.AntProxyEntry;

namespace lanlevex.api
{
    public sealed class AntMediaResolver
    {
        /// <summary>
        /// A fresh instance goes to the caller's handler on each progress tick; the handler sets
        /// the flag to ask the running step to stop, and the flag is copied back to the tool or the
        /// probe as soon as the handler returns.
        /// </summary>
        public sealed class AntMediaResolverCallbackArgs : EventArgs
        {
            private bool cancelled;

            public bool IsCancelled()
            {
                return cancelled;
            }

            public void SetCancelled(bool value)
            {
                cancelled = value;
            }
        }

        /// <summary>
        /// Maps a download URL to its probed length. Null values are stored too, so a URL whose
        /// probe found no positive length is not probed again. The cache is static and shared by
        /// every resolve; nothing here removes entries, and every access goes through
        /// lengthCacheLock.
        /// </summary>
        private static Dictionary<string, long?> lengthCache = new Dictionary<string, long?>();
        private static object lengthCacheLock = new object();

        /// <summary>
        /// Runs the tool and returns the built entries on success. A warning, unsupported or error
        /// status logs the matching message and gives an empty list, and any exception also gives
        /// an empty list without logging.
        /// </summary>
        public static List<AntMediaEntry> Resolve(string URL, bool flatList, string firstArgument, string secondArgument, EventHandler<AntMediaResolverCallbackArgs> callback)
        {
            try
            {
                List<AntMediaEntry> list = null;
                YoutubeDL.YoutubeResult result = RunYoutubeDL(URL, firstArgument, secondArgument, callback);
                switch (result.GetStatus())
                {
                    case YoutubeDL.ResultStatus.Success:
                        return BuildEntries(result, flatList, URL, callback);
                    case YoutubeDL.ResultStatus.Warning:
                        LoggingBO.Instance.Log(Misc.Format(global::ninja.LanguageEngine.GetInstance().TranslationByKey(StringTable.Get(-1412741909)), URL), 3, null);
                        break;
                    case YoutubeDL.ResultStatus.NotSupported:
                        LoggingBO.Instance.Log(Misc.Format(global::ninja.LanguageEngine.GetInstance().TranslationByKey(StringTable.Get(-1412741947)), URL), 3, null);
                        break;
                    case YoutubeDL.ResultStatus.Error:
                        LoggingBO.Instance.Log(Misc.Format(global::ninja.LanguageEngine.GetInstance().TranslationByKey(StringTable.Get(-1412741923)), URL), 3, null);
                        break;
                }
                if (list == null || list.Count == 0)
                {
                    LoggingBO.Instance.Log(Misc.Format(global::ninja.LanguageEngine.GetInstance().TranslationByKey(StringTable.Get(-1412744393)), URL), 1, null);
                    return new List<AntMediaEntry>();
                }
                return (from x in list
                        orderby x.Title, x.Resolution, x.Extension
                        select x).ToList();
            }
            catch (Exception)
            {
                return new List<AntMediaEntry>();
            }
        }

        /// <summary>
        /// A new runner is created for each call, so the timeout, progress handler and proxy
        /// arguments set here apply only to this run. The proxy config is read each time, so a
        /// change takes effect on the next resolve.
        /// </summary>
        private static YoutubeDL.YoutubeResult RunYoutubeDL(string URL, string firstArgument, string secondArgument, EventHandler<AntMediaResolverCallbackArgs> callback)
        {
            YoutubeDL youtubeDL = new YoutubeDL();
            youtubeDL.SetTimeout(60000);
            EventHandler<YoutubeDL.CancelRequestEventArgs> value = delegate(object a, YoutubeDL.CancelRequestEventArgs b)
            {
                // Each progress tick hands the caller a fresh args object; a cancel flag the caller
                // sets on it is passed back to the tool's runner.
                if (callback != null)
                {
                    AntMediaResolverCallbackArgs args = new AntMediaResolverCallbackArgs();
                    callback(a, args);
                    b.SetCancel(args.IsCancelled());
                }
            };
            youtubeDL.AddProgressHandler(value);
            youtubeDL.SetExecutableDirectory(YoutubeDL.GetApplicationDirectory());
            // A null config, or a proxy type not handled below, leaves the extra arguments unset;
            // Disabled passes an empty string and UseIE passes null, which are two distinct values
            // for the runner.
            ProxyConfiguration proxy = Singleton<AntConfigManager>.GetInstance().GetProxyConfig();
            if (proxy != null)
            {
                switch (proxy.ProxyType)
                {
                    case ProxyConfiguration.ProxyTypes.Disabled:
                        youtubeDL.SetExtraArguments(string.Empty);
                        break;
                    case ProxyConfiguration.ProxyTypes.UseIE:
                        youtubeDL.SetExtraArguments(null);
                        break;
                    case ProxyConfiguration.ProxyTypes.HTTP:
                        // A null or empty username picks the format with address and port only;
                        // any other username adds both the username and the password to the
                        // arguments.
                        if (proxy.Username == null || proxy.Username.Length <= 0)
                        {
                            youtubeDL.SetExtraArguments(string.Format(StringTable.Get(-1412744338), proxy.Address, proxy.Port));
                        }
                        else
                        {
                            youtubeDL.SetExtraArguments(string.Format(StringTable.Get(-1412744429), proxy.Address, proxy.Port, proxy.Username, proxy.Password));
                        }
                        break;
                }
            }
            LoggingBO.Instance.Log(Misc.Format(global::ninja.LanguageEngine.GetInstance().TranslationByKey(StringTable.Get(-1412744379)), URL), 1, null);
            YoutubeDL.YoutubeResult result = youtubeDL.FetchMediaInfo(URL, firstArgument, secondArgument);
            return result;
        }

        /// <summary>
        /// Follows the same flow as Resolve, except that an exception is logged in full before the
        /// empty list is returned.
        /// </summary>
        public static List<AntMediaEntry> ResolveSafe(string URL, bool flatList, string firstArgument, string secondArgument, EventHandler<AntMediaResolverCallbackArgs> callback)
        {
            try
            {
                List<AntMediaEntry> list = null;
                YoutubeDL.YoutubeResult result = RunYoutubeDL(URL, firstArgument, secondArgument, callback);
                switch (result.GetStatus())
                {
                    case YoutubeDL.ResultStatus.Success:
                        return BuildEntries(result, flatList, URL, callback);
                    case YoutubeDL.ResultStatus.Warning:
                        LoggingBO.Instance.Log(Misc.Format(global::ninja.LanguageEngine.GetInstance().TranslationByKey(StringTable.Get(-1412741909)), URL), 3, null);
                        break;
                    case YoutubeDL.ResultStatus.NotSupported:
                        LoggingBO.Instance.Log(Misc.Format(global::ninja.LanguageEngine.GetInstance().TranslationByKey(StringTable.Get(-1412741947)), URL), 3, null);
                        break;
                    case YoutubeDL.ResultStatus.Error:
                        LoggingBO.Instance.Log(Misc.Format(global::ninja.LanguageEngine.GetInstance().TranslationByKey(StringTable.Get(-1412741923)), URL), 3, null);
                        break;
                }
                if (list == null || list.Count == 0)
                {
                    LoggingBO.Instance.Log(Misc.Format(global::ninja.LanguageEngine.GetInstance().TranslationByKey(StringTable.Get(-1412744393)), URL), 1, null);
                    return new List<AntMediaEntry>();
                }
                return (from x in list
                        orderby x.Title, x.Resolution, x.Extension
                        select x).ToList();
            }
            catch (Exception ex)
            {
                LoggingBO.Instance.Log(ex.ToString(), 1, null);
                return new List<AntMediaEntry>();
            }
        }

        /// <summary>
        /// Each media item gets one new GUID, shared by all entries made from it. Without flatList,
        /// a parent entry is built for each item and each accepted format becomes its child. With
        /// flatList, format entries go straight into the result and the item's own URL is then
        /// marked as default. For example, an item with three formats, one of them videoOnly, gives
        /// one parent with two children, or two flat entries plus the default handling.
        /// </summary>
        private static List<AntMediaEntry> BuildEntries(YoutubeDL.YoutubeResult result, bool flatList, string URL, EventHandler<AntMediaResolverCallbackArgs> callback)
        {
            List<AntMediaEntry> list = new List<AntMediaEntry>();
            foreach (YoutubeDL.MediaItem item in result.Media)
            {
                YoutubeDL.MediaItem media = item;
                AntMediaEntry antMediaEntry = null;
                string mediaGuid = System.Guid.NewGuid().ToString();
                if (!flatList)
                {
                    string text = string.Format(StringTable.Get(-1412727710), media.Title, media.Extension);
                    text = Misc.SafeFilename(text);
                    long? num = null;
                    // The parent's size comes from the format whose URL equals the item's URL, if
                    // there is one; formats with a null URL are ignored.
                    if (media.Formats != null)
                    {
                        YoutubeDL.FormatResult defaultFormat = (from x in media.Formats
                                                                where x.Url != null
                                                                select x).FirstOrDefault(delegate(YoutubeDL.FormatResult x)
                        {
                            return x.Url == media.Url;
                        });
                        if (defaultFormat != null)
                        {
                            num = defaultFormat.FileSize;
                        }
                    }
                    // A missing or non-positive size triggers a network probe; if the probe fails
                    // or is cancelled, the length stays at 0.
                    if (media.Url != null && (!num.HasValue || num <= 0))
                    {
                        num = GetContentLength(media.Url, URL, callback);
                    }
                    // A null height becomes resolution 0, which sorts before every real height.
                    antMediaEntry = new AntMediaEntry
                    {
                        Filename = text,
                        Resolution = (media.Height ?? 0),
                        DownloadUrl = media.Url,
                        IsDefault = true,
                        Title = media.Title,
                        Extension = media.Extension,
                        MediaGuid = mediaGuid,
                        Length = (num.HasValue ? num.Value : 0L)
                    };
                    if (media.Formats == null || media.Formats.Count == 0)
                    {
                        antMediaEntry.Children.Add(antMediaEntry);
                    }
                    list.Add(antMediaEntry);
                }
                if (media.Formats != null)
                {
                    foreach (YoutubeDL.FormatResult item2 in media.Formats)
                    {
                        // Formats whose URL is null, or whose URL does not start with the table
                        // prefix when compared in lower case, are skipped entirely.
                        if (item2.Url == null || !item2.Url.ToLower().StartsWith(StringTable.Get(-1412744354)))
                        {
                            continue;
                        }
                        string Filename = string.Format(StringTable.Get(-1412727710), media.Title, item2.Extension);
                        Filename = Misc.SafeFilename(Filename);
                        // One table string drives both flags: if the audio codec equals it the
                        // format is videoOnly, and if the video codec equals it the format is
                        // audioOnly. videoOnly formats are skipped below, so only the other
                        // formats become entries.
                        bool videoOnly = item2.AudioCodec != null && (item2.AudioCodec == StringTable.Get(-1412744277));
                        bool audioOnly = item2.VideoCodec != null && (item2.VideoCodec == StringTable.Get(-1412744277));
                        bool flag = false;
                        if (item2.FormatNote != null && item2.FormatNote.ToLower().Contains(StringTable.Get(-1412744268)))
                        {
                            flag = true;
                        }
                        if (videoOnly)
                        {
                            continue;
                        }
                        int audioBitrate = 0;
                        if (item2.AudioBitrate != null)
                        {
                            // When parsing fails, TryParse sets audioBitrate to 0, so a value such
                            // as 128k ends up as 0.
                            int.TryParse(item2.AudioBitrate, out audioBitrate);
                        }
                        AntMediaEntry antMediaEntry2 = new AntMediaEntry
                        {
                            Filename = Filename,
                            Resolution = (item2.Height ?? 0),
                            DownloadUrl = item2.Url,
                            VideoOnly = videoOnly,
                            AudioOnly = audioOnly,
                            AudioBitrate = audioBitrate,
                            Extension = item2.Extension,
                            Title = media.Title,
                            MediaGuid = mediaGuid,
                            Is3D = flag
                        };
                        // A non-zero size from the tool is used as it is; a missing or zero size
                        // is probed, and a failed probe gives 0.
                        long? num2 = item2.FileSize;
                        if (num2.HasValue)
                        {
                            num2 = item2.FileSize;
                            if (num2 != 0)
                            {
                                antMediaEntry2.Length = item2.FileSize.Value;
                            }
                            else
                            {
                                antMediaEntry2.Length = GetContentLength(antMediaEntry2.DownloadUrl, URL, callback) ?? 0;
                            }
                        }
                        else
                        {
                            antMediaEntry2.Length = GetContentLength(antMediaEntry2.DownloadUrl, URL, callback) ?? 0;
                        }
                        if (antMediaEntry != null)
                        {
                            antMediaEntry.Children.Add(antMediaEntry2);
                        }
                        else
                        {
                            list.Add(antMediaEntry2);
                        }
                    }
                }
                // The default marking below runs only in flat mode, since in grouped mode the
                // parent already has IsDefault set.
                if (!flatList)
                {
                    continue;
                }
                // If a format entry already has the item's URL, that entry becomes the default.
                // Otherwise a new default entry for the URL is added, with Length left at its
                // default because no probe is made here.
                if (media.Url != null)
                {
                    AntMediaEntry antMediaEntry3 = list.FirstOrDefault((AntMediaEntry x) => x.DownloadUrl == media.Url);
                    if (antMediaEntry3 != null)
                    {
                        antMediaEntry3.IsDefault = true;
                        continue;
                    }
                    string Filename2 = string.Format(StringTable.Get(-1412727710), media.Title, media.Extension);
                    Filename2 = Misc.SafeFilename(Filename2);
                    list.Add(new AntMediaEntry
                    {
                        Filename = Filename2,
                        Resolution = (media.Height ?? 0),
                        DownloadUrl = media.Url,
                        IsDefault = true,
                        Title = media.Title,
                        Extension = media.Extension,
                        MediaGuid = mediaGuid
                    });
                }
                else if (list.Count > 0)
                {
                    // With no item URL, the first entry of the whole list so far is marked, and
                    // that entry may come from an earlier media item.
                    list[0].IsDefault = true;
                }
            }
            // Only the top level is sorted; children keep the order in which the tool listed the
            // formats.
            list = (from x in list
                    orderby x.Title, x.Resolution, x.Extension
                    select x).ToList();
            return list;
        }

        /// <summary>
        /// The cache is checked under the lock, but the probe runs outside it, so two threads can
        /// probe the same URL at once. The ContainsKey check before adding keeps the first stored
        /// value, though each caller returns its own result. URL2 is the page URL, passed to the
        /// probe as the referer.
        /// </summary>
        private static long? GetContentLength(string URL, string URL2, EventHandler<AntMediaResolverCallbackArgs> callback)
        {
            try
            {
                lock (lengthCacheLock)
                {
                    if (lengthCache.ContainsKey(URL))
                    {
                        return lengthCache[URL];
                    }
                }
                DownloadRecord record = ProbeDownload(URL, URL2, callback);
                // A cancelled probe gives no record and is not cached, so a later resolve asks again.
                if (record == null)
                {
                    return null;
                }
                long? num = null;
                // Only a positive reported length counts; zero, a negative value or missing info
                // is cached as null.
                if (record.Info != null && record.Info.LengthBytes > 0)
                {
                    num = record.Info.LengthBytes;
                }
                lock (lengthCacheLock)
                {
                    if (!lengthCache.ContainsKey(URL))
                    {
                        lengthCache.Add(URL, num);
                    }
                    return num;
                }
            }
            catch (Exception ex)
            {
                // An exception is logged and gives null, and nothing is cached, so a later call
                // probes the URL again.
                LoggingBO.Instance.Log(StringTable.Get(-1412744257) + ex.ToString(), ex);
            }
            return null;
        }

        /// <summary>
        /// Asks Downloader.GetInfo for the download's details and links its progress events to the
        /// caller's handler the same way the tool run does, copying the handler's cancel flag onto
        /// each event.
        /// </summary>
        private static DownloadRecord ProbeDownload(string url, string referer, EventHandler<AntMediaResolverCallbackArgs> callback)
        {
            DownloadRecord record = Downloader.GetInfo(url, string.Empty, string.Empty, referer, null, delegate(object a, Downloader.ProgressEventArgs b)
            {
                if (callback != null)
                {
                    AntMediaResolverCallbackArgs args = new AntMediaResolverCallbackArgs();
                    callback(a, args);
                    b.Cancelled = args.IsCancelled();
                }
            });
            return record;
        }

        /// <summary>
        /// Returns the entry itself when it has at most one child or when the format is neither MP3
        /// nor WMA. For those two formats it returns the child ranked first by AudioOnly and then
        /// by the highest AudioBitrate: children for a combined format at bitrate 0, audio-only at
        /// 128 and audio-only at 160 give the audio-only 160 child.
        /// </summary>
        public static AntMediaEntry PickBestEntry(AntMediaEntry entry, MediaFormat format, int quality)
        {
            if (entry.Children.Count <= 1)
            {
                return entry;
            }
            if (format == MediaFormat.WMA || format == MediaFormat.MP3)
            {
                return entry.Children.OrderByDescending((AntMediaEntry x) => x.AudioOnly).ThenByDescending((AntMediaEntry x) => x.AudioBitrate).FirstOrDefault();
            }
            return entry;
        }
    }
}
