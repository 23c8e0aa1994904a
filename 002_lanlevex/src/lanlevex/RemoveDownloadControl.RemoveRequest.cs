namespace lanlevex
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using ant.download.api;
    using MahApps.Metro.Controls.Dialogs;

    public sealed partial class RemoveDownloadControl
    {
        private sealed partial class RemoveRequest
        {
            /// <summary>
            /// Runs once the progress dialog shows: removes the target's downloads (their files too
            /// when RemoveFiles is set; shredded as the settings just stored say), closes the dialog
            /// and reports Removed on the control's thread.
            /// </summary>
            internal void csd(Task<ProgressDialogController> shown)
            {
                AntDownloadManager manager = AntDownloadManager.Instance;
                if (this.Target == StringTable.Get(-1412748873))
                    manager.DeleteAll(this.RemoveFiles);
                else if (this.Target == StringTable.Get(-1412748914))
                    manager.DeleteAllCompleted(this.RemoveFiles);
                else
                    manager.Delete(new List<string>(this.Guids), this.RemoveFiles);

                shown.Result.CloseAsync().Wait();
                this.Owner.Dispatcher.Invoke(this.Owner.RaiseRemoved);
            }
        }
    }
}
