using System;
using ant.download.BO.enums;

namespace App.Views
{
	/// <summary>
	/// The choice made in CommandPanel ("this download already exists"): what to do, and whether to remember it.
	/// </summary>
	public sealed class CommandArgs : EventArgs
	{
		private DownloadExistsActionEnum state;
		private bool busy;

		public void agf(DownloadExistsActionEnum action)
		{
			state = action;
		}

		public void agf(bool remember)
		{
			busy = remember;
		}

		public DownloadExistsActionEnum GetState()
		{
			return state;
		}

		public bool GetBusy()
		{
			return busy;
		}
	}
}
