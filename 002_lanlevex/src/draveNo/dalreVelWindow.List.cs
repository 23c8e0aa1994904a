using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using ant.download;
using ant.download.api;
using ant.download.BO;
using App.Views;
using dalrevel.drabetor;
using easy.vpn.BO;
using lanlevex;

namespace draveNo
{
    /// <summary>
    /// The download list: one row per download of the engine, shown by the grid
    /// (lanlevex.DownloadListView) or the card list (dalrevel.drabetor.DownloadListBox), and the
    /// list's requests (edit, refresh link, delete, move to queue, confirm, new order).
    /// </summary>
    public partial class dalreVelWindow
    {
        private readonly ObservableCollection<DownloadListData> _rows = new ObservableCollection<DownloadListData>();
        private DownloadListView _gridList;
        private DownloadListBox _cardList;

        partial void ShowList(DownloadList.ListStyle style)
        {
            if (style == DownloadList.ListStyle.Grid)
            {
                if (_gridList == null)
                {
                    _gridList = new DownloadListView();
                    _gridList.List.ItemsSource = _rows;
                    HookList(_gridList);
                }
                ListHost.Content = _gridList;
            }
            else
            {
                if (_cardList == null)
                {
                    _cardList = new DownloadListBox();
                    _cardList.listBox.ItemsSource = _rows;
                    HookList(_cardList);
                }
                ListHost.Content = _cardList;
            }
        }

        private void HookList(DownloadListBase list)
        {
            list.EditDownloadClicked += List_EditDownloadClicked;
            list.RefreshLinkClicked += List_RefreshLinkClicked;
            list.DeleteClicked += List_DeleteClicked;
            list.MoveQueueClicked += List_MoveQueueClicked;
            list.RunConfirmBox += List_RunConfirmBox;
            list.SortOrderChanged += List_SortOrderChanged;
        }

        /// <summary>Rows follow the engine's list: same downloads, same order.</summary>
        partial void FillList()
        {
            List<AntDownloadEntry> entries = AntDownloadManager.Instance.List(true).ToList();

            for (int i = _rows.Count - 1; i >= 0; i--)
            {
                if (!entries.Any(d => d.Guid == _rows[i].Guid))
                    _rows.RemoveAt(i);
            }

            for (int i = 0; i < entries.Count; i++)
            {
                DownloadListData row = _rows.FirstOrDefault(r => r.Guid == entries[i].Guid);
                if (row == null)
                {
                    row = new DownloadListData { Guid = entries[i].Guid };
                    _rows.Insert(i, row);
                }
                else if (_rows.IndexOf(row) != i)
                {
                    _rows.Move(_rows.IndexOf(row), i);
                }
                FillRow(row, entries[i]);
            }
        }

        partial void RefreshEntry(AntDownloadEntry entry)
        {
            DownloadListData row = entry == null ? null : _rows.FirstOrDefault(r => r.Guid == entry.Guid);
            if (row == null)
                return;

            FillRow(row, entry);
            row.AddRateSample(entry.DownloadRate);
        }

        private static void FillRow(DownloadListData row, AntDownloadEntry entry)
        {
            row.Source = entry.Source;
            row.Destination = entry.Destination;
            row.Filename = string.IsNullOrEmpty(entry.Destination) ? entry.Filename : Path.GetFileName(entry.Destination);
            row.Length = entry.Length;
            row.QueueGuid = entry.QueueGuid;
            row.Paused = entry.Paused;
            row.CanResume = entry.CanResume;
            row.IsDownloading = entry.IsDownloading;
            row.PercentComplete = entry.PercentComplete;
            row.Rate = entry.IsDownloading ? entry.DownloadRate : 0;
            row.ETATime = entry.IsDownloading ? entry.ETA : (TimeSpan?)null;
            row.ETA = entry.IsDownloading ? entry.ETA.ToString(@"hh\:mm\:ss") : string.Empty;
            row.Description = entry.Error ?? string.Empty;
            row.Chunks = entry.Chunks;
            row.RaiseAllChanged();
        }

        private void List_EditDownloadClicked(object sender, EditDownloadEventArgs e)
        {
            AntDownloadEntry entry = AntDownloadManager.Instance.Get(e.Guid);
            if (entry != null)
                OpenEditDownload(entry);
        }

        private void List_RefreshLinkClicked(object sender, EditDownloadEventArgs e)
        {
            AntDownloadEntry entry = AntDownloadManager.Instance.Get(e.Guid);
            if (entry != null)
                OpenRefreshLink(entry);
        }

        /// <summary>Quick clear removes at once, keeping the files; otherwise the remove dialog asks.</summary>
        private void List_DeleteClicked(object sender, DeleteDownloadEventArgs e)
        {
            if (!e.QuickClear)
            {
                OpenRemoveDownloads(e);
                return;
            }

            DeleteDownloads(e, false);
        }

        /// <summary>Removes the downloads the event names from the list; with deleteData their files go too
        /// (shredded as the stored remove choices say).</summary>
        private void DeleteDownloads(DeleteDownloadEventArgs e, bool deleteData)
        {
            switch (e.Type)
            {
                case DeleteDownloadEventArgs.DeleteType.All:
                    AntDownloadManager.Instance.DeleteAll(deleteData);
                    break;
                case DeleteDownloadEventArgs.DeleteType.Completed:
                    AntDownloadManager.Instance.DeleteAllCompleted(deleteData);
                    break;
                default:
                    AntDownloadManager.Instance.Delete(e.DownloadDetails.Select(d => d.Guid).ToList(), deleteData);
                    break;
            }
            UpdateDownloadList(false);
        }

        private void List_MoveQueueClicked(object sender, MoveQueueEventArgs e)
        {
            AntDownloadManager.Instance.UpdateDownload(e.DownloadDetails.Guid, new AntDownloadManager.UpdateDownloadInfo { QueueGuid = e.QueueGuid });
        }

        private void List_RunConfirmBox(object sender, RunConfirmEventArgs e)
        {
            e.Result = Misc.ShowConfirm(e.Title, e.Desc, AntConfirmWindow.AntConfirmMode.YesNo, this);
        }

        /// <summary>Moved to the top or bottom: the rows take the new order before the list reselects them.</summary>
        private void List_SortOrderChanged(object sender, EventArgs e)
        {
            FillList();
        }

        /// <summary>AddDownloadWindow in edit mode for the download.</summary>
        partial void OpenEditDownload(AntDownloadEntry entry);

        /// <summary>A window with RefreshLinkControl for the download.</summary>
        partial void OpenRefreshLink(AntDownloadEntry entry);

        /// <summary>RemoveDownloadWindow (RemoveDownloadControl) for the downloads the event names.</summary>
        partial void OpenRemoveDownloads(DeleteDownloadEventArgs e);
    }
}
