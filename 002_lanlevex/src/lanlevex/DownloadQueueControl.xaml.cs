/*
 * Shows the download queues from AntDownloadManager as a selectable list, optionally led by a
 * synthetic "all" entry. Clicks on its add, edit and delete buttons and changes of selection
 * become events carrying the selected guid and queue. Reload rebuilds the items from ListQueues on
 * each call and tries to keep the previous selection by guid, falling back to the first item.
 * SelectedGuid and the enabled state of the edit and delete buttons are set by the selection
 * handler, so they follow whatever Reload or the user selects. A language change reloads the list
 * so the translated name of the "all" entry is read again.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Controls;
using ant.download.api;
using ninja;

namespace lanlevex
{
    public partial class DownloadQueueControl : UserControl
    {
        public DownloadQueueControl()
        {
            // Defaults to including the "all" entry; a host that sets it to false before the
            // control loads gets only real queues.
            ShowAllDownloadQueues = true;
            InitializeComponent();
            Loaded += DownloadQueueControl_Loaded;
            LanguageEngine.GetInstance().AddLanguageChanged(Instance_OnLanguageChanged);
        }

        private void Instance_OnLanguageChanged(object sender, LanguageEngine.LanguageChangedArgs e)
        {
            ReloadCurrent();
        }

        private void DownloadQueueControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Keeps a selection the host made before loading; with none the first load falls back
            // to index 0: the "all" entry when shown, else the first queue.
            ReloadCurrent();
        }

        /// <summary>
        /// Read only in Reload, so a change takes effect at the next reload.
        /// </summary>
        public bool ShowAllDownloadQueues { get; set; }

        /// <summary>
        /// Mirrors the Guid of the selected item as set in the selection handler: null when nothing
        /// is selected, and the fixed placeholder string when "all" is selected.
        /// </summary>
        public String SelectedGuid { get; set; }

        public bool IsAllSelected
        {
            get
            {
                var qLi = List.SelectedItem as DownloadQueueListItem;

                if (qLi == null)
                {
                    return false;
                }

                return qLi.IsAll;
            }
        }

        /// <summary>
        /// Wraps either one queue (Entry set) or the "all" entry (IsAll set, Entry null); Name and
        /// Guid both check IsAll first.
        /// </summary>
        public class DownloadQueueListItem
        {
            public bool IsAll { get; set; }

            public String Name
            {
                get
                {
                    if (IsAll)
                    {
                        // Translated on every read, so the text follows the current language.
                        return LanguageEngine.GetInstance().TranslationByKey("Queue_All");
                    }

                    return Entry.Name;
                }
            }

            public String Guid
            {
                get
                {
                    if (IsAll)
                    {
                        // A fixed placeholder rather than a queue guid, so the "all" entry still
                        // has a string value to select by.
                        return "______invalidid";
                    }
                    else
                    {
                        if (Entry == null)
                        {
                            return string.Empty;
                        }

                        return Entry.Guid;
                    }
                }
            }

            public AntQueueInfo Entry { get; set; }
        }

        public class DownloadQueueEventArgs : EventArgs
        {
            public string Guid { get; set; }

            public AntQueueInfo Entry { get; set; }
        }

        private void ButtonAdd_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (OnAdd == null)
            {
                return;
            }

            // Only the guid is passed; Entry stays null even when a queue is selected.
            OnAdd.Invoke(this,
                         new DownloadQueueEventArgs
                             {
                                 Guid = List.SelectedValue as string
                             });
        }

        public event EventHandler<DownloadQueueEventArgs> OnAdd;

        public event EventHandler<DownloadQueueEventArgs> OnEdit;

        public event EventHandler<DownloadQueueEventArgs> OnDelete;

        public event EventHandler<DownloadQueueEventArgs> OnSelectionChanged;

        public void ReloadCurrent()
        {
            // SelectedValue is read as a string; any non-string value becomes null, which makes
            // Reload fall back to the first item.
            Reload(List.SelectedValue as string);
        }

        public void Reload(string guid = null)
        {
            // Queried on every reload, so the items reflect the manager's current queues in the
            // order it returns them.
            var queues = AntDownloadManager.Instance.ListQueues();
            var queuesLists = new List<DownloadQueueListItem>();

            if (ShowAllDownloadQueues)
            {
                queuesLists.Add(new DownloadQueueListItem
                    {
                        IsAll = true
                    });
            }

            foreach (var q in queues)
            {
                queuesLists.Add(new DownloadQueueListItem
                    {
                        Entry = q
                    });
            }

            List.ItemsSource = queuesLists;
            // Example: if the queue with this guid was deleted, no item matches, SelectedIndex
            // becomes -1 and the next check selects index 0.
            List.SelectedValue = guid;

            if (List.SelectedIndex == -1)
            {
                List.SelectedIndex = 0;
            }
        }

        private void ButtonEdit_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var qLi = List.SelectedItem as DownloadQueueListItem;

            if (OnEdit == null)
            {
                return;
            }

            // Entry is null when the "all" entry or nothing is selected; the selection handler
            // disables this button in both cases.
            OnEdit.Invoke(this,
                          new DownloadQueueEventArgs
                              {
                                  Guid = List.SelectedValue as string,
                                  Entry = qLi == null ? null : qLi.Entry
                              });
        }

        private void ButtonDelete_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var qLi = List.SelectedItem as DownloadQueueListItem;

            if (OnDelete == null)
            {
                return;
            }

            // Same payload as edit; the subscriber decides what deleting means.
            OnDelete.Invoke(this,
                            new DownloadQueueEventArgs
                                {
                                    Guid = List.SelectedValue as string,
                                    Entry = qLi == null ? null : qLi.Entry
                                });
        }

        private void List_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var qLi = List.SelectedItem as DownloadQueueListItem;

            // Neither editing nor deleting applies to the "all" entry or to an empty selection.
            if (qLi == null || qLi.IsAll)
            {
                DeleteButton.IsEnabled = false;
                EditButton.IsEnabled = false;
            }

            else
            {
                // A queue whose Guid is null can still be edited but not deleted.
                if (qLi.Guid == null)
                {
                    DeleteButton.IsEnabled = false;
                    EditButton.IsEnabled = true;
                }

                else
                {
                    EditButton.IsEnabled = true;
                    DeleteButton.IsEnabled = true;
                }
            }


            if (qLi == null)
            {
                SelectedGuid = null;
            }

            else
            {
                SelectedGuid = qLi.Guid;
            }

            // Clearing the selection updates SelectedGuid but raises no event.
            if (qLi != null && OnSelectionChanged != null)
            {
                OnSelectionChanged.Invoke(
                    this,
                    new DownloadQueueEventArgs
                        {
                            Guid = qLi.Guid,
                            Entry = qLi.Entry
                        });
            }
        }

        private object LanguageResolveCallback(CultureInfo culture, CultureInfo uiCulture, object parameter)
        {
            // Returns the translation for the key passed as the parameter; a non-string parameter
            // gives a null key.
            return LanguageEngine.GetInstance().TranslationByKey(parameter as string);
        }
    }
}
