using System;
using System.Threading.Tasks;
using ant.download;
using ant.download.api;
using ant.download.BO.enums;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using ninja;

namespace easy.vpn.BO
{
    /// <summary>
    /// The Misc members of the add-download and refresh-link screens: the duplicate check and the
    /// URL check behind a progress dialog.
    /// </summary>
    public static partial class Misc
    {
        /// <summary>
        /// Null when no download has this URL. Otherwise the action of the setting (Ask asks: Yes
        /// adds it again, No cancels); Restart and Execute are done here on the existing download.
        /// </summary>
        public static DownloadExistsActionEnum? CheckExistingDownload(string url, MetroWindow owner)
        {
            AntDownloadEntry existing = null;
            foreach (AntDownloadEntry entry in AntDownloadManager.Instance.List(true))
            {
                if (entry.Source == url)
                {
                    existing = entry;
                    break;
                }
            }
            if (existing == null)
                return null;

            DownloadExistsActionEnum action = AntSingleton<AntConfigManager>.Instance.DownloadExistsAction2();
            if (action == DownloadExistsActionEnum.Ask)
            {
                action = ShowConfirm(LanguageEngine.GetInstance().TranslationByKey("Message_Confirm"), LanguageEngine.GetInstance().TranslationByKey("AddDownload_DuplicateConfirm"), AntConfirmWindow.AntConfirmMode.YesNo, owner)
                    ? DownloadExistsActionEnum.AddNew : DownloadExistsActionEnum.Cancel;
            }

            switch (action)
            {
                case DownloadExistsActionEnum.Restart:
                    AntDownloadManager.Instance.Restart(existing.Guid);
                    break;
                case DownloadExistsActionEnum.Execute:
                    AntDownloadManager.Instance.Execute(existing.Guid, false);
                    break;
            }
            return action;
        }

        /// <summary>
        /// Checks the URL on a worker behind a cancelable progress dialog over owner, then calls
        /// onDone on the UI thread with the answer; an answer with an error is passed on only when
        /// the user accepts it. Nothing is called after Cancel.
        /// </summary>
        public static void CheckDownload(string url, string username, string password, string referer, Func<AntDownloadStub, bool> onDone, MetroWindow owner)
        {
            var check = new DownloadCheck { Url = url, Username = username, Password = password, Referer = referer, OnDone = onDone, Owner = owner };
            owner.ShowProgressAsync(LanguageEngine.GetInstance().TranslationByKey("Misc_PleaseWait"), LanguageEngine.GetInstance().TranslationByKey("AddDownload_Checking"), false)
                .ContinueWith(new Action<Task<ProgressDialogController>>(check.Run));
        }

        sealed class DownloadCheck
        {
            public string Url, Username, Password, Referer;
            public Func<AntDownloadStub, bool> OnDone;
            public MetroWindow Owner;
            ProgressDialogController _controller;
            AntDownloadStub _stub;

            public void Run(Task<ProgressDialogController> progress)
            {
                _controller = progress.Result;
                _controller.SetCancelText(LanguageEngine.GetInstance().TranslationByKey("Button_Cancel"));
                _controller.SetCancelable(true);
                try
                {
                    _stub = AntDownloadInfo.GetInfoAsync(Url, Username, Password, Referer, null, Poll);
                }
                catch (Exception ex)
                {
                    _stub = new AntDownloadStub { Status = AntDownloadStub.AntDownloadHeaderStatus.Unknown, ErrorText = ex.Message, Info = new AntDownloadStub.StubInfo { Location = Url } };
                }
                _controller.CloseAsync();
                Owner.Dispatcher.BeginInvoke(new Action(Finish));
            }

            void Poll(object sender, AntDownloadInfo.GetInfoAsyncEventArgs args)
            {
                args.Cancelled = _controller.IsCanceled;
            }

            void Finish()
            {
                if (_stub == null)
                    return;
                if (_stub.Status == AntDownloadStub.AntDownloadHeaderStatus.OK
                    || ShowConfirm(LanguageEngine.GetInstance().TranslationByKey("Message_Error"), String.Format("{0}\n\n{1}", _stub.ErrorText, LanguageEngine.GetInstance().TranslationByKey("AddDownload_ConfirmWithError")), AntConfirmWindow.AntConfirmMode.YesNo, Owner))
                {
                    OnDone(_stub);
                }
            }
        }
    }
}
