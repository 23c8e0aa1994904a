/*
 * A WPF control that takes a download from a typed URL to a queued entry, and also shows and
 * updates the details of an existing entry. It has two panels. For a new download, Reset fills the
 * add panel from the host-set properties. AddDownloadNext then validates the URL and checks for
 * duplicates, and CheckDownload probes the address behind a progress dialog.
 * ShowAddDownloadContinue moves the add panel's choices into the details panel, and
 * ConfirmAddDownload hands an AntNewDownloadInfo to AntDownloadManager. For an existing entry,
 * Reset fills the details panel and Button_ConfirmUpdate writes the changes back. Shared state is
 * EditingEntry, _addHeaders, _defaultFilename and _currentDownloadInfo, and Reset subscribes to
 * the main window's list updates, which CallClose unsubscribes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Policy;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;

using draveNo;
using ant.download;
using ant.download.api;
using ninja;

using lanlevex.api;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using easy.vpn.BO;
using ant.download.BO.enums;

namespace lanlevex
{
    /// <summary>
    /// Interaction logic for AddDownloadControl.xaml
    /// </summary>
    public partial class AddDownloadControl : UserControl
    {
        /// <summary>
        /// True while an existing entry is shown. EditDownload_Url_TextChanged skips its
        /// save-location matching while this is set, so editing an entry's URL never changes its
        /// folder.
        /// </summary>
        bool InDownloadEditMode { get; set; }

        /// <summary>
        /// The entry shown for editing, or null for a new download. Button_ConfirmUpdate only uses
        /// its Guid and looks up the live entry again in AntDownloadManager.
        /// </summary>
        public AntDownloadEntry EditingEntry { get; set; }

        /// <summary>
        /// A filename forced onto the probe result in the CheckDownload callback. It comes from
        /// Filename in Reset, or from AntNewDownloadInfo.DestFilename in AddDownloadNext.
        /// </summary>
        string _defaultFilename = String.Empty;

        bool _isMedia = false;

        public AddDownloadControl()
        {
            InitializeComponent();

            // Loaded rebuilds the checksum list and then calls Reset, so the form is set up again
            // each time WPF raises Loaded.
            Loaded += AddDownloadWindow_Loaded;

            DisableUpdateDest = false;
        }

        /// <summary>
        /// Raised by CallClose. The control never closes its own window, so the host must handle
        /// this.
        /// </summary>
        public event EventHandler<EventArgs> OnClose;
        /// <summary>
        /// Raised by SetEditMode with a translated header, so the host can show "add" or "details"
        /// in its own title bar.
        /// </summary>
        public event EventHandler<SetTitleEventArgs> OnSetTitle;

        public class SetTitleEventArgs : EventArgs
        {
            public string Title { get; set; }
        }

        /// <summary>
        /// Each Reset adds one OnListUpdated subscription and each call here removes one, so Reset
        /// and CallClose are meant to come in pairs.
        /// </summary>
        protected void CallClose()
        {
            if (OnClose != null)
                OnClose(this, new EventArgs());

            if (MainWindow != null)
                MainWindow.OnListUpdated -= MainWindow_OnListUpdated;
        }

        protected void SetTitle(string title)
        {
            if (OnSetTitle != null)
                OnSetTitle(this, new SetTitleEventArgs { Title = title });
        }

        void MainWindow_OnListUpdated(object sender, EventArgs e)
        {
            UpdateCombos();
        }

        /// <summary>
        /// Reloads the queue and save-location lists of both panels, and reloads each login box's
        /// domains from the host of its own URL box. This lets changes made in other windows, such
        /// as a new queue or a saved login, show up here.
        /// </summary>
        void UpdateCombos()
        {
            AddDownload_Queue.ReloadCurrent();
            EditDownload_Queue.ReloadCurrent();

            AddDownload_Login.LoadDomains(GetHost(AddDownload_Url.Text));
            EditDownload_Login.LoadDomains(GetHost(EditDownload_Url.Text));

            EditDownload_SaveTo.ReloadCurrent();
            AddDownload_SaveTo.ReloadCurrent();
        }

        /// <summary>
        /// Called from DalreVelWindow
        /// </summary>
        public void Reset(AntDownloadEntry download = null)
        {
            // Any exception raised while setting up is caught and dropped, so the form is left as
            // far as setup got.
            try
            {
                EditingEntry = download;
                
                // Reset view
                EditDownload_Dialog.Visibility = Visibility.Hidden;
                AddDownload_Dialog.Visibility = Visibility.Visible;
                
                // Start download settings
                AddDownload_InsertDownloadAtTop.IsChecked = false;
                AddDownload_StartPaused.IsChecked = false;
                
                // Edit download settings
                EditDownload_InsertDownloadAtTop.IsChecked = false;
                EditDownload_StartPaused.IsChecked = false;

                // The list-updated handler keeps the combos current while the form is open.
                // CallClose detaches it again.
                if (MainWindow != null)
                    MainWindow.OnListUpdated += MainWindow_OnListUpdated;

                AddDownload_SaveTo.Reset();
                EditDownload_SaveTo.Reset();

                // Existing entry: the details panel opens, and Save is enabled only when the entry
                // is not downloading right now.
                if (EditingEntry != null)
                {
                    // Fill edit screen
                    SetEditMode(true, !EditingEntry.IsDownloading);
                    ShowEditDownload(EditingEntry);
                    EditDownload_Url.Focus();
                }
                else
                {
                    // Set to default
                    SetEditMode(false, true);
                    // New downloads start with md5 as the checksum algorithm. This relies on the
                    // items added in AddDownloadWindow_Loaded.
                    ChecksumType.SelectedValue = ChecksumAlgoEnum.md5;

                    // New, clear screen
                    AddDownload_Url.Focus();

                    // Cleared on every reset, so a filename from an earlier use of the control
                    // does not carry over when Filename is empty.
                    _defaultFilename = string.Empty;

                    // Default filename
                    if (Filename != null && Filename != String.Empty)
                    {
                        _defaultFilename = Filename;
                    }

                    // Headers
                    _addHeaders = Headers;

                    // Clear textboxes
                    AddDownload_Url.Text = "";
                    AddDownload_Login.UsernameBox.Text = string.Empty;
                    AddDownload_Login.PasswordInput.Password = string.Empty;
                    AddDownload_Login.RememberMe.IsChecked = false;

                    // Select default queue
                    AddDownload_Queue.Reload(string.Empty);

                    // The Referer property is the default. A "Referer" entry in the headers
                    // overrides it and is then removed from _addHeaders, so from here on the
                    // referer travels only through the Referer text box.
                    AddDownload_Referer.Text = Referer;
                    AddDownload_Login.LoadDomains("");
                    if (_addHeaders != null && _addHeaders.ContainsKey("Referer"))
                    {
                        AddDownload_Referer.Text = _addHeaders["Referer"];
                        _addHeaders.Remove("Referer");
                    }

                    // The clipboard is used only when the setting is on and no StartUrl was given.
                    // A non-empty StartUrl below would overwrite it anyway.
                    if (AntSingleton<AntConfigManager>.Instance.GetAutoFillDownloadFromClipboard())
                    {
                        if (StartUrl == null || StartUrl.Length == 0)
                        {
                            var clipboardUrl = Misc.GetClipboardUrl();
                            if (clipboardUrl.Length > 0)
                            {
                                AddDownload_Url.Text = clipboardUrl;
                            }
                        }
                    }

                    if (StartUrl != null && StartUrl != string.Empty)
                    {
                        AddDownload_Url.Text = StartUrl;
                    }

                    // Options can preselect a media conversion in the details panel before the
                    // user continues.
                    ProcessDownloadOptions(Options);

                    // Straight to verify
                    if (StarightToVerify)
                    {
                        AddDownloadNext(true);
                    }
                }
            }
            catch (Exception)
            {
            }

        }

        void AddDownloadWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Cleared first because Loaded can fire more than once. Each item carries its enum
            // value in Tag.
            ChecksumType.Items.Clear();
            var types = EnumUtil.GetValues<ChecksumAlgoEnum>();
            foreach (var t in types)
            {
                ChecksumType.Items.Add(
                    new ComboBoxItem
                    {
                        Content = t.ToString(),
                        Tag = t
                    }
                );
            }

            // Passing EditingEntry lets a host set the entry before the control loads and get the
            // details panel on first display.
            Reset(EditingEntry);
        }


        /// <summary>
        /// Display download details form and populate
        /// </summary>
        /// <param name="download">download details</param>
        void ShowEditDownload(AntDownloadEntry download)
        {
            // Null leaves the panels as they are.
            if (download == null)
            {
                return;
            }

            AddDownload_SaveTo.Reload(null);
            EditDownload_SaveTo.Reload(null);

            EditingEntry = download;

            // Edit mode not dialog
            SetEditMode(true, !download.IsDownloading);

            // Strip folder from path
            EditDownload_SaveTo.FolderText = Misc.DirectoryFromPath(download.Destination);

            // Main download details
            EditDownload_Url.Text = download.Source;
            EditDownload_Login.UsernameBox.Text = download.Username;
            EditDownload_Login.PasswordInput.Password = download.Password;
            EditDownload_Referer.Text = download.Referer;
            EditDownload_Queue.Reload(download.QueueGuid);

            // Login details
            EditDownload_Login.RememberMe.IsChecked = (download.Username != null && download.Username.Length > 0);

            // Start download settings
            EditDownload_InsertDownloadAtTop.IsChecked = false;
            EditDownload_StartPaused.IsChecked = false;

            ChecksumType.SelectedValue = download.ChecksumAlgo;
            EditDownload_SaveTo.FilenameText = Misc.FilenameFromPath(download.Destination);
            EditDownload_MD5Checksum.Text = download.MD5;
            EditDownload_SaveTo.Reload(download.CategoryGuid);

            // Rate limit download
            EditDownload_DownloadRate.Enabled = download.MaxDownloadRateEnabled;
            EditDownload_DownloadRate.DownloadRate = download.MaxDownloadRateKbps;

            // Media
            EditDownload_MediaConversion.Load(download.MediaConversion);

            AddDownload_Dialog.Visibility = Visibility.Collapsed;
            EditDownload_Dialog.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Options is a semicolon-separated list of key:value pairs with a case-insensitive key.
        /// For "convertTo:mp3;x" the parts are "convertTo:mp3" and "x". The first splits into two
        /// pieces and matches "convertto". "x" has only one piece and is skipped, and so is a value
        /// that itself contains a colon. Only "convertto" is recognised.
        /// </summary>
        void ProcessDownloadOptions(string options)
        {
            if (options == null || options.Length == 0)
            {
                return;
            }

            string[] parts = options.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

            foreach (string v in parts)
            {
                var kv = v.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                if (kv.Length == 2)
                {
                    switch (kv[0].ToLower())
                    {
                        // convertTo:mp3
                        case "convertto":
                            // mp3
                            AntMediaConversionType type = AntMediaConversionType.None;
                            // This TryParse overload is case-sensitive and ignores its result. On
                            // failure, type becomes default(AntMediaConversionType), and that
                            // value is still applied below.
                            Enum.TryParse(kv[1], out type);
                            EditDownload_MediaConversion.SelectedType = type;
                            // Whenever a convertTo pair is present, the originals are marked for
                            // deletion after conversion.
                            EditDownload_MediaConversion.DeleteOriginalFiles.IsChecked = true;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Misc.GetValidUrl may rewrite the URL through ref. On success the rewritten form is
        /// written back to the box, so later reads of AddDownload_Url.Text see it. On failure an
        /// error is shown and false is returned.
        /// </summary>
        protected bool ValidateAddDownloadUrl()
        {
            var url = AddDownload_Url.Text;

            // Fix input
            if (Misc.GetValidUrl(ref url))
            {
                if (AddDownload_Url.Text != url)
                {
                    // Replace url
                    AddDownload_Url.Text = url;
                }

                return true;
            }

            ShowConfirm(LanguageEngine.GetInstance().TranslationByKey("Message_Error"), LanguageEngine.GetInstance().TranslationByKey("AddDownload_EnterUrl"), AntConfirmWindow.AntConfirmMode.OK);
            return false;
        }

        public bool ShowConfirm(string title, string desc, AntConfirmWindow.AntConfirmMode mode)
        {
            return Misc.ShowConfirm(title, desc, mode, this.GetParentWindow());
        }


        /// <summary>
        /// The progress dialog is shown asynchronously, and the probe runs in the continuation
        /// after it appears. Work that touches the UI is posted back through
        /// Dispatcher.BeginInvoke. onFinish runs only when the probe returns a stub; its bool
        /// result is ignored.
        /// </summary>
        protected void CheckDownload(string url, string un, string pw, string referer, Func<AntDownloadStub, bool> onFinish)
        {
            var progressController = this.GetParentMetroWindow().ShowProgressAsync(
                LanguageEngine.GetInstance().TranslationByKey("Misc_PleaseWait"),
                LanguageEngine.GetInstance().TranslationByKey("AddDownload_Checking"), false);

            AntDownloadStub downloadInfo = null;

            progressController.ContinueWith(p =>
                {
                    var controller = p.Result;
                    controller.SetCancelText(LanguageEngine.GetInstance().TranslationByKey("Button_Cancel"));

                    try
                    {
                        controller.SetCancelable(true);

                        downloadInfo = AntDownloadInfo.GetInfoAsync(url, un, pw, referer, _addHeaders, delegate(object s, AntDownloadInfo.GetInfoAsyncEventArgs args)
                        {
                            // The progress callback copies the dialog's cancel state into
                            // args.Cancelled, so pressing Cancel in the dialog can stop the probe.
                            args.Cancelled = controller.IsCanceled;
                        });

                        // Close big circle
                        controller.CloseAsync();

                        // A null result ends here without calling onFinish or showing a message,
                        // so the user stays on the add panel.
                        if (downloadInfo == null) return;
                        
                        // If the probe reported no final location, the requested URL is used as
                        // the final location.
                        if (downloadInfo.Info.FinalLocation == null)
                        {
                            downloadInfo.Info.FinalLocation = url;
                        }

                        // Cookies
                        string cookies = downloadInfo.Info.CookieHeader;
                        if (cookies != null && cookies.Length > 0)
                        {
                            if (_addHeaders == null)
                            {
                                _addHeaders = new Dictionary<string, string>();
                            }
                            if (_addHeaders.ContainsKey("Cookie"))
                            {
                                _addHeaders.Remove("Cookie");
                            }
                            _addHeaders.Add("Cookie", cookies);
                        }

                        this.Dispatcher.BeginInvoke(
                            new Action(
                                delegate
                                {
                                    onFinish(downloadInfo);
                                }
                            )
                        );
                    }
                    catch (Exception)
                    {
                        // Close big circle
                        try
                        {
                            controller.CloseAsync();
                        }
                        catch (Exception)
                        {
                        }
                        
                        // Call error handler
                        this.Dispatcher.BeginInvoke(
                            new Action(delegate
                            {
                                ShowConfirm(LanguageEngine.GetInstance().TranslationByKey("Message_Error"), LanguageEngine.GetInstance().TranslationByKey("Error_Unknown"), AntConfirmWindow.AntConfirmMode.OK);
                            }
                        )
                    );
                    }
                }
            );

        }

        /// <summary>
        /// Check url, get info, fill download form on success
        /// </summary>
        /// <param name="quickAdd">true is quickadd or false</param>
        /// <param name="info">optional settings to override existing settings</param>
        public void AddDownloadNext(bool quickAdd, AntNewDownloadInfo info = null)
        {
            // When info is given, URL validation is skipped. The fields are still read from the
            // form first.
            if (info == null && !ValidateAddDownloadUrl())
            {
                return;
            }

            var url = AddDownload_Url.Text;
            var username = AddDownload_Login.GetUsername();
            var password = AddDownload_Login.GetPassword();
            var referer = AddDownload_Referer.Text;

            // The duplicate check uses the URL from the text box, before info's values replace it.
            // Cancel stops here. Restart and Execute close the form. Any other result carries on.
            if (!IgnoreDuplicate)
            {
                // Check duplicate url
                var existAction = Misc.CheckExistingDownload(url, this.GetParentMetroWindow());
                if (existAction != null)
                {
                    switch (existAction)
                    {
                        case DownloadExistsActionEnum.Cancel:
                            return;

                        case DownloadExistsActionEnum.Restart:
                        case DownloadExistsActionEnum.Execute:
                            // Close
                            CallClose();
                            return;
                    }
                }
            }

            if (info != null)
            {
                url = info.Url;
                username = info.Username;
                password = info.Password;
                referer = info.Referer;

                AddDownload_Referer.Text = referer;
                
                // Default filename
                _defaultFilename = info.DestFilename;

                // A null MediaConversion keeps whatever the details panel already holds, such as a
                // type set by Options.
                if (info.MediaConversion != null)
                {
                    EditDownload_MediaConversion.Load(info.MediaConversion);
                }
            }

            this.CheckDownload(url, username, password, referer,
                downloadInfo =>
                {
                    // Default filename
                    if (_defaultFilename != null && _defaultFilename != String.Empty)
                    {
                        downloadInfo.Info.ContentDispositionFilename = _defaultFilename;
                    }

                    var confirmText = String.Format("{0}\n\n{1}", downloadInfo.ErrorText, LanguageEngine.GetInstance().TranslationByKey("AddDownload_ConfirmWithError"));
                    // Status OK goes straight on. Any other status is logged as a critical error,
                    // and the user is asked yes/no whether to continue with the error text shown.
                    switch (downloadInfo.Status)
                    {
                        case AntDownloadStub.AntDownloadHeaderStatus.OK:
                            ShowAddDownloadContinue(downloadInfo, quickAdd);
                            break;

                        default:

                            LoggingBO.Instance.Log(String.Format("{2} {0}, {1}", url, downloadInfo.ErrorText, LanguageEngine.GetInstance().TranslationByKey("Error_Download")), lanlevex.BO.LoggingType.LogLevel.CriticalError, null);

                            if (ShowConfirm(LanguageEngine.GetInstance().TranslationByKey("Message_Error"), confirmText, AntConfirmWindow.AntConfirmMode.YesNo))
                            {
                                ShowAddDownloadContinue(downloadInfo, quickAdd);
                            }

                            break;
                    }

                    return true;

                });
        }

        /// <summary>
        /// Switches to the details panel and copies the add panel's choices into it: start flags,
        /// referer, queue, save location and login. It stores the probe result in
        /// _currentDownloadInfo, which ConfirmAddDownload reads for CanResume and length, so this
        /// must run before any add confirmation.
        /// </summary>
        void ShowAddDownloadContinue(AntDownloadStub downloadInfo, bool quickAdd)
        {
            AddDownload_Dialog.Visibility = Visibility.Collapsed;
            EditDownload_Dialog.Visibility = Visibility.Visible;
            
            // Reset some settings
            EditDownload_InsertDownloadAtTop.IsChecked = AddDownload_InsertDownloadAtTop.IsChecked;
            EditDownload_StartPaused.IsChecked = AddDownload_StartPaused.IsChecked;

            _currentDownloadInfo = downloadInfo;
            EditDownload_SaveTo.CurrentDownloadInfo = downloadInfo;
            EditDownload_SaveTo.Reload(null);
            // The details URL is the location reported by the probe, not necessarily the text that
            // was typed.
            EditDownload_Url.Text = downloadInfo.Info.Location;
            EditDownload_Referer.Text = AddDownload_Referer.Text;
            EditDownload_Queue.Reload(AddDownload_Queue.SelectedGuid);

            EditDownload_SaveTo.DownloadUrl = EditDownload_Url.Text;
            EditDownload_SaveTo.CopyFrom(AddDownload_SaveTo);

            // Update save to filename to standard options
            if (AddDownload_SaveTo.FilenameText == null || AddDownload_SaveTo.FilenameText.Length == 0)
            {
                EditDownload_SaveTo.UpdateDestFilename();
            }

            EditDownload_Login.CopyFrom(AddDownload_Login);

            // Quick add
            if (quickAdd)
            {
                if (ConfirmAddDownload())
                {
                    try
                    {
                        CallClose();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Reads every field of the details panel, then stops at the first failed check and returns
        /// false, leaving the form open. The checks are: ValidateDownloadDetails, invalid filename
        /// characters, and a yes/no prompt when the target file already exists. On success it
        /// records the folder as recent, adds the download, refreshes the main list and closes.
        /// </summary>
        bool ConfirmAddDownload()
        {
            var url = EditDownload_Url.Text;
            var username = EditDownload_Login.GetUsername();
            var password = EditDownload_Login.GetPassword();
            var destFolder = EditDownload_SaveTo.FolderText;
            var destFilename = EditDownload_SaveTo.FilenameText;
            var insertAtTop = EditDownload_InsertDownloadAtTop.IsChecked.Value;
            var startPaused = EditDownload_StartPaused.IsChecked.Value;
            var md5Checksum = EditDownload_MD5Checksum.Text;
            var referer = EditDownload_Referer.Text;
            var queueGuid = EditDownload_Queue.SelectedGuid;
            var categoryGuid = EditDownload_SaveTo.SelectedGuid;
            var checksumAlgo = (ChecksumAlgoEnum)ChecksumType.SelectedValue;

            // Check valid values
            if (!ValidateDownloadDetails(url, destFilename, destFolder))
            {
                return false;
            }

            if (Misc.HasInvalidSystemFilenameChars(destFilename))
            {
                ShowConfirm(LanguageEngine.GetInstance().TranslationByKey("Message_Error"), LanguageEngine.GetInstance().TranslationByKey("AddDownload_DestInvalidChars") + " (\\,/,:,*,?,\",<,>,|)", AntConfirmWindow.AntConfirmMode.OK);
                return false;
            }

            // Check dest exist
            if (File.Exists(System.IO.Path.Combine(destFolder, destFilename)) && !ShowConfirm(LanguageEngine.GetInstance().TranslationByKey("Message_Confirm"), LanguageEngine.GetInstance().TranslationByKey("AddDownload_DestExistsConfirm"), AntConfirmWindow.AntConfirmMode.YesNo))
            {
                return false;
            }

            // Media convert & original delete
            AntDownloadProcess.AntMediaConversionInfo mci = EditDownload_MediaConversion.Save();

            // CanResume and Length come from the stored probe result. Headers carries _addHeaders,
            // including any Cookie added in CheckDownload.
            AntNewDownloadInfo addDownloadInfo = new AntNewDownloadInfo
            {
                Url = url,
                Username = username,
                Password = password,
                Md5 = md5Checksum,
                Referer = referer,
                DestFolder = destFolder,
                DestFilename = destFilename,
                InsertAtTop = insertAtTop,
                CanResume = _currentDownloadInfo.Info.CanResume,
                Length = _currentDownloadInfo.Info.LengthBytes,
                Headers = _addHeaders,
                QueueGuid = queueGuid,
                CategoryGuid = categoryGuid,
                MediaConversion = mci,
                Paused = startPaused,
                MaxDownloadRate =
                    new AntMaxDownloadRate
                    {
                        Enabled = this.EditDownload_DownloadRate.Enabled,
                        Rate = this.EditDownload_DownloadRate.DownloadRate
                    },

                IsMedia = IsMedia,
                ChecksumAlgo = checksumAlgo
            };

            AntSingleton<AntConfigManager>.Instance.AddRecentFolder(destFolder);

            AntDownloadManager.Instance.AddDownload(addDownloadInfo);

            // Update list
            MainWindow.UpdateDownloadList(true);

            CallClose();
            return true;
        }

        /// <summary>
        /// The checks run in this order: URL validity, then a non-empty filename, then the rate
        /// limit. For example, a download with the limit enabled and a rate of 0 fails the last
        /// check with a warning. Each failure shows its own message.
        /// </summary>
        bool ValidateDownloadDetails(string url, string destFilename, string destFolder)
        {
            // Validation
            if (!Misc.IsValidUrl(url))
            {
                ShowConfirm(LanguageEngine.GetInstance().TranslationByKey("Message_Error"), LanguageEngine.GetInstance().TranslationByKey("Download_EnterUrl"), AntConfirmWindow.AntConfirmMode.OK);
                return false;
            }

            if (destFilename.Length == 0)
            {
                ShowConfirm(LanguageEngine.GetInstance().TranslationByKey("Message_Warning"), LanguageEngine.GetInstance().TranslationByKey("Download_EnterDest"), AntConfirmWindow.AntConfirmMode.OK);
                return false;
            }

            if (EditDownload_DownloadRate.Enabled && EditDownload_DownloadRate.DownloadRate == 0)
            {
                ShowConfirm(LanguageEngine.GetInstance().TranslationByKey("Message_Warning"), LanguageEngine.GetInstance().TranslationByKey("Settings_RateError"), AntConfirmWindow.AntConfirmMode.OK);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Null when the application's main window is not a dalreVelWindow. Only CallClose and
        /// Reset check for null before using it.
        /// </summary>
        protected dalreVelWindow MainWindow
        {
            get
            {
                return Application.Current.MainWindow as dalreVelWindow;
            }
        }

        protected void Button_AddDownload_Continue(object sender, EventArgs e)
        {
            AddDownloadNext(false);
        }

        protected void Button_AddDownload_QuickAdd(object sender, EventArgs e)
        {
            AddDownloadNext(true);
        }

        /// <summary>
        /// mode true is the details view of an existing entry: the insert-at-top and start-paused
        /// boxes and the Add button are hidden, and Save is shown, enabled by canEdit. mode false
        /// is the add flow, with the opposite buttons. Both cases clear the login domain lists,
        /// select the first tab and show the panel that matches the mode.
        /// </summary>
        public void SetEditMode(bool mode, bool canEdit)
        {
            AddDownload_Login.LoadDomains("");
            EditDownload_Login.LoadDomains("");

            InDownloadEditMode = mode;
            AddDownloadTab.SelectedIndex = 0;
            EditDownload_SaveTo.SetEditMode(mode);

            if (mode)
            {
                SetTitle(LanguageEngine.GetInstance().TranslationByKey("Header_DownloadDetails"));
                
                EditDownload_InsertDownloadAtTop.Visibility = Visibility.Collapsed;
                EditDownload_StartPaused.Visibility = Visibility.Collapsed;
                AddDownloadButton.Visibility = Visibility.Collapsed;
                SaveDownlaodButton.Visibility = Visibility.Visible;
                EditDownload_Url.IsReadOnly = false;
                SaveDownlaodButton.IsEnabled = canEdit;
            }
            else
            {
                SetTitle(LanguageEngine.GetInstance().TranslationByKey("Header_AddDownload"));
                
                EditDownload_InsertDownloadAtTop.Visibility = Visibility.Visible;
                EditDownload_StartPaused.Visibility = Visibility.Visible;
                AddDownloadButton.Visibility = Visibility.Visible;
                SaveDownlaodButton.Visibility = Visibility.Collapsed;
                EditDownload_Url.IsReadOnly = false;
            }

            EditDownload_Dialog.Visibility = mode ? Visibility.Visible : Visibility.Collapsed;
            AddDownload_Dialog.Visibility = mode ? Visibility.Collapsed : Visibility.Visible;

        }

        /// <summary>
        /// As the URL is typed, the login box selects a saved login for that URL's host.
        /// </summary>
        private void AddDownload_Url_TextChanged(object sender, TextChangedEventArgs e)
        {
            AddDownload_Login.SelectDomain(GetHost(AddDownload_Url.Text));
        }

        /// <summary>
        /// The queue editor opens in the main window, and this control's window is recorded as the
        /// window to return to.
        /// </summary>
        private void Queue_OnAdd(object sender, DownloadQueueControl.DownloadQueueEventArgs args)
        {
            MainWindow.ReturnWindow = this.GetParentMetroWindow();
            MainWindow.ActivateWindow();
            MainWindow.OpenEditQueue(null);
        }

        private void Queue_OnEdit(object sender, DownloadQueueControl.DownloadQueueEventArgs args)
        {
            MainWindow.ReturnWindow = this.GetParentMetroWindow();
            MainWindow.ActivateWindow();
            MainWindow.OpenEditQueue(args.Entry);
        }

        private void Queue_OnDelete(object sender, DownloadQueueControl.DownloadQueueEventArgs args)
        {
            // Confirm
            if (!ShowConfirm(LanguageEngine.GetInstance().TranslationByKey("Message_Error"), LanguageEngine.GetInstance().TranslationByKey("EditQueue_ConfirmDelete"), AntConfirmWindow.AntConfirmMode.YesNo))
            {
                return;
            }

            // An empty Guid returns only after the user has already confirmed.
            if (args.Guid == null || args.Guid.Length == 0)
            {
                return;
            }


            MainWindow.DeleteQueue(args.Guid);
        }

        protected void Button_Close(object sender, EventArgs e)
        {
            CallClose();
        }


        protected string GetHost(string url)
        {
            Misc.GetValidUrl(ref url);

            Uri uri = null;
            Uri.TryCreate(url, UriKind.Absolute, out uri);
            if (uri == null)
            {
                return string.Empty;
            }

            return uri.Host;
        }

        protected bool SaveLogin(string url, AntLoginBox loginBox)
        {
            // The result goes to SuppressLoginRequest. It is true only after the login was stored for
            // the URL's host.
            if (!loginBox.RememberMe.IsChecked.Value) return false;

            // Normalising first lets a URL typed without its scheme still produce a host.
            Misc.GetValidUrl(ref url);

            string host = this.GetHost(url);

            // Not valid
            if (loginBox == null || url == null || host == null || host.Length == 0)
            {
                this.ShowConfirm(LanguageEngine.GetInstance().TranslationByKey("Message_Error"), LanguageEngine.GetInstance().TranslationByKey("EditLogin_EnterUrl"), AntConfirmWindow.AntConfirmMode.OK);
                return false;
            }

            // Save login
            AntSingleton<AntLoginManager>.Instance.Set(host, loginBox.GetUsername(), loginBox.GetPassword());

            UpdateCombos();

            return true;
        }

        protected void AddDownload_OnSaveLogin(object sender, AntLoginBox.CredentialRequestArgs args)
        {
            args.SuppressLoginRequest(SaveLogin(AddDownload_Url.Text, AddDownload_Login));
        }

        protected void EditDownload_OnSaveLogin(object sender, AntLoginBox.CredentialRequestArgs args)
        {
            args.SuppressLoginRequest(SaveLogin(EditDownload_Url.Text, EditDownload_Login));
        }

        /// <summary>
        /// In the add flow, each change to the details URL goes to both save-location controls. If
        /// the config maps the URL to a category, both controls are reloaded with it selected.
        /// </summary>
        private void EditDownload_Url_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Disable if in Editing mode
            if (InDownloadEditMode) return;

            TextBox textBox = sender as TextBox;
            if (textBox == null) return;

            AddDownload_SaveTo.DownloadUrl = textBox.Text;
            EditDownload_SaveTo.DownloadUrl = textBox.Text;

            string matchedCat = AntSingleton<AntConfigManager>.Instance.GuidForUrl(textBox.Text);
            if (matchedCat != null && matchedCat.Length > 0)
            {
                EditDownload_SaveTo.Reload(matchedCat);
                AddDownload_SaveTo.Reload(matchedCat);
            }
        }

        protected void OnAddSaveLocation(object sender, SaveLocationsControl.SaveLocationEventArgs args)
        {
            MainWindow.ReturnWindow = this.GetParentMetroWindow();
            MainWindow.ActivateWindow();
            MainWindow.OpenEditLocation(null);
        }

        protected void OnEditSaveLocation(object sender, SaveLocationsControl.SaveLocationEventArgs args)
        {
            // Finds the save location by Guid among the copies the config hands out. If none
            // matches, entry is null and null is passed to OpenEditLocation.
            var entry = AntSingleton<AntConfigManager>.Instance.SaveLocationCopies().FirstOrDefault(
                delegate(AntConfigManager.SaveLocation p)
                {
                    return p.Guid == args.Guid;
                }
            );

            MainWindow.ReturnWindow = this.GetParentMetroWindow();
            MainWindow.ActivateWindow();
            MainWindow.OpenEditLocation(entry);
        }

        protected void OnDeleteSaveLocation(object sender, SaveLocationsControl.SaveLocationEventArgs args)
        {
            if (!ShowConfirm(LanguageEngine.GetInstance().TranslationByKey("Message_Confirm"), LanguageEngine.GetInstance().TranslationByKey("EditCategory_ConfirmDelete"), AntConfirmWindow.AntConfirmMode.YesNo))
                return;

            // The combos are reloaded straight away so the deleted location disappears from both
            // panels.
            MainWindow.DeleteLocation(args.Guid);
            UpdateCombos();
        }

        private void Button_ConfirmAdd(object sender, RoutedEventArgs e)
        {
            ConfirmAddDownload();
        }

        /// <summary>
        /// Applies the details panel to an existing entry. If the entry is no longer in the
        /// manager's list, nothing happens and the form stays open.
        /// </summary>
        private void Button_ConfirmUpdate(object sender, RoutedEventArgs e)
        {
            // Edit download update

            // Validate
            if (EditingEntry == null)
            {
                return;
            }

            var editEntry = AntDownloadManager.Instance.List(true).FirstOrDefault(
                delegate(AntDownloadEntry p)
                {
                    return p.Guid == EditingEntry.Guid;
                }
            );

            if (editEntry == null)
            {
                return;
            }

            var url = EditDownload_Url.Text;
            var username = EditDownload_Login.GetUsername();
            var password = EditDownload_Login.GetPassword();
            var destFolder = EditDownload_SaveTo.FolderText;
            var destFilename = EditDownload_SaveTo.FilenameText;
            var md5Checksum = EditDownload_MD5Checksum.Text;
            var referer = EditDownload_Referer.Text;
            var categoryGuid = EditDownload_SaveTo.SelectedGuid;
            var queueGuid = EditDownload_Queue.SelectedGuid;
            var checksumAlgo = (ChecksumAlgoEnum)ChecksumType.SelectedValue;
            AntMaxDownloadRate maxDownloadRate = new AntMaxDownloadRate()
            {
                Enabled = EditDownload_DownloadRate.Enabled,
                Rate = EditDownload_DownloadRate.DownloadRate
            };

            // Check valid values
            if (!ValidateDownloadDetails(url, destFilename, destFolder))
            {
                return;
            }

            // Confirm change name
            var newDestination = System.IO.Path.Combine(destFolder, destFilename);
            // A changed path prompts only when the download has progress. For example,
            // PercentComplete 0 saves without asking. The comparison is exact, so a path that
            // differs only in letter case also counts as a change.
            if (newDestination != editEntry.Destination && editEntry.PercentComplete != 0)
            {
                var confirm = String.Format("{0}\n\n{1}", LanguageEngine.GetInstance().TranslationByKey("Download_ChangeFilename"), LanguageEngine.GetInstance().TranslationByKey("Message_AskConfirm"));
                bool result = ShowConfirm(LanguageEngine.GetInstance().TranslationByKey("Message_Warning"), confirm, AntConfirmWindow.AntConfirmMode.YesNo);
                if (!result)
                {
                    return;
                }
            }

            // The update is keyed by the live entry's Guid, and the media conversion is read fresh
            // from the panel.
            AntDownloadManager.Instance.UpdateDownload(editEntry.Guid,
                new AntDownloadManager.UpdateDownloadInfo
                {
                    Url = url,
                    DestFilename = destFilename,
                    DestFolder = destFolder,
                    Username = username,
                    Password = password,
                    Md5 = md5Checksum,
                    Referer = referer,
                    CategoryGuid = categoryGuid,
                    QueueGuid = queueGuid,
                    MaxDownloadRate = maxDownloadRate,
                    MediaConversion = EditDownload_MediaConversion.Save(),
                    ChecksumAlgo = checksumAlgo
                }
            );

            // Close window
            CallClose();
        }

        #region Properties

        /// <summary>
        /// The properties in this region are set by the host before Reset, which reads them only
        /// when starting a new download.
        /// </summary>
        public string StartUrl { get; set; }

        public Dictionary<string, string> Headers { get; set; }

        /// <summary>
        /// When true, Reset goes straight into the quick-add path.
        /// </summary>
        public bool StarightToVerify { get; set; }

        public string Filename { get; set; }

        public string Referer { get; set; }

        public string Options { get; set; }

        public bool IsMedia { get; set; }

        /// <summary>
        /// The constructor sets this to false, and the first key press in the destination filename
        /// box sets it to true.
        /// </summary>
        public bool DisableUpdateDest { get; set; }

        #endregion

        private void EditDownload_DestFilename_KeyDown(object sender, KeyEventArgs e)
        {
            DisableUpdateDest = true;
        }

        /// <summary>
        /// Set by ShowAddDownloadContinue and read by ConfirmAddDownload.
        /// </summary>
        private AntDownloadStub _currentDownloadInfo;

        /// <summary>
        /// Extra request headers for the probe and the new download. Reset sets them from Headers
        /// and CheckDownload adds cookies to them.
        /// </summary>
        private Dictionary<string, string> _addHeaders;

        #region Properties


        /// <summary>
        /// Check dupliates
        /// </summary>
        public bool IgnoreDuplicate { get; set; }

        #endregion

    }
}
