/*
 * Event argument types that carry a download entry, a confirmation prompt with its answer, an
 * edited download's identifier, a target queue for a move, and a delete request with its scope.
 */
using System;

namespace lanlevex
{
	public class ServerListEventArgs : EventArgs
	{
		public ant.download.BO.DownloadListData DownloadDetails { get; set; }

		public ServerListEventArgs(ant.download.BO.DownloadListData s)
		{
			DownloadDetails = s;
		}
	}

	public class RunConfirmEventArgs : EventArgs
	{
		public bool Result { get; set; }

		public string Title { get; set; }
		public string Desc { get; set; }

		public RunConfirmEventArgs() { }
	}

	public class EditDownloadEventArgs : EventArgs
	{
		public string Guid{ get; set; }
	}

    /// <summary>
    /// Reuses the base's DownloadDetails for the entry being moved and adds the identifier of the
    /// target queue.
    /// </summary>
    public class MoveQueueEventArgs : ServerListEventArgs
    {
        public string QueueGuid { get; set; }
		public MoveQueueEventArgs(ant.download.BO.DownloadListData s)
            :base(s)
        {
        }
    }

	public class DeleteDownloadEventArgs : EventArgs
	{

        public DeleteDownloadEventArgs()
        {
            // The default is false, so a delete is quick only when the raiser sets this
            // explicitly.
            this.QuickClear = false; 
        }
		public enum DeleteType
		{
			All,
			Single,
			Completed
		}

		public DeleteType Type { get; set; }

		public ant.download.BO.DownloadListData[] DownloadDetails { get; set; }

        public bool QuickClear { get; set; }
	}
}
