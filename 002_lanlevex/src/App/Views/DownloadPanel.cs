/*
 * A WPF control that collects a download's source URL, credentials, file name and options,
 * resolves them into a DownloadRecord behind a progress dialog, and then shows a details grid. In
 * that grid the target folder, queue, rate limit, hash type and conversion are confirmed and
 * handed to the download manager, either as a new request or as an update to an existing entry.
 * ShowEntry picks the flow: a null entry opens the add flow in mainGrid, seeded from properties
 * the caller set beforehand, while a given entry is loaded into detailsGrid in edit mode. Nested
 * context objects carry state from StartDownload into the async progress-dialog continuation.
 * OnClosed raises Closed and drops the settings subscription that ShowEntry makes on the main
 * window.
 */
using draveNo;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using System.Windows.Input;
using ant.download.api;
using lanlevex;
using easy.vpn.BO;

namespace App.Views
{
    /// <summary>
    /// Interaction logic for DownloadPanel.xaml
    /// </summary>
    public sealed partial class DownloadPanel : UserControl
    {
        /// <summary>
        /// True while an existing entry is being edited; SetMode sets it, and
        /// HandleTargetUrlChanged reads it to skip save-location syncing.
        /// </summary>
        private bool propertiesMode;
        /// <summary>
        /// Emptied on each add-flow ShowEntry, then filled from Filename or, in StartDownload, from
        /// a supplied request.
        /// </summary>
        private string requestedFileName = string.Empty;
        /// <summary>
        /// Forwarded unchanged to every new request built by AddDownload.
        /// </summary>
        private bool autoStart;
        /// <summary>
        /// Holds the same dictionary instance that GetPendingFiles returns, so removing a key here
        /// also removes it from the caller's dictionary. Whatever remains is sent as request
        /// headers.
        /// </summary>
        private Dictionary<string, string> downloadHeaders;
        /// <summary>
        /// The record that resolution produced; AddDownload reads its referrer and metadata, so
        /// ShowRecord must have set it before AddDownload runs.
        /// </summary>
        private DownloadRecord currentRecord;
        /// <summary>
        /// Null selects the add flow; non-null selects editing of that entry.
        /// </summary>
        private AntDownloadEntry downloadEntry;
        private EventHandler<EventArgs> closed;
        private EventHandler<StatusEventArgs> statusChanged;
        private string savePath;
        private Dictionary<string, string> pendingFiles;
        /// <summary>
        /// When true, the add flow starts resolving the URL as soon as the panel is shown, without
        /// waiting for a click.
        /// </summary>
        private bool queued;
        private string fileName;
        private string fileNameHint;
        private string mediaSettings;
        private bool paused;
        /// <summary>
        /// Cleared in the constructor and set to true by any key press inside the panel.
        /// </summary>
        private bool hasChanges;
        /// <summary>
        /// When true, StartDownload skips the check for an already existing download with the same
        /// URL.
        /// </summary>
        private bool editing;

        /// <summary>
        /// Hooks Loaded so that the category list is built, and ShowEntry runs, only after the XAML
        /// elements exist.
        /// </summary>
        public DownloadPanel()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(HandleLoaded);
            SetHasChanges(false);
        }

        private bool IsPropertiesMode()
        {
            return propertiesMode;
        }

        private void SetPropertiesMode(bool value)
        {
            propertiesMode = value;
        }

        #region DownloadEntry

        public AntDownloadEntry GetDownloadEntry()
        {
            return downloadEntry;
        }

        public void SetDownloadEntry(AntDownloadEntry value)
        {
            downloadEntry = value;
        }

        #endregion

        #region Event Closed

        /// <summary>
        /// Adds a handler without a lock: it builds the combined delegate from the value it read
        /// and publishes it only if the field still holds that value; if another thread changed the
        /// field in between, it retries with the newer value.
        /// </summary>
        public void AddClosed(EventHandler<EventArgs> handler)
        {
            EventHandler<EventArgs> current = closed;
            EventHandler<EventArgs> previous;
            do
            {
                previous = current;
                EventHandler<EventArgs> combined = (EventHandler<EventArgs>)Delegate.Combine(previous, handler);
                current = System.Threading.Interlocked.CompareExchange<EventHandler<EventArgs>>(ref closed, combined, previous);
            } while (current != previous);
        }

        /// <summary>
        /// Same retry loop as AddClosed; Delegate.Remove returns the list unchanged when the
        /// handler is not in it, so removing an unknown handler is harmless.
        /// </summary>
        public void RemoveClosed(EventHandler<EventArgs> handler)
        {
            EventHandler<EventArgs> current = closed;
            EventHandler<EventArgs> previous;
            do
            {
                previous = current;
                EventHandler<EventArgs> combined = (EventHandler<EventArgs>)Delegate.Remove(previous, handler);
                current = System.Threading.Interlocked.CompareExchange<EventHandler<EventArgs>>(ref closed, combined, previous);
            } while (current != previous);
        }

        #endregion

        #region Event Status

        /// <summary>
        /// Lock-free add for the status event, using the same compare-exchange loop as AddClosed.
        /// </summary>
        public void AddStatusChanged(EventHandler<StatusEventArgs> handler)
        {
            EventHandler<StatusEventArgs> current = statusChanged;
            EventHandler<StatusEventArgs> previous;
            do
            {
                previous = current;
                EventHandler<StatusEventArgs> combined = (EventHandler<StatusEventArgs>)Delegate.Combine(previous, handler);
                current = System.Threading.Interlocked.CompareExchange<EventHandler<StatusEventArgs>>(ref statusChanged, combined, previous);
            } while (current != previous);
        }

        /// <summary>
        /// Lock-free removal for the status event; an absent handler leaves the list as it was.
        /// </summary>
        public void RemoveStatusChanged(EventHandler<StatusEventArgs> handler)
        {
            EventHandler<StatusEventArgs> current = statusChanged;
            EventHandler<StatusEventArgs> previous;
            do
            {
                previous = current;
                EventHandler<StatusEventArgs> combined = (EventHandler<StatusEventArgs>)Delegate.Remove(previous, handler);
                current = System.Threading.Interlocked.CompareExchange<EventHandler<StatusEventArgs>>(ref statusChanged, combined, previous);
            } while (current != previous);
        }

        #endregion

        /// <summary>
        /// Notifies close subscribers, then unsubscribes from the main window's settings
        /// notifications. A fresh delegate instance works for removal because delegates compare
        /// equal by target and method.
        /// </summary>
        protected void OnClosed()
        {
            if (closed != null)
                closed(this, new EventArgs());

            if (GetMainWindow() != null)
                GetMainWindow().RemoveSettingsChanged(new EventHandler<EventArgs>(HandleSettingsChanged));
        }

        /// <summary>
        /// Wraps the text in a StatusEventArgs and invokes the current subscriber list; with no
        /// subscribers nothing happens.
        /// </summary>
        protected void RaiseStatus(string status)
        {
            if (statusChanged != null)
            {
                EventHandler<StatusEventArgs> handler = statusChanged;
                StatusEventArgs args = new StatusEventArgs();
                args.SetStatus(status);
                handler(this, args);
            }
        }

        /// <summary>
        /// Any settings change in the main window reloads every list this panel shows.
        /// </summary>
        private void HandleSettingsChanged(object sender, EventArgs e)
        {
            RefreshLists();
        }

        /// <summary>
        /// Reloads both queue lists and both save-location lists, and recomputes each login box's
        /// host from its URL box, so credentials or locations stored elsewhere appear at once. It
        /// runs after settings change, after credentials are saved and after a save location is
        /// deleted.
        /// </summary>
        private void RefreshLists()
        {
            sourceQueueList.Reload();
            targetQueueList.Reload();
            sourceLoginBox.SetHost(ExtractHost(urlTextBox.Text));
            targetLoginBox.SetHost(ExtractHost(targetUrlTextBox.Text));
            targetSaveLocation.ReloadLocations();
            sourceSaveLocation.ReloadLocations();
        }

        /// <summary>
        /// Resets the shared check boxes and selections, then branches: an existing entry goes to
        /// the details grid in edit mode, and a null entry prepares an empty add form from the
        /// caller's presets. Exceptions raised while filling the form are caught and ignored, so
        /// the panel stays in whatever state it had reached.
        /// </summary>
        public void ShowEntry(AntDownloadEntry entry)
        {
            try
            {
                SetDownloadEntry(entry);

                detailsGrid.Visibility = Visibility.Hidden;
                mainGrid.Visibility = Visibility.Visible;
                keepSourceCheck.IsChecked = false;
                keepTargetCheck.IsChecked = false;
                convertCheck.IsChecked = false;
                extractCheck.IsChecked = false;

                // Subscribes each time the panel is shown; OnClosed removes the subscription.
                if (GetMainWindow() != null)
                    GetMainWindow().AddSettingsChanged(new EventHandler<EventArgs>(HandleSettingsChanged));
                sourceSaveLocation.ResetSelection();
                targetSaveLocation.ResetSelection();

                if (GetDownloadEntry() != null)
                {
                    // The update button is enabled only when the entry is not currently active.
                    SetMode(true, !GetDownloadEntry().IsActive());
                    LoadEntry(GetDownloadEntry());
                    targetUrlTextBox.Focus();
                }
                else
                {
                    SetMode(false, true);

                    // New downloads start with md5 selected as the hash type.
                    categoryComboBox.SelectedValue = HashType.md5;

                    urlTextBox.Focus();

                    // A non-empty Filename preset from the caller replaces the empty default.
                    requestedFileName = string.Empty;
                    if (Filename != null && Filename != string.Empty)
                        requestedFileName = Filename;
                    downloadHeaders = GetPendingFiles();

                    urlTextBox.Text = string.Empty;
                    sourceLoginBox.UserNameTextBox.Text = string.Empty;
                    sourceLoginBox.PasswordBox.Password = string.Empty;
                    sourceLoginBox.LoginCheck.IsChecked = false;
                    sourceQueueList.SelectQueue(string.Empty);

                    fileNameTextBox.Text = GetFileNameHint();
                    sourceLoginBox.SetHost(string.Empty);
                    // If the pending dictionary carries a value under the looked-up key, that
                    // value becomes the file name and the key is removed, so it is not also sent
                    // as a header.
                    if ((downloadHeaders != null) && (downloadHeaders.ContainsKey(StringLookup.Get(-1412727235))))
                    {
                        fileNameTextBox.Text = downloadHeaders[StringLookup.Get(-1412727235)];
                        downloadHeaders.Remove(StringLookup.Get(-1412727235));
                    }

                    // The clipboard URL is used only when the config option is on and no save path
                    // was supplied; a non-empty clipboard value fills the URL box.
                    if (SingletonHolder<AntConfigManager>.GetInstance().GetAutoFillDownloadFromClipboard())
                    {
                        if (GetSavePath() == null || GetSavePath().Length == 0)
                        {
                            string s = Misc.GetClipboardUrl();
                            if (s.Length > 0)
                                urlTextBox.Text = s;
                        }
                    }

                    // A supplied save path always replaces whatever URL text was set above,
                    // including any clipboard value.
                    if (!string.IsNullOrEmpty(GetSavePath()))
                        urlTextBox.Text = GetSavePath();
                    ApplyMediaSettings(GetMediaSettings());
                    // A queued panel goes straight to URL resolution with convertAfter set to
                    // true.
                    if (IsQueued())
                        StartDownload(true, null);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Rebuilds the combo box from all HashType values, each item showing the name and keeping
        /// the enum value in Tag, and then shows the current entry. Because Items is cleared first,
        /// a repeated Loaded event does not duplicate items.
        /// </summary>
        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            categoryComboBox.Items.Clear();

            IEnumerable<HashType> hashTypes = CategoryProvider.GetValues<HashType>();
            foreach (HashType hashType in hashTypes)
            {
                categoryComboBox.Items.Add(new ComboBoxItem()
                {
                    Content = hashType.ToString(),
                    Tag = hashType
                });
            }

            ShowEntry(GetDownloadEntry());
        }

        /// <summary>
        /// Copies an existing entry into the details-side controls. Both location selections are
        /// cleared first so that an earlier selection does not survive while folder, file name and
        /// location guid are applied. A null entry leaves the panel untouched.
        /// </summary>
        private void LoadEntry(AntDownloadEntry entry)
        {
            if (entry == null)
            {
                return;
            }

            sourceSaveLocation.SelectLocation(null);
            targetSaveLocation.SelectLocation(null);

            SetDownloadEntry(entry);

            SetMode(true, !entry.IsActive());

            targetSaveLocation.SetFolder(Misc.GetDirectoryPart(entry.GetFilePath()));

            targetUrlTextBox.Text = entry.GetUrl();
            targetLoginBox.UserNameTextBox.Text = entry.GetUserName();
            targetLoginBox.PasswordBox.Password = entry.GetPassword();

            targetFileNameTextBox.Text = entry.GetTargetFileName();
            targetQueueList.SelectQueue(entry.GetQueueGuid());

            // The login check is ticked only when the entry has a non-empty user name.
            targetLoginBox.LoginCheck.IsChecked = entry.GetUserName() != null && entry.GetUserName().Length > 0;
            convertCheck.IsChecked = false;
            extractCheck.IsChecked = false;
            categoryComboBox.SelectedValue = entry.GetHashType();
            targetSaveLocation.SetFileName(Misc.GetFileNamePart(entry.GetFilePath()));
            descriptionTextBox.Text = entry.GetDescription();
            targetSaveLocation.SelectLocation(entry.GetSaveLocationGuid());
            rateControl.Enabled = entry.IsRateLimited();
            rateControl.DownloadRate = entry.GetRateLimit();
            conversionControl.SetConversion(entry.GetConversion());

            mainGrid.Visibility = Visibility.Collapsed;
            detailsGrid.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Parses settings of the form name:value;name:value. Empty segments are dropped, and a
        /// segment that does not split into exactly two parts (for example "abc", or one with a
        /// second colon) is ignored. Only the pair whose lower-cased name matches the looked-up key
        /// has an effect: its value is parsed as a MediaFormat and the conversion box is ticked. If
        /// parsing fails, TryParse leaves the enum's default value, and the box is ticked anyway.
        /// </summary>
        private void ApplyMediaSettings(string settings)
        {
            if (settings == null || settings.Length == 0)
                return;

            string[] tmp;
            string[] h = settings.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string s in h)
            {
                tmp = s.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                if (tmp.Length == 2)
                {
                    string name = tmp[0].ToLower();
                    if (name == StringLookup.Get(-1412739306))
                    {
                        MediaFormat convert = MediaFormat.None;
                        System.Enum.TryParse<MediaFormat>(tmp[1], out convert);
                        conversionControl.SetConversion(convert);
                        conversionControl.EnabledCheck.IsChecked = true;
                    }
                }
            }
        }

        /// <summary>
        /// Validates the url and writes its normalized form back to the text box
        /// </summary>
        /// <returns></returns>
        protected bool ValidateUrl()
        {
            string s = urlTextBox.Text;
            // NormalizeUrl may rewrite the string through ref; the box is assigned only when the
            // text differs, so TextChanged and HandleUrlChanged fire only on a real change.
            if (Misc.NormalizeUrl(ref s))
            {
                if (urlTextBox.Text != s)
                {
                    urlTextBox.Text = s;
                }

                return true;
            }
            // An unusable URL shows an error dialog and returns false, so StartDownload stops.
            PromptAndValidate(ninja.LanguageEngine.GetInstance().Translate(StringLookup.Get(-1412734103)), ninja.LanguageEngine.GetInstance().Translate(StringLookup.Get(-1412739226))
            , MessageDialog.DialogMode.Error);
            return false;
        }

        /// <summary>
        /// Returns the dialog's result; for Confirm dialogs every caller treats true as the user's
        /// consent to go on.
        /// </summary>
        public bool PromptAndValidate(string caption, string message, MessageDialog.DialogMode mode)
        {
            return Misc.ShowMessage(caption, message, mode, WindowLocator.GetParentWindow(this));
        }

        /// <summary>
        /// Packs the inputs into a DialogContext and shows a progress dialog that cannot be
        /// cancelled; OnProgressShown continues the work once the dialog task completes. The user
        /// name is stored in sourceFileName and the password in targetPath, so code reading the
        /// context must look for them in those fields.
        /// </summary>
        protected void RunWithProgress(string url, string userName, string password, string fileName, Func<DownloadRecord, bool> onRecord)
        {
            DialogContext context = new DialogContext();
            context.owner = this;
            context.sourceUrl = url;
            context.sourceFileName = userName;
            context.targetPath = password;
            context.targetFileName = fileName;
            context.recordFilter = onRecord;
            context.record = null;
            Task<ProgressDialogController> progressTask = WindowLocator.GetMetroWindow(this).ShowProgressAsync(ninja.LanguageEngine.GetInstance().Translate(StringLookup.Get(-1412739261)), ninja.LanguageEngine.GetInstance().Translate(StringLookup.Get(-1412739239)), false);
            progressTask.ContinueWith(new Action<Task<ProgressDialogController>>(context.OnProgressShown));
        }

        /// <summary>
        /// Starts resolving a download. Without a request, the URL box must pass ValidateUrl; with
        /// a request, that validation is skipped. The duplicate check then runs on the URL box
        /// text, before any request values replace the URL, user name, password and file name.
        /// onRecordLoaded on SaveContext receives the resolved record.
        /// </summary>
        public void StartDownload(bool convertAfter, DownloadRequest request)
        {
            SaveContext context = new SaveContext();
            context.owner = this;
            context.convertAfter = convertAfter;
            if (request == null && !ValidateUrl())
            {
                return;
            }
            context.urlText = urlTextBox.Text;
            string userName = sourceLoginBox.GetUserName();
            string password = sourceLoginBox.GetPassword();
            string name = fileNameTextBox.Text;

            if (!IsEditing())
            {
                // Skipped while editing. Cancel aborts; Execute and Restart close the panel
                // without adding anything; any other answer, or no answer, continues.
                ProcessAction? action = Misc.CheckExistingDownload(context.urlText, WindowLocator.GetMetroWindow(this));
                if (action.HasValue)
                {
                    switch (action.Value)
                    {
                        case ProcessAction.Cancel:
                            return;
                        case ProcessAction.Execute:
                        case ProcessAction.Restart:
                            OnClosed();
                            return;
                    }
                }
            }

            if (request != null)
            {
                context.urlText = request.GetUrl();
                userName = request.GetUserName();
                password = request.GetPassword();
                name = request.GetTargetFileName();
                fileNameTextBox.Text = name;
                requestedFileName = request.GetFileName();
                if (request.GetConversion() != null)
                {
                    conversionControl.SetConversion(request.GetConversion());
                }
            }

            RunWithProgress(context.urlText, userName, password, name, new Func<DownloadRecord, bool>(context.OnRecordLoaded));
        }

        /// <summary>
        /// Switches to the details grid and copies the source-side choices (queue, save location,
        /// login, file name) to the target controls. When the source has no file name, the target's
        /// default file name is applied. With addNow set, the download is added immediately and the
        /// panel closes on success.
        /// </summary>
        private void ShowRecord(DownloadRecord record, bool addNow)
        {
            mainGrid.Visibility = Visibility.Collapsed;
            detailsGrid.Visibility = Visibility.Visible;
            // convertCheck takes its state from keepSourceCheck and extractCheck from
            // keepTargetCheck.
            convertCheck.IsChecked = keepSourceCheck.IsChecked;
            extractCheck.IsChecked = keepTargetCheck.IsChecked;
            currentRecord = record;
            targetSaveLocation.Record = record;
            targetSaveLocation.SelectLocation(null);
            targetUrlTextBox.Text = record.Info.Location;
            targetFileNameTextBox.Text = fileNameTextBox.Text;
            targetQueueList.SelectQueue(sourceQueueList.GetSelectedQueueGuid());
            targetSaveLocation.SetUrl(targetUrlTextBox.Text);
            targetSaveLocation.CopyFrom(sourceSaveLocation);
            if (sourceSaveLocation.GetFileName() == null || sourceSaveLocation.GetFileName().Length == 0)
            {
                targetSaveLocation.ApplyDefaultFileName();
            }
            targetLoginBox.CopyFrom(sourceLoginBox);
            if (addNow && AddDownload())
            {
                try
                {
                    OnClosed();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Builds a DownloadRequest from the target-side controls and queues it. The checks run in
        /// a fixed order: URL validity, empty name, zero rate with the limit on, invalid file-name
        /// characters, and overwrite confirmation. Any refusal returns false and leaves the panel
        /// open.
        /// </summary>
        private bool AddDownload()
        {
            string folder, name;
            string url = targetUrlTextBox.Text;
            string userName = targetLoginBox.GetUserName();
            string password = targetLoginBox.GetPassword();
            folder = targetSaveLocation.GetFolder();
            name = targetSaveLocation.GetFileName();

            // convertCheck becomes the request's convert flag, and extractCheck (startPaused)
            // becomes Paused.
            bool convert = convertCheck.IsChecked.Value;
            bool startPaused = extractCheck.IsChecked.Value;

            string description = descriptionTextBox.Text;
            string targetFileName = targetFileNameTextBox.Text;
            string queueGuid = targetQueueList.GetSelectedQueueGuid();
            string locationGuid = targetSaveLocation.GetLocationGuid();

            // The combo's selected value is cast directly, so a hash type must be selected before
            // this runs.
            HashType hashType = (HashType)categoryComboBox.SelectedValue;

            if (!ValidateInput(url, name, folder))
                return false;

            if (Misc.ContainsInvalidFileNameChars(name))
            {
                PromptAndValidate(ninja.LanguageEngine.GetInstance().Translate(StringLookup.Get(-1412734103)), string.Format(StringLookup.Get(-1412739150), ninja.LanguageEngine.GetInstance().Translate(StringLookup.Get(-1412739184))), MessageDialog.DialogMode.Error);
                return false;
            }

            // An existing file at folder plus name needs the user's confirmation; declining
            // returns false without queuing.
            if (File.Exists(System.IO.Path.Combine(folder, name)) && !PromptAndValidate(ninja.LanguageEngine.GetInstance().Translate(StringLookup.Get(-1412731834)), ninja.LanguageEngine.GetInstance().Translate(StringLookup.Get(-1412739083)), MessageDialog.DialogMode.Confirm))
            {
                return false;
            }

            AntDownloadProcess.ConversionSettings conversion = conversionControl.GetConversion();

            DownloadRequest request = new DownloadRequest();
            request.SetUrl(url);
            request.SetUserName(userName);
            request.SetPassword(password);
            request.SetDescription(description);
            request.SetTargetFileName(targetFileName);
            request.SetFolder(folder);
            request.SetFileName(name);
            request.SetConvert(convert);
            // Referrer and metadata come from the resolved record, so currentRecord must not be
            // null here.
            request.SetReferrer(currentRecord.Info.GetReferrer());
            request.SetMetadata(currentRecord.Info.GetMetadata());
            request.SetHeaders(downloadHeaders);
            request.SetQueueGuid(queueGuid);
            request.SetSaveLocationGuid(locationGuid);
            request.SetConversion(conversion);
            request.Paused = startPaused;
            request.SetRateLimit(new RateLimit() { Enabled = rateControl.Enabled, Rate = rateControl.DownloadRate });
            request.SetAutoStart(autoStart);
            request.SetHashType(hashType);

            // The folder is recorded as recent before the request is handed to the manager.
            SingletonHolder<AntConfigManager>.GetInstance().AddRecentFolder(folder);

            AntDownloadManager.GetInstance().AddDownload(request);

            // The main window's download list is refreshed, and then the panel closes.
            GetMainWindow().RefreshDownloads(true);
            OnClosed();
            return true;
        }

        /// <summary>
        /// Reports the first failing check in an error dialog and returns false. The name must not
        /// be null, because its Length is read directly; a rate limit that is enabled with a rate
        /// of 0 is rejected.
        /// </summary>
        private bool ValidateInput(string url, string name, string folder)
        {
            if (!Misc.IsValidUrl(url))
            {
                PromptAndValidate(ninja.LanguageEngine.GetInstance().Translate(StringLookup.Get(-1412734103)), ninja.LanguageEngine.GetInstance().Translate(StringLookup.Get(-1412739111)), MessageDialog.DialogMode.Error);
                return false;
            }

            if (name.Length == 0)
            {
                PromptAndValidate(ninja.LanguageEngine.GetInstance().Translate(StringLookup.Get(-1412731187)), ninja.LanguageEngine.GetInstance().Translate(StringLookup.Get(-1412739535)), MessageDialog.DialogMode.Error);
                return false;
            }

            if (rateControl.Enabled && rateControl.DownloadRate == 0)
            {
                PromptAndValidate(ninja.LanguageEngine.GetInstance().Translate(StringLookup.Get(-1412731187)), ninja.LanguageEngine.GetInstance().Translate(StringLookup.Get(-1412739576)), MessageDialog.DialogMode.Error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Null when the application's main window is not a dalreVelWindow.
        /// </summary>
        protected dalreVelWindow GetMainWindow()
        {
            return Application.Current.MainWindow as dalreVelWindow;
        }

        /// <summary>
        /// Add and edit buttons differ only in the convertAfter flag passed to StartDownload.
        /// </summary>
        protected void HandleAddRequested(object sender, EventArgs e)
        {
            StartDownload(false, null);
        }

        protected void HandleEditRequested(object sender, EventArgs e)
        {
            StartDownload(true, null);
        }

        /// <summary>
        /// Switches between add and edit layouts. Edit mode hides the convert and extract checks
        /// and the add button, and shows the update button, enabled per allowUpdate. Add mode does
        /// the reverse. Both modes reset the login hosts, go back to the first options tab and
        /// raise a matching status. The grid visibilities set last override any earlier choice.
        /// </summary>
        public void SetMode(bool editMode, bool allowUpdate)
        {
            sourceLoginBox.SetHost(string.Empty);
            targetLoginBox.SetHost(string.Empty);
            SetPropertiesMode(editMode);
            optionsTabs.SelectedIndex = 0;
            targetSaveLocation.SetEditMode(editMode);

            if (editMode)
            {
                RaiseStatus(ninja.LanguageEngine.GetInstance().Translate(StringLookup.Get(-1412739485)));
                convertCheck.Visibility = Visibility.Collapsed;
                extractCheck.Visibility = Visibility.Collapsed;
                addButton.Visibility = Visibility.Collapsed;
                updateButton.Visibility = Visibility.Visible;
                targetUrlTextBox.IsReadOnly = false;
                updateButton.IsEnabled = allowUpdate;
            }
            else
            {
                RaiseStatus(ninja.LanguageEngine.GetInstance().Translate(StringLookup.Get(-1412739458)));
                convertCheck.Visibility = Visibility.Visible;
                extractCheck.Visibility = Visibility.Visible;
                addButton.Visibility = Visibility.Visible;
                updateButton.Visibility = Visibility.Collapsed;
                targetUrlTextBox.IsReadOnly = false;
            }

            detailsGrid.Visibility = editMode ? Visibility.Visible : Visibility.Collapsed;
            mainGrid.Visibility = editMode ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Keeps the source login box pointed at the URL currently typed.
        /// </summary>
        private void HandleUrlChanged(object sender, TextChangedEventArgs e)
        {
            sourceLoginBox.SetUrl(urlTextBox.Text);
        }

        /// <summary>
        /// Closes this panel's window and brings the main window forward before opening the queue
        /// editor; null asks for a new queue.
        /// </summary>
        private void HandleQueueAdd(object sender, QueueListControl.QueueEventArgs e)
        {
            GetMainWindow().CloseChildWindow(WindowLocator.GetMetroWindow(this));
            WindowRegistry.ActivateWindow(GetMainWindow());
            GetMainWindow().ShowQueueEditor(null);
        }

        /// <summary>
        /// Same hand-off as HandleQueueAdd, but it passes the chosen queue entry for editing.
        /// </summary>
        private void HandleQueueEdit(object sender, QueueListControl.QueueEventArgs e)
        {
            GetMainWindow().CloseChildWindow(WindowLocator.GetMetroWindow(this));
            WindowRegistry.ActivateWindow(GetMainWindow());
            GetMainWindow().ShowQueueEditor(e.Entry);
        }

        /// <summary>
        /// Asks for confirmation first; an empty or null guid is then ignored rather than passed to
        /// DeleteQueue.
        /// </summary>
        private void HandleQueueDelete(object sender, QueueListControl.QueueEventArgs e)
        {
            if (!PromptAndValidate(ninja.LanguageEngine.GetInstance().Translate(StringLookup.Get(-1412734103)), ninja.LanguageEngine.GetInstance().Translate(StringLookup.Get(-1412734083)), MessageDialog.DialogMode.Confirm))
            {
                return;
            }

            if (e.Guid == null || e.Guid.Length == 0)
                return;
            GetMainWindow().DeleteQueue(e.Guid);
        }

        protected void HandleClosed(object sender, EventArgs e)
        {
            OnClosed();
        }

        /// <summary>
        /// Normalizes a local copy (the caller's string is not changed) and returns the host of the
        /// absolute URI, or an empty string when the text is not an absolute URI.
        /// </summary>
        protected string ExtractHost(string url)
        {
            Misc.NormalizeUrl(ref url);
            Uri uri = null;
            Uri.TryCreate(url, UriKind.Absolute, out uri);
            if (uri == null)
            {
                return string.Empty;
            }
            return uri.Host;
        }

        /// <summary>
        /// Returns false without any dialog when the login box is unchecked. Otherwise it requires
        /// a host, then stores the user name and password under that host in the login manager and
        /// refreshes the lists so both login boxes pick them up.
        /// </summary>
        protected bool ValidateLogin(string url, AntLoginBox loginBox)
        {
            if (!loginBox.LoginCheck.IsChecked.Value)
            {
                return false;
            }
            Misc.NormalizeUrl(ref url);
            string host = ExtractHost(url);
            if (loginBox == null || url == null || host == null || host.Length == 0)
            {
                PromptAndValidate(ninja.LanguageEngine.GetInstance().Translate(StringLookup.Get(-1412734103)), ninja.LanguageEngine.GetInstance().Translate(StringLookup.Get(-1412739495)), MessageDialog.DialogMode.Error);
                return false;
            }
            SingletonHolder<AntLoginManager>.GetInstance().SetCredentials(host, loginBox.GetUserName(), loginBox.GetPassword());
            RefreshLists();
            return true;
        }

        /// <summary>
        /// The result goes back to the login box through the args: true only when credentials were
        /// stored.
        /// </summary>
        protected void HandleSourceCredentials(object sender, AntLoginBox.CredentialRequestArgs e)
        {
            e.SetResult(ValidateLogin(urlTextBox.Text, sourceLoginBox));
        }

        /// <summary>
        /// Same as the source handler, but it uses the target URL and login box.
        /// </summary>
        protected void HandleTargetCredentials(object sender, AntLoginBox.CredentialRequestArgs e)
        {
            e.SetResult(ValidateLogin(targetUrlTextBox.Text, targetLoginBox));
        }

        #region Sharing location

        /// <summary>
        /// In add mode, each change to the target URL goes to both save-location controls. If the
        /// config maps that URL to a location guid, both controls select it. Edit mode skips this
        /// so the entry's own location is kept.
        /// </summary>
        private void HandleTargetUrlChanged(object sender, TextChangedEventArgs e)
        {
            if (IsPropertiesMode())
            {
                return;
            }
            TextBox box = (sender as TextBox);
            if (box == null)
                return;

            sourceSaveLocation.SetUrl(box.Text);
            targetSaveLocation.SetUrl(box.Text);
            string locationGuid = SingletonHolder<AntConfigManager>.GetInstance().GuidForUrl(box.Text);
            if (locationGuid != null && locationGuid.Length > 0)
            {
                targetSaveLocation.SelectLocation(locationGuid);
                sourceSaveLocation.SelectLocation(locationGuid);
            }
        }

        #endregion

        /// <summary>
        /// Hands over to the main window's save-location editor for a new location; the event args
        /// are not read.
        /// </summary>
        protected void HandleSaveLocationPicked(object sender, SaveLocationsControl.SaveLocationEventArgs e)
        {
            GetMainWindow().CloseChildWindow(WindowLocator.GetMetroWindow(this));
            WindowRegistry.ActivateWindow(GetMainWindow());
            GetMainWindow().ShowSaveLocationEditor(null);
        }

        /// <summary>
        /// Finds the first save-location copy accepted by SaveLocationContext.Matches for the
        /// event's location and opens the editor on it; the result may be null.
        /// </summary>
        protected void HandleSaveLocationEdit(object sender, SaveLocationsControl.SaveLocationEventArgs e)
        {
            SaveLocationContext context = new SaveLocationContext();
            context.locationArgs = e;
            AntConfigManager.SaveLocation location = SingletonHolder<AntConfigManager>.GetInstance().SaveLocationCopies().FirstOrDefault(new Func<AntConfigManager.SaveLocation, bool>(context.Matches));

            GetMainWindow().CloseChildWindow(WindowLocator.GetMetroWindow(this));
            WindowRegistry.ActivateWindow(GetMainWindow());
            GetMainWindow().ShowSaveLocationEditor(location);
        }

        /// <summary>
        /// After confirmation, deletes the location through the main window and reloads the lists
        /// so it disappears here.
        /// </summary>
        protected void HandleSaveLocationRemoved(object sender, SaveLocationsControl.SaveLocationEventArgs e)
        {
            if (!PromptAndValidate(ninja.LanguageEngine.GetInstance().Translate(StringLookup.Get(-1412731834)), ninja.LanguageEngine.GetInstance().Translate(StringLookup.Get(-1412739408)), MessageDialog.DialogMode.Confirm))
            {
                return;
            }

            GetMainWindow().DeleteSaveLocation(e.Guid);
            RefreshLists();
        }

        private void HandleAddClick(object sender, RoutedEventArgs e)
        {
            AddDownload();
        }

        /// <summary>
        /// Applies the target-side values to the live download with the same guid. The handler
        /// stops without a message when no entry is loaded or the manager no longer lists it.
        /// Moving a download that has already made progress needs confirmation: at 40% a new path
        /// prompts, while at 0% it does not.
        /// </summary>
        private void HandleUpdateClick(object sender, RoutedEventArgs e)
        {
            if (GetDownloadEntry() == null)
                return;

            AntDownloadEntry existingDownload = AntDownloadManager.GetInstance().GetDownloads(true).FirstOrDefault(item => item.Guid == GetDownloadEntry().Guid);

            if (existingDownload == null)
                return;

            string folder, name;
            string url = targetUrlTextBox.Text;
            string userName = targetLoginBox.GetUserName();
            string password = targetLoginBox.GetPassword();
            folder = targetSaveLocation.GetFolder();
            name = targetSaveLocation.GetFileName();
            string description = descriptionTextBox.Text;
            string targetFileName = targetFileNameTextBox.Text;
            string locationGuid = targetSaveLocation.GetLocationGuid();
            string queueGuid = targetQueueList.GetSelectedQueueGuid();
            HashType hashType = (HashType)categoryComboBox.SelectedValue;
            RateLimit rateLimit = new RateLimit() { Enabled = rateControl.Enabled, Rate = rateControl.DownloadRate };

            if (!ValidateInput(url, name, folder))
                return;

            string fullPath = System.IO.Path.Combine(folder, name);
            AntDownloadProcess.ConversionSettings conversion;
            // Compares the full combined path with the entry's current path; a download whose
            // PercentComplete is exactly 0 skips the prompt.
            if (fullPath != existingDownload.GetFilePath() && existingDownload.PercentComplete != 0d)
            {
                string message = string.Format(StringLookup.Get(-1412731857), ninja.LanguageEngine.GetInstance().Translate(StringLookup.Get(-1412739437)), ninja.LanguageEngine.GetInstance().Translate(StringLookup.Get(-1412739343)));
                bool result = PromptAndValidate(ninja.LanguageEngine.GetInstance().Translate(StringLookup.Get(-1412731187)), message, MessageDialog.DialogMode.Confirm);

                if (!result)
                    return;
            }

            conversion = conversionControl.GetConversion();

            AntDownloadManager manager = AntDownloadManager.GetInstance();
            string guid = existingDownload.Guid;
            AntDownloadManager.DownloadUpdate update = new AntDownloadManager.DownloadUpdate();
            update.SetUrl(url);
            update.SetFileName(name);
            update.SetFolder(folder);
            update.SetUserName(userName);
            update.SetPassword(password);
            update.SetDescription(description);
            update.SetTargetFileName(targetFileName);
            update.SetSaveLocationGuid(locationGuid);
            update.SetQueueGuid(queueGuid);
            update.SetRateLimit(rateLimit);
            update.SetConversion(conversion);
            update.SetHashType(hashType);
            // The update is applied by guid, and the panel closes afterwards.
            manager.UpdateDownload(guid, update);

            OnClosed();
        }

        /// <summary>
        /// A non-empty value here replaces the URL box text in the add flow.
        /// </summary>
        public string GetSavePath()
        {
            return savePath;
        }

        public void SetSavePath(string value)
        {
            savePath = value;
        }

        /// <summary>
        /// Its contents become downloadHeaders when the add flow starts.
        /// </summary>
        public Dictionary<string, string> GetPendingFiles()
        {
            return pendingFiles;
        }

        public void SetPendingFiles(Dictionary<string, string> value)
        {
            pendingFiles = value;
        }

        public bool IsQueued()
        {
            return queued;
        }

        public void SetQueued(bool value)
        {
            queued = value;
        }

        /// <summary>
        /// When non-empty, it becomes requestedFileName in the add flow.
        /// </summary>
        public string Filename
        {
            get
            {
                return fileName;
            }
            set
            {
                fileName = value;
            }
        }

        /// <summary>
        /// The initial text of the file name box in the add flow.
        /// </summary>
        public string GetFileNameHint()
        {
            return fileNameHint;
        }

        public void SetFileNameHint(string value)
        {
            fileNameHint = value;
        }

        /// <summary>
        /// Parsed by ApplyMediaSettings when the add flow starts.
        /// </summary>
        public string GetMediaSettings()
        {
            return mediaSettings;
        }

        public void SetMediaSettings(string value)
        {
            mediaSettings = value;
        }

        public bool IsPaused()
        {
            return paused;
        }

        public void SetPaused(bool value)
        {
            paused = value;
        }

        public bool HasChanges()
        {
            return hasChanges;
        }

        public void SetHasChanges(bool value)
        {
            hasChanges = value;
        }

        /// <summary>
        /// Any key press marks the panel as changed, whether or not the text actually changed.
        /// </summary>
        private void HandleKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            SetHasChanges(true);
        }

        public bool IsEditing()
        {
            return editing;
        }

        public void SetEditing(bool value)
        {
            editing = value;
        }

        /// <summary>
        /// Shows a generic error dialog through PromptAndValidate.
        /// </summary>
        private void ShowOperationFailed()
        {
            PromptAndValidate(ninja.LanguageEngine.GetInstance().Translate(StringLookup.Get(-1412734103)), ninja.LanguageEngine.GetInstance().Translate(StringLookup.Get(-1412730070)), MessageDialog.DialogMode.Error);
        }

        private sealed partial class DialogContext
        {
            /// <summary>
            /// Starts as null in RunWithProgress.
            /// </summary>
            public DownloadRecord record;
            public string sourceUrl;
            /// <summary>
            /// Holds the user name passed to RunWithProgress.
            /// </summary>
            public string sourceFileName;
            /// <summary>
            /// Holds the password passed to RunWithProgress.
            /// </summary>
            public string targetPath;
            public string targetFileName;
            /// <summary>
            /// Set to SaveContext.OnRecordLoaded by StartDownload.
            /// </summary>
            public Func<DownloadRecord, bool> recordFilter;
            public DownloadPanel owner;
            /// <summary>
            /// Not assigned by RunWithProgress.
            /// </summary>
            public Action onComplete;
        }

        private sealed class ProgressDialogHolder
        {
            public ProgressDialogController progressController;
        }

        private sealed partial class SaveContext
        {
            /// <summary>
            /// Carries the add-or-edit button choice into OnRecordLoaded.
            /// </summary>
            public bool convertAfter;
            /// <summary>
            /// Holds the URL box text, or the request's URL when a request was supplied.
            /// </summary>
            public string urlText;
            public DownloadPanel owner;
        }

        public sealed partial class StatusEventArgs : EventArgs
        {
            /// <summary>
            /// Set through SetStatus by RaiseStatus.
            /// </summary>
            private string status;
        }

        private sealed partial class SaveLocationContext
        {
            /// <summary>
            /// The event args that Matches compares save locations against.
            /// </summary>
            public SaveLocationsControl.SaveLocationEventArgs locationArgs;
        }
    }
}
