/*
 * Lets the user enter or paste a media link, checks it, and loads its downloadable variants
 * through Misc.loadUrl, whose callback processUrlResult passes the first result to processUrlData.
 * That method adds MP3 conversion entries, builds the audio, video and all-extension lists, and
 * fills the filter combo. Choosing a filter fills the format combo, and choosing a format fills
 * mediaPicker with the matching entries. Downloading queues the picked entry through startCombine;
 * for a video-only pick it also queues the best MP4 audio track and a combine job that joins the
 * two. The entry held in m_screenData and the three extension lists are the state these steps
 * share, so the filters only work once a load has finished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using useful.Controls.TextBoxWithWatermark;
using draveNo;
using ant.download.api;
using System.IO;
using lanlevex.api;
using ninja;
using MahApps.Metro.Controls;
using easy.vpn.BO;
using App.Views;
using ant.download;
using Misc = easy.vpn.BO.Misc;

namespace lanlevex {
    public sealed partial class AddMediaWindow : MetroWindow {
        /// <summary>
        /// The loaded media entry. Its Children, including the MP3 entries added in processUrlData,
        /// back both combos and the picker list, and invokeDownload searches them for an audio
        /// track.
        /// </summary>
        private AntMediaEntry m_screenData;
        /// <summary>
        /// Filter chosen in filterCombo; cb_subtype_SelectionChanged ignores format changes until
        /// this is set.
        /// </summary>
        private FilterItem m_selectedCodec;
        /// <summary>
        /// These three hold the distinct, upper-cased extensions of the audio-only children, of all
        /// other children, and of every child. processUrlData rebuilds them on each load, and the
        /// one that matches the chosen filter becomes formatCombo's items.
        /// </summary>
        private List<string> m_audios = new List<string>();
        private List<string> m_videos = new List<string>();
        private List<string> m_all = new List<string>();
        /// <summary>
        /// Link to load when the window opens. Only the Loaded handler reads it, so SetInitialUrl
        /// has to run before the window loads.
        /// </summary>
        private string m_initialUrl;

        public AddMediaWindow() {
            InitializeComponent();

            Loaded += new RoutedEventHandler(AddMediaWindow_Loaded);
        }

        /// <summary>
        /// Brings the window forward and loads the initial link, or any clipboard text if there is
        /// none. LoadUrl still checks whichever text is used, so clipboard text that GetValidUrl
        /// rejects ends in the invalid-URL message.
        /// </summary>
        void AddMediaWindow_Loaded(object sender, RoutedEventArgs e) {
            BringWindowToTop();


            searchBox.Focus();

            this.Title = LanguageEngine.GetInstance().TranslationByKey("add_media_dialog_title");

            // An initial link wins over the clipboard; the return keeps clipboard text from
            // replacing it.
            if (GetInitialUrl() != null && GetInitialUrl().Length > 0) {
                LoadUrl(GetInitialUrl());
                return;
            }

            //If no InitialUrl try to pick one from clipboard

            string u = Misc.getClipboardText();

            if (u != null && u.Length > 0)
                LoadUrl(u);
        }

        private void BringWindowToTop() {
            // Topmost keeps the window above other windows, and Activate gives it focus.
            Topmost = true;
            Activate();
        }

        /// <summary>
        /// Reloads whatever the search box holds, since a null link leaves its text in use.
        /// </summary>
        protected void HandleRefresh(object sender, EventArgs e) {
            LoadUrl(null);
        }

        private void bt_close_Click(object sender, RoutedEventArgs e) {
            Close();
        }

        /// <summary>
        /// Callers pass the message text first and the caption second. Both go to ShowConfirm in
        /// reverse order, together with this window.
        /// </summary>
        public bool ConfirmWithWindow(string n, string v, AntConfirmWindow.AntConfirmMode l) {
            return Misc.ShowConfirm(v, n, l, this);
        }

        /// <summary>
        /// Returns null when the application's main window is not a dalreVelWindow, because of the
        /// as cast.
        /// </summary>
        protected dalreVelWindow GetMainAppWindow() {
            return Application.Current.MainWindow as dalreVelWindow;
        }

        /// <summary>
        /// A non-empty link replaces the search box text and puts the caret at its end; a null or
        /// empty link makes the current box text the address. The results reach processUrlResult
        /// through the callback.
        /// </summary>
        public void LoadUrl(string link) {
            String u = searchBox.Text;

            if (link != null && link.Length > 0) {
                u = link;
                searchBox.Text = link;
                searchBox.CaretIndex = searchBox.Text.Length;
            }

            // GetValidUrl takes the address by ref, so the value passed to loadUrl is the one it
            // returns.
            if (!Misc.GetValidUrl(ref u)) {
                ConfirmWithWindow(LanguageEngine.GetInstance().TranslationByKey("enter_valid_url"), LanguageEngine.GetInstance().TranslationByKey("error"), AntConfirmWindow.AntConfirmMode.OK);
                return;
            }

            Misc.loadUrl(u, false, String.Empty, String.Empty, processUrlResult, this);
        }

        /// <summary>
        /// Works on response and m_screenData as the same object, so the entries inserted here also
        /// show up in the later passes over response.Children.
        /// </summary>
        private void processUrlData(AntMediaEntry response) {
            m_screenData = response;

            // ToArray takes a snapshot before any insert, so the loop walks only the original
            // children. Example: a WEBM child with audio bitrate 128 yields an "Mp3 Audio With
            // <title>" entry at the front of the list, while an MP3 or M4A child, or one with
            // audio bitrate 0, yields nothing.
            var children = response.Children.Where(x => x.VideoOnly == false && x.AudioBitrate != 0 && x.Extension.ToUpper() != "MP3" && x.Extension.ToUpper() != "M4A").ToArray();

            foreach (AntMediaEntry c in children) {
                // The synthetic entry reuses the source's URL, filename and length. Its Options
                // are what startCombine reads to decide on an MP3 conversion, and AudioOnly true
                // places it under the Audio filter.
                AntMediaEntry a = new AntMediaEntry() { Title = String.Format("Mp3 Audio With {0}", c.Title), Extension = "MP3", MediaType = AntMediaEntry.antMediaTypes.VideoOnly, VideoOnly = false, AudioBitrate = c.AudioBitrate, AudioOnly = true, Length = c.Length, Filename = c.Filename, DownloadUrl = c.DownloadUrl, Options = "Mp4Compatible:Audio", Resolution = 0 };

                m_screenData.Children.Insert(0, a);
            }

            // The entries inserted above sit in the same list, so this finds one whenever any
            // child qualified. The fallback runs only when no child qualified and the response
            // brought no MP3 child of its own.
            AntMediaEntry mp3Item = response.Children.FirstOrDefault(x => x.Extension.ToUpper() == "MP3");

            if (mp3Item == null) {
                // PickBestEntry chooses an MP3 source from the whole entry, and its result is
                // wrapped the same way as above.
                AntMediaEntry mp3 = AntMediaResolver.PickBestEntry(m_screenData, MediaFormat.MP3, 0);

                AntMediaEntry a = new AntMediaEntry() { Title = String.Format("Mp3 Audio With {0}", mp3.Title), Extension = "MP3", MediaType = AntMediaEntry.antMediaTypes.VideoOnly, VideoOnly = false, AudioBitrate = mp3.AudioBitrate, AudioOnly = true, Filename = mp3.Filename, DownloadUrl = mp3.DownloadUrl, Length = mp3.Length, Options = "Mp4Compatible:Audio", Resolution = 0 };

                m_screenData.Children.Insert(0, a);
            }

            List<FilterItem> rc = new List<FilterItem>();
            bool hasVideo = false;

            // New lists on each load, so extensions from an earlier link do not carry over.
            m_videos = new List<string>(); m_audios = new List<string>(); m_all = new List<string>();

            foreach (AntMediaEntry t in response.Children) {

                string extension = t.Extension.ToUpper();

                // Any child that is not audio-only, video-only ones included, counts as video and
                // makes the Video filter available.
                if (t.AudioOnly == false) {
                    hasVideo = true;

                    if (m_videos.FirstOrDefault(x => x == extension) == null) {
                        m_videos.Add(extension);
                    }
                }
                else {
                    if (m_audios.FirstOrDefault(x => x == extension) == null) {
                        m_audios.Add(extension);
                    }
                }

                if (m_all.FirstOrDefault(x => x == extension) == null) {
                    m_all.Add(extension);
                }
            }

            // OrderBy is stable, so extensions of equal rank keep the order they were first seen
            // in. Children WEBM, MP4, MP3, 3GP give MP4, MP3, WEBM, 3GP.
            m_audios = m_audios.OrderBy(x => getExtensionOrder(x)).ToList();
            m_videos = m_videos.OrderBy(x => getExtensionOrder(x)).ToList();
            m_all = m_all.OrderBy(x => getExtensionOrder(x)).ToList();

            // All and Audio are always offered; Video appears only when a child that is not
            // audio-only exists.
            rc.Add(new FilterItem() { Type = FilterKind.All, Name = LanguageEngine.GetInstance().TranslationByKey("All") });

            if (hasVideo) {
                rc.Add(new FilterItem() { Type = FilterKind.Video, Name = LanguageEngine.GetInstance().TranslationByKey("Video") });
            }

            rc.Add(new FilterItem() { Type = FilterKind.Audio, Name = LanguageEngine.GetInstance().TranslationByKey("Audio") });

            filterCombo.ItemsSource = rc;

            filterCombo.SelectedValue = FilterKind.All;
        }

        /// <summary>
        /// Sort rank for extensions, ignoring case: MP4 0, MP3 1, WEBM/3GP/M4A 2, anything else 3.
        /// </summary>
        private int getExtensionOrder(string t) {
            switch (t.ToUpper()) {
                case "MP4":
                    return 0;

                case "MP3":
                    return 1;

                case "WEBM":
                case "3GP":
                case "M4A":
                    return 2;

                default:
                    return 3;
            }
        }

        /// <summary>
        /// Shows the extension list for the chosen filter and selects its first entry, which is the
        /// highest-ranked extension.
        /// </summary>
        private void cb_mainMedeaType_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (e.AddedItems.Count == 0)
                return;

            m_selectedCodec = (FilterItem)e.AddedItems[0];

            switch (m_selectedCodec.Type) {
                case FilterKind.Audio:
                    formatCombo.ItemsSource = null;
                    formatCombo.ItemsSource = m_audios;
                    break;

                case FilterKind.Video:
                    formatCombo.ItemsSource = null;
                    formatCombo.ItemsSource = m_videos;
                    break;

                case FilterKind.All:
                    formatCombo.ItemsSource = null;
                    formatCombo.ItemsSource = m_all;
                    break;
            }

            formatCombo.SelectedIndex = 0;
        }

        /// <summary>
        /// Fills mediaPicker with the children that have the chosen extension. Under Audio or Video
        /// an entry's AudioOnly must also match, so video-only entries show under Video. Results
        /// are sorted by resolution, then by audio bitrate, both ascending.
        /// </summary>
        private void cb_subtype_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (e.AddedItems.Count == 0 || m_selectedCodec == null) {
                return;
            }

            string x = e.AddedItems[0] as string;

            if (m_selectedCodec.Type == FilterKind.All) {
                List<AntMediaEntry> coll = m_screenData.Children.Where(y => y.Extension.ToUpper() == x).OrderBy(y => y.Resolution).ThenBy(y => y.AudioBitrate).ToList();

                mediaPicker.updateListView(coll);
            }
            else {
                List<AntMediaEntry> querry = m_screenData.Children.Where(y => y.Extension.ToUpper() == x && y.AudioOnly == (m_selectedCodec.Type == FilterKind.Audio)).OrderBy(y => y.Resolution).ThenBy(y => y.AudioBitrate).ToList();

                mediaPicker.updateListView(querry);
            }
        }


        private void bt_download_Click(object sender, RoutedEventArgs e) {
            invokeDownload(true);
        }

        /// <summary>
        /// A video-only pick also needs sound. The audio-only entry with the highest bitrate whose
        /// extension contains mp4 is queued first, with the translated Audio title and useTemp on.
        /// A combine job, attached to the value returned when the video was queued, then merges
        /// that audio in and deletes the separate files. With no video-only pick or no matching
        /// audio entry, only the picked entry is queued. Close runs whenever an entry is selected.
        /// </summary>
        private void invokeDownload(bool closeWindow) {
            if (mediaPicker.getSelectedItem() == null)
                return;

            AntMediaEntry m = mediaPicker.getSelectedItem();
            String audio_mp4 = null;

            if (m.VideoOnly == true) {
                var bestAudio = m_screenData.Children
                    .Where(y => y.AudioOnly == true && y.Extension.ToLower().Contains("mp4"))
                    .OrderByDescending(y => y.AudioBitrate).FirstOrDefault();

                if (bestAudio != null) {
                    audio_mp4 = startCombine(bestAudio, true, LanguageEngine.GetInstance().TranslationByKey("Audio"));
                }
            }

            String video = startCombine(m, false);

            if (audio_mp4 != null) {
                AntDownloadManager.DownloadOptions c = new AntDownloadManager.DownloadOptions();

                c.setCombineConfig(new AntDownloadProcess.CombineConfig() { DeleteOriginalFiles = true, Type = MediaFormat.Combine });

                c.setTitle(LanguageEngine.GetInstance().TranslationByKey("Video"));
                c.setItems(new List<string>() { audio_mp4 });

                AntDownloadManager.getInstance().addDownloadingItem(video, c);
            }

            Close();
        }

        /// <summary>
        /// Queues one entry as a DownloadRequest and returns what
        /// AntDownloadManager.addDownloadingItem gives back; invokeDownload passes those values on
        /// to the combine job. searchBox.Text is recorded as the original filename, so the link in
        /// the box at download time goes with the request.
        /// </summary>
        private String startCombine(AntMediaEntry megaItem, bool useInfoIndexAsFileName, string title = null) {
            AntDownloadProcess.CombineConfig convert = null;

            // Options of the form Mp4Compatible:<format>, as on the synthetic MP3 entries, add an
            // MP3 conversion that deletes the downloaded source. Any other Options, or a format
            // that parses to None, are downloaded unchanged.
            if (megaItem.Options != null && megaItem.Options.Length > 0) {
                string[] parts = megaItem.Options.Split(':');
                MediaFormat format = MediaFormat.None;

                if (parts.Length == 2 && parts[0] == "Mp4Compatible")
                    Enum.TryParse<MediaFormat>(parts[1], out format);

                if (format != MediaFormat.None)
                    convert = new AntDownloadProcess.CombineConfig() { DeleteOriginalFiles = true, Type = MediaFormat.MP3 };
            }

            DownloadRequest lgdownload = new DownloadRequest();
            lgdownload.setUrl(megaItem.DownloadUrl);
            lgdownload.setFilename(megaItem.Filename);
            lgdownload.setOriginalFilename(searchBox.Text);
            lgdownload.setIncremental(true);
            lgdownload.setUseTemp(useInfoIndexAsFileName);
            lgdownload.setCombineConfig(convert);
            lgdownload.setTitle(title);
            lgdownload.setLength(megaItem.Length);

            // The general save location is the default target.
            var cFolder = Singleton<AntConfigManager>.GetInstance().SaveLocationCopies()
                .FirstOrDefault(x => x.IsGeneral == true);

            //Save location

            lgdownload.setSaveLocation(cFolder.Location);

            // GuidForFileExtension gives a path string for this filename. When that string starts
            // with the path of a non-general save location, the target becomes the path
            // getRelativePathFrom derives from that location and the general one.
            string myLastFolderForReletaivePath = Singleton<AntConfigManager>.GetInstance().GuidForFileExtension(megaItem.Filename);

            if (myLastFolderForReletaivePath != null && myLastFolderForReletaivePath.Length > 0) {
                var lastSaveLocation = Singleton<AntConfigManager>.GetInstance().SaveLocationCopies()
                    .FirstOrDefault(delegate(AntConfigManager.SaveLocation n) {
                        // IndexOf returning 0 is a prefix test; it is case-sensitive and uses the
                        // current culture.
                        return n.IsGeneral == false && myLastFolderForReletaivePath.IndexOf(n.Location) == 0;
                    });

                if (lastSaveLocation != null) {
                    string last = Misc.getRelativePathFrom(lastSaveLocation.Location, cFolder.Location);

                    lgdownload.setSaveLocation(last);
                }
            }

            // Joining and normalizing the folder and the filename, then keeping only the last
            // segment, drops any folder parts carried in the filename itself.
            string combined = Misc.getNormalPath(Path.Combine(lgdownload.getSaveLocation(), lgdownload.getFilename()));
            lgdownload.setFilename(Path.GetFileName(combined));

            return AntDownloadManager.getInstance().addDownloadingItem(lgdownload);
        }

        /// <summary>
        /// Queues the picked entry the same way the download button does.
        /// </summary>
        private void bt_later_Click(object sender, RoutedEventArgs e) {
            invokeDownload(false);
        }

        public string GetInitialUrl() {
            return m_initialUrl;
        }

        public void SetInitialUrl(string value) {
            m_initialUrl = value;
        }

        /// <summary>
        /// A paste into the URL box queues the current selection right away, as the download button
        /// does.
        /// </summary>
        private void tb_url_LinkIsPaste(object sender, LinkActionEventArgs e) {
            invokeDownload(true);
        }

        /// <summary>
        /// Enter loads the address in the search box.
        /// </summary>
        private void tb_url_KeyDown(object sender, KeyEventArgs e) {
            if (e.Key == Key.Return)
                LoadUrl(null);
        }

        void chb_alwaysAsk_Checked(object sender, RoutedEventArgs e) {
        }

        /// <summary>
        /// Callback given to Misc.loadUrl. With no media it clears and hides the picker panel and
        /// shows the not-found message unless the result is already handled. Otherwise it shows the
        /// panel and uses only the first media entry. It always returns true.
        /// </summary>
        private bool processUrlResult(Misc.UrlLoadResult result) {
            if (result.Media.Count == 0) {
                mediaPicker.ListControl.ItemsSource = null;
                mediaPanel.Visibility = Visibility.Collapsed;

                if (!result.isHandled()) {
                    ConfirmWithWindow(LanguageEngine.GetInstance().TranslationByKey("no_media_found"), LanguageEngine.GetInstance().TranslationByKey("no_media_title"), AntConfirmWindow.AntConfirmMode.OK);
                }

                searchBox.Focus();
            }
            else {
                mediaPanel.Visibility = Visibility.Visible;
                processUrlData(result.Media[0]);
            }

            return true;
        }

        /// <summary>
        /// Audio and Video also filter entries by AudioOnly in cb_subtype_SelectionChanged, while
        /// All filters by extension only.
        /// </summary>
        public enum FilterKind {
            Video,
            Audio,
            All

        }

        /// <summary>
        /// Item in filterCombo: Type picks the extension list and the entry filter, and Name is the
        /// translated text shown.
        /// </summary>
        public sealed class FilterItem {
            private FilterKind m_type;
            private string m_name;

            public FilterItem() {

            }

            public FilterKind Type {
                get {
                    return m_type;
                }
                set {
                    m_type = value;
                }
            }

            public string Name {
                get {
                    return m_name;
                }
                set {
                    m_name = value;
                }
            }
        }
    }
}
