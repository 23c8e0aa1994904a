using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using ant.download;
using ant.download.api;
using ant.download.BO.enums;
using lanlevex.api;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using ninja;

namespace easy.vpn.BO
{
    /// <summary>
    /// The Misc members that look at downloads before one is added or refreshed (WPF dialogs).
    /// </summary>
    public static partial class Misc
    {
        /// <summary>
        /// null when no download has this URL. Otherwise the duplicate setting decides (Ask shows a Yes/No
        /// question: Yes adds anew, No cancels); Restart and Execute are carried out on the existing download here.
        /// </summary>
        public static DownloadExistsActionEnum? CheckExistingDownload(string url, MetroWindow parent)
        {
            AntDownloadEntry existing = AntDownloadManager.Instance.List(true)
                .FirstOrDefault(d => string.Equals(d.Source, url, StringComparison.OrdinalIgnoreCase));
            if (existing == null)
                return null;

            DownloadExistsActionEnum action = AntSingleton<AntConfigManager>.Instance.GetDownloadExistsAction();
            if (action == DownloadExistsActionEnum.Ask)
            {
                LanguageEngine lang = LanguageEngine.GetInstance();
                action = ShowConfirm(lang.TranslationByKey("Message_Confirm"), lang.TranslationByKey("Download_Duplicate_Question"), AntConfirmWindow.AntConfirmMode.YesNo, parent)
                    ? DownloadExistsActionEnum.AddNew : DownloadExistsActionEnum.Cancel;
            }
            if (action == DownloadExistsActionEnum.Restart)
                AntDownloadManager.Instance.Restart(existing.Guid);
            else if (action == DownloadExistsActionEnum.Execute)
                AntDownloadManager.Instance.Execute(existing.Guid, false);
            return action;
        }

        /// <summary>
        /// Asks the server about the URL behind a cancellable progress dialog, then calls onFinish on the UI
        /// thread with the answer; when cancelled, or after the message an error shows, onCancel instead.
        /// </summary>
        public static void CheckDownload(string url, string username, string password, string referer, Func<AntDownloadStub, bool> onFinish, MetroWindow parent, Action onCancel = null)
        {
            LanguageEngine lang = LanguageEngine.GetInstance();
            parent.ShowProgressAsync(lang.TranslationByKey("Misc_PleaseWait"), lang.TranslationByKey("AddDownload_Checking"), false)
                .ContinueWith(p =>
                {
                    ProgressDialogController controller = p.Result;
                    controller.SetCancelText(lang.TranslationByKey("Button_Cancel"));
                    try
                    {
                        controller.SetCancelable(true);
                        AntDownloadStub downloadInfo = AntDownloadInfo.GetInfoAsync(url, username, password, referer, null,
                            delegate(object s, AntDownloadInfo.GetInfoAsyncEventArgs args) { args.Cancelled = controller.IsCanceled; });
                        controller.CloseAsync();
                        if (downloadInfo == null)
                        {
                            if (onCancel != null) parent.Dispatcher.BeginInvoke(onCancel);
                            return;
                        }
                        if (downloadInfo.Info.FinalLocation == null)
                            downloadInfo.Info.FinalLocation = url;
                        parent.Dispatcher.BeginInvoke(new Action(() => onFinish(downloadInfo)));
                    }
                    catch (Exception)
                    {
                        try { controller.CloseAsync(); } catch (Exception) { }
                        parent.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            ShowConfirm(lang.TranslationByKey("Message_Error"), lang.TranslationByKey("Error_Unknown"), AntConfirmWindow.AntConfirmMode.OK, parent);
                            if (onCancel != null) onCancel();
                        }));
                    }
                });
        }

        /// <summary>What loadUrl found: the media entries, and whether nothing more needs telling the user
        /// (the search was cancelled).</summary>
        public sealed class UrlLoadResult
        {
            private readonly bool handled;

            public UrlLoadResult(List<AntMediaEntry> media, bool handled)
            {
                Media = media;
                this.handled = handled;
            }

            public List<AntMediaEntry> Media { get; private set; }

            public bool isHandled()
            {
                return handled;
            }
        }

        /// <summary>
        /// Looks up the media behind a page address off the UI thread (a cancellable progress dialog over a
        /// MetroWindow owner) and hands the result to onDone on the owner's thread.
        /// </summary>
        public static void loadUrl(string url, bool flatList, string firstArgument, string secondArgument, Func<UrlLoadResult, bool> onDone, Window owner)
        {
            LanguageEngine lang = LanguageEngine.GetInstance();
            MetroWindow metro = owner as MetroWindow;
            Task<ProgressDialogController> progress = metro != null
                ? metro.ShowProgressAsync(lang.TranslationByKey("Misc_PleaseWait"), lang.TranslationByKey("AddDownload_Checking"), false)
                : Task.FromResult<ProgressDialogController>(null);
            progress.ContinueWith(p =>
            {
                ProgressDialogController controller = p.Result;
                if (controller != null)
                {
                    controller.SetCancelText(lang.TranslationByKey("Button_Cancel"));
                    controller.SetCancelable(true);
                }
                List<AntMediaEntry> media = AntMediaResolver.ResolveSafe(url, flatList, firstArgument, secondArgument,
                    delegate(object s, AntMediaResolver.AntMediaResolverCallbackArgs args) { args.SetCancelled(controller != null && controller.IsCanceled); });
                bool cancelled = controller != null && controller.IsCanceled;
                if (controller != null)
                    controller.CloseAsync();
                UrlLoadResult result = new UrlLoadResult(cancelled ? new List<AntMediaEntry>() : media, cancelled);
                owner.Dispatcher.BeginInvoke(new Action(() => onDone(result)));
            });
        }
    }
}
