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
		private bool remember;

		public void SetState(DownloadExistsActionEnum action)
		{
			state = action;
		}

		public void SetRemember(bool remember)
		{
			this.remember = remember;
		}

		public DownloadExistsActionEnum GetState()
		{
			return state;
		}

		public bool GetRemember()
		{
			return remember;
		}
	}
}
