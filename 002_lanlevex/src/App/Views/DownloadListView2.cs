/*
 * Implements a download-list control that turns selection-driven commands and menu clicks into
 * calls on the AntDownloadManager singleton or into events raised for a host. Every handler reads
 * the protected SelectedDownloads list as the current selection, but nothing in this class adds to
 * or clears it. RegisterCommandBindings attaches only CanExecute checks to the static routed
 * commands, so the bindings decide when a command is enabled but do not run it. Actions that need
 * a yes/no answer go through RequestConfirmation, which asks RenameRequested subscribers. When the
 * context menu opens, its queue and options submenus are rebuilt from live manager data.
 */
namespace App.Views {
    using ant.download.api;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using ant.download.BO;
    using lanlevex.BO;
    using ninja;
    
    public class DownloadListView2 : UserControl {
        /// <summary>
        /// Routed commands shared by every instance. Their enabled state comes from the CanExecute
        /// handlers wired in RegisterCommandBindings.
        /// </summary>
        public static RoutedCommand OpenCommand = new RoutedCommand();
        public static RoutedCommand CompletedItemCommand = new RoutedCommand();
        public static RoutedCommand PauseCommand = new RoutedCommand();
        public static RoutedCommand ResumeCommand = new RoutedCommand();
        public static RoutedCommand StartCommand = new RoutedCommand();
        public static RoutedCommand RemoveCommand = new RoutedCommand();
        public static RoutedCommand CancelCommand = new RoutedCommand();
        public static RoutedCommand ConvertCommand = new RoutedCommand();
        public static RoutedCommand ShowPropertiesCommand = new RoutedCommand();
        private ContextMenu contextMenu;
        /// <summary>
        /// Current selection read by every command and menu handler. No method in this class writes
        /// to it, so its owner must keep it up to date.
        /// </summary>
        protected List<DownloadListData> SelectedDownloads = new List<DownloadListData>();
        public DownloadListView2() {
        }
        /// <summary>
        /// Raised with a null EventArgs after bulk changes, so handlers must not read fields from
        /// e.
        /// </summary>
        public event EventHandler<EventArgs> Changed;
        /// <summary>
        /// Used by RequestConfirmation as its yes/no channel, not only for renaming.
        /// </summary>
        public event EventHandler<RenameEventArgs> RenameRequested;
        public event EventHandler<PropertiesEventArgs> PropertiesRequested;
        /// <summary>
        /// Carries a RemovalRequest whose Type and agc payload say which kind of action the host
        /// should perform.
        /// </summary>
        public event EventHandler<RemovalRequest> ActionRequested;
        public event EventHandler<PropertiesEventArgs> DetailsRequested;
        public event EventHandler<QueueChangeEventArgs> QueueChangeRequested;
        /// <summary>
        /// Returns the menu stored by SetContextMenu. OnContextMenuOpening skips rebuilding while
        /// this is null.
        /// </summary>
        protected ContextMenu GetContextMenu() {
            return this.contextMenu;
        }
        protected void SetContextMenu(ContextMenu menu) {
            this.contextMenu = menu;
        }
        protected void CanExecuteSingleSelection(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = (this.SelectedDownloads.Count == 1);
        }
        /// <summary>
        /// Enabled only for exactly one item that has reached 100 percent. For example, 99.9 leaves
        /// the command disabled.
        /// </summary>
        protected void CanExecuteCompletedSelection(object sender, CanExecuteRoutedEventArgs e) {
            if (this.SelectedDownloads.Count != 1) {
                e.CanExecute = false;
                return;
            }
            e.CanExecute = (this.SelectedDownloads[0].PercentComplete >= 100.0);
        }
        /// <summary>
        /// Chooses the action from the configured double-click setting. A value outside the three
        /// handled cases does nothing.
        /// </summary>
        protected void RunDefaultAction(string guid) {
            switch (Singleton<AntConfigManager>.GetInstance().GetDoubleClickAction()) {
                case ContextAction.ShowProperties: {
                        if (this.PropertiesRequested != null) {
                            this.PropertiesRequested(this, new PropertiesEventArgs {
                                Guid = guid
                            });
                        }
                        break;
                    }
                case ContextAction.OpenFolder: {
                        // Forwards the guid to bmw, the same manager call that PauseSelected
                        // makes.
                        AntDownloadManager.GetInstance().bmw(guid);
                        break;
                    }
                case ContextAction.ExecuteFile: {
                        AntDownloadManager.GetInstance().bmr(guid, false);
                        break;
                    }
            }
        }
        /// <summary>
        /// OR-reduces over the selection, so one unpaused item is enough to enable the command. An
        /// empty selection leaves it false.
        /// </summary>
        protected void CanExecutePauseAny(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = false;
            foreach (var download in this.SelectedDownloads) {
                e.CanExecute |= !download.Paused;
            }
        }
        /// <summary>
        /// Mirrors CanExecutePauseAny: enabled when at least one selected item is paused, and false
        /// on an empty selection.
        /// </summary>
        protected void CanExecuteResumeAny(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = false;
            foreach (var download in this.SelectedDownloads) {
                e.CanExecute |= download.Paused;
            }
        }
        /// <summary>
        /// Requires a single item that is neither downloading nor finished. Paused at 40 percent
        /// gives true, while 100 percent or an active download gives false.
        /// </summary>
        protected void CanExecuteCancel(object sender, CanExecuteRoutedEventArgs e) {
            if (this.SelectedDownloads.Count != 1) {
                e.CanExecute = false;
                return;
            }
            e.CanExecute = !this.SelectedDownloads[0].IsDownloading && this.SelectedDownloads[0].PercentComplete < 100.0;
        }
        /// <summary>
        /// No-op hook that subclasses can override. RemoveSelected, DeleteSelected and
        /// RaiseChangedAndNotify pass it the guids they just handled.
        /// </summary>
        protected virtual void OnSelectionProcessed(List<string> guids) {
        }
        protected void CanExecuteStart(object sender, CanExecuteRoutedEventArgs e) {
            if (this.SelectedDownloads.Count != 1) {
                e.CanExecute = false;
                return;
            }
            e.CanExecute = !this.SelectedDownloads[0].IsDownloading;
        }
        /// <summary>
        /// Enabled for a single item whose ConvertTo differs from string.Empty.
        /// </summary>
        protected void CanExecuteConvert(object sender, CanExecuteRoutedEventArgs e) {
            if (this.SelectedDownloads.Count != 1) {
                e.CanExecute = false;
                return;
            }
            e.CanExecute = this.SelectedDownloads[0].ConvertTo != string.Empty;
        }
        protected void CanExecuteProperties(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = (this.SelectedDownloads.Count == 1);
        }
        /// <summary>
        /// Each binding passes null for Executed, so only enablement is wired here and execution
        /// must be bound elsewhere. RemoveCommand reuses the single-selection check.
        /// </summary>
        protected void RegisterCommandBindings() {
            base.CommandBindings.Add(new CommandBinding(DownloadListView2.OpenCommand, null, new CanExecuteRoutedEventHandler(this.CanExecuteSingleSelection)));
            base.CommandBindings.Add(new CommandBinding(DownloadListView2.CompletedItemCommand, null, new CanExecuteRoutedEventHandler(this.CanExecuteCompletedSelection)));
            base.CommandBindings.Add(new CommandBinding(DownloadListView2.PauseCommand, null, new CanExecuteRoutedEventHandler(this.CanExecutePauseAny)));
            base.CommandBindings.Add(new CommandBinding(DownloadListView2.ResumeCommand, null, new CanExecuteRoutedEventHandler(this.CanExecuteResumeAny)));
            base.CommandBindings.Add(new CommandBinding(DownloadListView2.StartCommand, null, new CanExecuteRoutedEventHandler(this.CanExecuteStart)));
            base.CommandBindings.Add(new CommandBinding(DownloadListView2.CancelCommand, null, new CanExecuteRoutedEventHandler(this.CanExecuteCancel)));
            base.CommandBindings.Add(new CommandBinding(DownloadListView2.ConvertCommand, null, new CanExecuteRoutedEventHandler(this.CanExecuteConvert)));
            base.CommandBindings.Add(new CommandBinding(DownloadListView2.ShowPropertiesCommand, null, new CanExecuteRoutedEventHandler(this.CanExecuteProperties)));
            base.CommandBindings.Add(new CommandBinding(DownloadListView2.RemoveCommand, null, new CanExecuteRoutedEventHandler(this.CanExecuteSingleSelection)));
        }
        protected void OnSelectionChanged(object sender, SelectionChangedEventArgs e) {
        }
        protected void OnDataContextChanged(object sender, EventArgs e) {
        }
        /// <summary>
        /// Walks the selection from last to first, so guids are collected in reverse order, for
        /// example [c, b, a] for a selection of a, b, c. Each entry is also passed to bmu. Changed
        /// fires once after the loop and before the hook.
        /// </summary>
        protected void RemoveSelected(object sender, RoutedEventArgs e) {
            var guids = new List<string>();
            for (int i = this.SelectedDownloads.Count - 1; i >= 0; i--) {
                guids.Add(this.SelectedDownloads[i].Guid);
                AntDownloadManager.GetInstance().bmu(this.SelectedDownloads[i].Guid);
            }
            if (this.Changed != null) {
                this.Changed(this, null);
            }
            this.OnSelectionProcessed(guids);
        }
        /// <summary>
        /// A null list raises Changed but skips the OnSelectionProcessed hook.
        /// </summary>
        protected void RaiseChangedAndNotify(List<string> guids) {
            if (this.Changed != null) {
                this.Changed(this, null);
            }
            if (guids != null) {
                this.OnSelectionProcessed(guids);
            }
        }
        /// <summary>
        /// Same sequence as RemoveSelected, but iterates forward and calls bmv for each guid.
        /// </summary>
        protected void DeleteSelected(object sender, RoutedEventArgs e) {
            var guids = new List<string>();
            foreach (var download in this.SelectedDownloads) {
                guids.Add(download.Guid);
                AntDownloadManager.GetInstance().bmv(download.Guid);
            }
            if (this.Changed != null) {
                this.Changed(this, null);
            }
            this.OnSelectionProcessed(guids);
        }
        /// <summary>
        /// Acts only when exactly one item is selected. With a multi-selection it silently does
        /// nothing, even though CanExecutePauseAny may have enabled the command.
        /// </summary>
        protected void PauseSelected(object sender, RoutedEventArgs e) {
            if (this.SelectedDownloads.Count != 1) {
                return;
            }
            AntDownloadManager.GetInstance().bmw(this.SelectedDownloads[0].Guid);
        }
        protected void ResumeSelected(object sender, RoutedEventArgs e) {
            if (this.SelectedDownloads.Count != 1) {
                return;
            }
            AntDownloadManager.GetInstance().bmr(this.SelectedDownloads[0].Guid, false);
        }
        /// <summary>
        /// Builds the prompt by formatting a template with two translated strings, and proceeds to
        /// bmq only if RequestConfirmation returns true.
        /// </summary>
        protected void ConfirmAndRemoveSelected(object sender, RoutedEventArgs e) {
            if (this.SelectedDownloads.Count != 1) {
                return;
            }
            string message = string.Format(StringTable.GetString(-1412731857), LanguageEngine.GetInstance().TranslationByKey(StringTable.GetString(-1412746300)), LanguageEngine.GetInstance().TranslationByKey(StringTable.GetString(-1412746718)));
            if (!this.RequestConfirmation(LanguageEngine.GetInstance().TranslationByKey(StringTable.GetString(-1412731834)), message)) {
                return;
            }
            AntDownloadManager.GetInstance().bmq(this.SelectedDownloads[0].Guid);
        }
        /// <summary>
        /// Asks once for the whole selection, then calls the single-argument bmr for each item.
        /// Unlike ResumeSelected, it works with more than one item selected.
        /// </summary>
        protected void StartSelected(object sender, RoutedEventArgs e) {
            if (this.SelectedDownloads.Count == 0) {
                return;
            }
            if (!this.RequestConfirmation(LanguageEngine.GetInstance().TranslationByKey(StringTable.GetString(-1412731834)), LanguageEngine.GetInstance().TranslationByKey(StringTable.GetString(-1412746752)))) {
                return;
            }
            foreach (var download in this.SelectedDownloads) {
                AntDownloadManager.GetInstance().bmr(download.Guid);
            }
        }
        protected void RaiseDetailsRequested(object sender, RoutedEventArgs e) {
            if (this.SelectedDownloads.Count != 1) {
                return;
            }
            if (this.DetailsRequested != null) {
                this.DetailsRequested(this, new PropertiesEventArgs {
                    Guid = this.SelectedDownloads[0].Guid
                });
            }
        }
        protected void RaisePropertiesRequested(object sender, RoutedEventArgs e) {
            if (this.SelectedDownloads.Count != 1) {
                return;
            }
            if (this.PropertiesRequested != null) {
                this.PropertiesRequested(this, new PropertiesEventArgs {
                    Guid = this.SelectedDownloads[0].Guid
                });
            }
        }
        /// <summary>
        /// Confirms first, then calls bms(guid, false) for every selected item, and raises Changed
        /// once at the end.
        /// </summary>
        protected void ClearSelectedQueue(object sender, RoutedEventArgs e) {
            if (this.SelectedDownloads.Count == 0) {
                return;
            }
            if (!this.RequestConfirmation(LanguageEngine.GetInstance().TranslationByKey(StringTable.GetString(-1412731834)), LanguageEngine.GetInstance().TranslationByKey(StringTable.GetString(-1412746726)))) {
                return;
            }
            foreach (var download in this.SelectedDownloads) {
                AntDownloadManager.GetInstance().bms(download.Guid, false);
            }
            if (this.Changed != null) {
                this.Changed(this, null);
            }
        }
        /// <summary>
        /// Selection-independent: after confirmation it calls the boolean bms overload with true.
        /// DisableQueue is the same with false.
        /// </summary>
        protected void EnableQueue(object sender, RoutedEventArgs e) {
            if (!this.RequestConfirmation(LanguageEngine.GetInstance().TranslationByKey(StringTable.GetString(-1412731834)), LanguageEngine.GetInstance().TranslationByKey(StringTable.GetString(-1412746635)))) {
                return;
            }
            AntDownloadManager.GetInstance().bms(true);
            if (this.Changed != null) {
                this.Changed(this, null);
            }
        }
        protected void DisableQueue(object sender, RoutedEventArgs e) {
            if (!this.RequestConfirmation(LanguageEngine.GetInstance().TranslationByKey(StringTable.GetString(-1412731834)), LanguageEngine.GetInstance().TranslationByKey(StringTable.GetString(-1412746673)))) {
                return;
            }
            AntDownloadManager.GetInstance().bms(false);
            if (this.Changed != null) {
                this.Changed(this, null);
            }
        }
        /// <summary>
        /// Calls the boolean bmr overload, with true here and false in StopAll, and skips Changed
        /// when confirmation is declined.
        /// </summary>
        protected void StartAll(object sender, RoutedEventArgs e) {
            if (!this.RequestConfirmation(LanguageEngine.GetInstance().TranslationByKey(StringTable.GetString(-1412731834)), LanguageEngine.GetInstance().TranslationByKey(StringTable.GetString(-1412746583)))) {
                return;
            }
            AntDownloadManager.GetInstance().bmr(true);
            if (this.Changed != null) {
                this.Changed(this, null);
            }
        }
        protected void StopAll(object sender, RoutedEventArgs e) {
            if (!this.RequestConfirmation(LanguageEngine.GetInstance().TranslationByKey(StringTable.GetString(-1412731834)), LanguageEngine.GetInstance().TranslationByKey(StringTable.GetString(-1412746621)))) {
                return;
            }
            AntDownloadManager.GetInstance().bmr(false);
            if (this.Changed != null) {
                this.Changed(this, null);
            }
        }
        /// <summary>
        /// Gathers all selected guids into one list so the list overload of bmp is called once with
        /// true, instead of once per item.
        /// </summary>
        protected void SetSelectedEnabled(object sender, RoutedEventArgs e) {
            if (this.SelectedDownloads.Count == 0) {
                return;
            }
            if (!this.RequestConfirmation(LanguageEngine.GetInstance().TranslationByKey(StringTable.GetString(-1412731834)), LanguageEngine.GetInstance().TranslationByKey(StringTable.GetString(-1412746595)))) {
                return;
            }
            var guids = new List<string>();
            foreach (var download in this.SelectedDownloads) {
                guids.Add(download.Guid);
            }
            AntDownloadManager.GetInstance().bmp(guids, true);
            if (this.Changed != null) {
                this.Changed(this, null);
            }
        }
        protected void OnEmptyAction(object sender, RoutedEventArgs e) {
        }
        /// <summary>
        /// Sends a request with a null download array and type View. The host is expected to act on
        /// whatever the view currently shows.
        /// </summary>
        protected void RequestViewAction(object sender, RoutedEventArgs e) {
            if (this.ActionRequested != null) {
                var request = new RemovalRequest();
                request.agc((DownloadListData[])null);
                request.Type = RemovalRequest.RemovalType.View;
                this.ActionRequested(this, request);
            }
        }
        /// <summary>
        /// Despite its name, this sends a ConvertView request with a null array.
        /// RequestDeleteAllAction sends the same request and additionally calls agc(true).
        /// </summary>
        protected void RequestDeleteAction(object sender, RoutedEventArgs e) {
            if (this.ActionRequested != null) {
                var request = new RemovalRequest();
                request.agc((DownloadListData[])null);
                request.Type = RemovalRequest.RemovalType.ConvertView;
                this.ActionRequested(this, request);
            }
        }
        /// <summary>
        /// Treats value as a translation key. A non-string value arrives as a null key.
        /// </summary>
        protected object ConvertLookupString(CultureInfo culture, CultureInfo uiCulture, object value) {
            return LanguageEngine.GetInstance().TranslationByKey(value as string);
        }
        protected void RequestDeleteAllAction(object sender, RoutedEventArgs e) {
            if (this.ActionRequested != null) {
                var request = new RemovalRequest();
                request.agc((DownloadListData[])null);
                request.Type = RemovalRequest.RemovalType.ConvertView;
                request.agc(true);
                this.ActionRequested(this, request);
            }
        }
        protected void OnRaiseAllAction(object sender, RoutedEventArgs e) {
            this.RaiseActionForAll();
        }
        /// <summary>
        /// Hands the host a snapshot array of the selection with type Hide and agc(true).
        /// RequestActionForSelection sends the same request without agc(true), and returns early on
        /// an empty selection.
        /// </summary>
        protected void RaiseActionForAll() {
            if (this.ActionRequested != null) {
                var request = new RemovalRequest();
                request.agc(this.SelectedDownloads.ToArray());
                request.Type = RemovalRequest.RemovalType.Hide;
                request.agc(true);
                this.ActionRequested(this, request);
            }
        }
        protected void RequestActionForSelection(object sender, RoutedEventArgs e) {
            if (this.SelectedDownloads.Count == 0) {
                return;
            }
            if (this.ActionRequested != null) {
                var request = new RemovalRequest();
                request.agc(this.SelectedDownloads.ToArray());
                request.Type = RemovalRequest.RemovalType.Hide;
                this.ActionRequested(this, request);
            }
        }
        /// <summary>
        /// These three handlers call the per-guid bmp overload with a nullable flag: null to reset,
        /// true to enable, false to disable. They run for each selected item without confirmation.
        /// </summary>
        protected void ResetSelectedRate(object sender, RoutedEventArgs e) {
            foreach (var download in this.SelectedDownloads) {
                AntDownloadManager.GetInstance().bmp(download.Guid, default(bool?));
            }
        }
        protected void EnableSelectedRate(object sender, RoutedEventArgs e) {
            foreach (var download in this.SelectedDownloads) {
                AntDownloadManager.GetInstance().bmp(download.Guid, new bool?(true));
            }
        }
        protected void DisableSelectedRate(object sender, RoutedEventArgs e) {
            foreach (var download in this.SelectedDownloads) {
                AntDownloadManager.GetInstance().bmp(download.Guid, new bool?(false));
            }
        }
        /// <summary>
        /// Puts the title and message into the args through py and pz, lets RenameRequested
        /// subscribers handle them synchronously, and returns args.py() afterwards. With no
        /// subscriber, the result is whatever py() reports for the untouched args.
        /// </summary>
        public bool RequestConfirmation(string title, string message) {
            var args = new RenameEventArgs();
            args.py(title);
            args.pz(message);
            if (this.RenameRequested != null) {
                this.RenameRequested(this, args);
            }
            return args.py();
        }
        /// <summary>
        /// Suppresses the menu when the click came from inside a ScrollViewer or when nothing is
        /// selected. Otherwise it finds the two named submenus in the stored menu and rebuilds them
        /// before display.
        /// </summary>
        protected void OnContextMenuOpening(object sender, ContextMenuEventArgs e) {
            if (this.HasAncestorOfType(e.OriginalSource as DependencyObject, typeof(ScrollViewer))) {
                e.Handled = true;
            }
            // Returns here so that submenus are never rebuilt for an empty selection.
            if (this.SelectedDownloads.Count == 0) {
                e.Handled = true;
                return;
            }
            if (this.GetContextMenu() == null) {
                return;
            }
            var cm = this.GetContextMenu();
            foreach (var item in cm.Items) {
                MenuItem mi;
                if ((mi = (item as MenuItem)) != null) {
                    string name = mi.Name;
                    // Items are matched by Name. Unnamed items and items with other names are left
                    // untouched.
                    if (!(name == StringTable.GetString(-1412746505))) {
                        if (name == StringTable.GetString(-1412746547)) {
                            this.PopulateContextMenuItems(mi);
                        }
                    } else {
                        this.PopulateQueueMenu(mi);
                    }
                }
            }
        }
        /// <summary>
        /// Merges the selection into a single priority and a verified flag for the shared menu
        /// builder. ClearRateLimit and ApplyRateLimit are passed in as the callbacks for the
        /// rate-limit entries.
        /// </summary>
        protected void PopulateContextMenuItems(MenuItem menuItem) {
            if (this.SelectedDownloads.Count == 0) {
                return;
            }
            var download = AntDownloadManager.GetInstance().Get(this.SelectedDownloads[0].Guid);
            // Stops if the first selected guid is no longer known to the manager, leaving the
            // submenu as it was.
            if (download == null) {
                return;
            }
            var priority = download.GetPriority();
            var anyVerified = false;
            foreach (var item in this.SelectedDownloads) {
                var dlentry = AntDownloadManager.GetInstance().Get(item.Guid);
                if (dlentry == null) {
                    continue;
                }
                // Any mismatch collapses the priority to -1, and later items cannot undo it. For
                // example, priorities 2, 2, 3 yield -1, while 2, 2, 2 stay 2. Entries missing from
                // the manager are skipped.
                if (priority != dlentry.GetPriority()) {
                    priority = -1;
                }
                anyVerified |= dlentry.GetIsVerified();
            }
            // With several items, the merged verified flag is true if any item is verified. With
            // one item, the values come straight from that download.
            ContextMenuHelper.BuildMenu(menuItem.Items, this.SelectedDownloads.Count > 1 ? anyVerified : download.GetIsVerified(), this.SelectedDownloads.Count > 1 ? priority : download.GetPriority(), this.ClearRateLimit, this.ApplyRateLimit);
        }
        /// <summary>
        /// Clears and recreates one entry per queue, so repeated openings do not pile up
        /// duplicates. Each entry stores the queue guid in Tag for OnQueueMenuItemClick.
        /// </summary>
        protected void PopulateQueueMenu(MenuItem menuItem) {
            menuItem.Items.Clear();
            var queues = AntDownloadManager.GetInstance().ListQueues();
            foreach (var queue in queues) {
                var mi = new MenuItem();
                // An entry is checked only when every selected download is in that queue. For
                // example, two items in queue A plus one in B check no entry at all, and an empty
                // selection checks none.
                var isChecked = this.SelectedDownloads.Count > 0;
                foreach (var download in this.SelectedDownloads) {
                    isChecked &= (download.QueueGuid == queue.Guid);
                }
                mi.IsChecked = isChecked;
                mi.Header = string.Format(StringTable.GetString(-1412728524), queue.Name);
                mi.Tag = queue.Guid;
                mi.Click += this.OnQueueMenuItemClick;
                menuItem.Items.Add(mi);
            }
        }
        /// <summary>
        /// Recursively climbs the logical tree and compares the exact runtime type, so subclasses
        /// of the requested type do not match. It returns false once the root has no parent.
        /// </summary>
        protected bool HasAncestorOfType(DependencyObject element, Type type) {
            if (element.GetType() == type) {
                return true;
            }
            var parent = LogicalTreeHelper.GetParent(element);
            if (parent == null) {
                return false;
            }
            return this.HasAncestorOfType(parent, type);
        }
        /// <summary>
        /// Applies a disabled limit with rate 0 to every selected download through the settings
        /// overload of bmp. It returns true regardless of the outcome.
        /// </summary>
        private bool ClearRateLimit() {
            var settings = new AntDownloadManager.RateLimitSettings();
            settings.bpt(new RateLimit {
                Enabled = false,
                Rate = 0
            });
            foreach (var download in this.SelectedDownloads) {
                AntDownloadManager.GetInstance().bmp(download.Guid, settings);
            }
            return true;
        }
        /// <summary>
        /// Same as ClearRateLimit but enables the limit at the given rate. The value is passed
        /// through unchecked.
        /// </summary>
        private bool ApplyRateLimit(int rate) {
            var settings = new AntDownloadManager.RateLimitSettings();
            settings.bpt(new RateLimit {
                Enabled = true,
                Rate = rate
            });
            foreach (var download in this.SelectedDownloads) {
                AntDownloadManager.GetInstance().bmp(download.Guid, settings);
            }
            return true;
        }
        /// <summary>
        /// Raises a separate QueueChangeRequested event for each selected download, each carrying
        /// the clicked entry's queue guid taken from Tag. No subscriber means nothing happens.
        /// </summary>
        private void OnQueueMenuItemClick(object sender, RoutedEventArgs e) {
            var mi = sender as MenuItem;
            if (mi == null) {
                return;
            }
            if (this.QueueChangeRequested != null) {
                foreach (var download in this.SelectedDownloads) {
                    var args = new QueueChangeEventArgs(download);
                    args.agt(mi.Tag as string);
                    this.QueueChangeRequested(this, args);
                }
            }
        }
    }
}
