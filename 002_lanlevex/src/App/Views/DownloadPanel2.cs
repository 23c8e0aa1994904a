using ant.download.api;
using draveNo;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.Controls;
using easy.vpn.BO;
using lanlevex.api;
namespace App.Views
{
	public sealed partial class DownloadPanel2 : UserControl, System.Windows.Markup.IComponentConnector
	{
		public event EventHandler<EventArgs> Completed;
		public AntDownloadEntry SelectedEntry;
		private bool isStarting;
		internal TextBox PathBox;
		private bool contentLoaded;

		protected void StartDefaultDownload(object sender, EventArgs e)
		{
			StartDownload(string.Empty, null, string.Empty);
		}

		public bool ConfirmCredentials(string title, string message, MessageDialog.DialogMode mode)
		{
			return Misc.cvu(title, message, mode, WindowLocator.qb((UserControl)this));
		}

		protected dalreVelWindow GetMainWindow()
		{
			return Application.Current.MainWindow as dalreVelWindow;
		}

		public DownloadPanel2()
		{
			InitializeComponent();
		}

		protected void OpenInBrowser(object sender, EventArgs e)
		{
			if (SelectedEntry != null)
			{
				string currentHost = ((SelectedEntry.blo() != null && SelectedEntry.blo().Length > 0) ? SelectedEntry.blo() : SelectedEntry.blj());
				BrowserInfo.OpenWithBrowser(currentHost, default(BrowserKind?), true);
			}
		}

		protected void RaiseCompleted(object sender, EventArgs e)
		{
			if (Completed != null)
			{
				Completed(this, new EventArgs());
			}
		}

		public void StartDownload(string password, Dictionary<string, string> headers, string savePath)
		{
			DownloadState state = new DownloadState();
			state.Owner = this;
			state.Headers = headers;
			state.SavePath = savePath;
			if (SelectedEntry != null && !isStarting)
			{
				isStarting = true;
				if (password != null && password.Length > 0 && !ConfirmCredentials(ninja.LanguageEngine.GetInstance().TranslationByKey("Login"), ninja.LanguageEngine.GetInstance().TranslationByKey("BaiDu_Password_Missing"), MessageDialog.DialogMode.Question))
				{
					isStarting = false;
					return;
				}
				if (password != null && password.Length > 0)
				{
					PathBox.Text = password;
				}
				else
				{
					password = PathBox.Text;
				}
				if (!Misc.dqh(PathBox.Text))
				{
					ConfirmCredentials(ninja.LanguageEngine.GetInstance().TranslationByKey("Login"), ninja.LanguageEngine.GetInstance().TranslationByKey("Enter_BaiDu_Password"), MessageDialog.DialogMode.OK);
					isStarting = false;
					return;
				}
				string entryLink = SelectedEntry.blk();
				string entryCode = SelectedEntry.bll();
				MetroWindow ownerWindow = WindowLocator.dbs((UserControl)this);
				Misc.cvu(password, entryLink, entryCode, state.SavePath, new Func<DownloadRecord, bool>(state.beq), ownerWindow);
			}
		}

		internal void SetEntry(AntDownloadEntry entry)
		{
			SelectedEntry = entry;
			PathBox.Text = string.Empty;
		}

		[System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		[DebuggerNonUserCode]
		public void InitializeComponent()
		{
			if (!contentLoaded)
			{
				contentLoaded = true;
				Uri resourceLocator = new Uri("/lanlevex;component/dialogs/pcsbaidudlg.xaml", UriKind.Relative);
				Application.LoadComponent(this, resourceLocator);
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[DebuggerNonUserCode]
		[System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
		{
			switch (connectionId)
			{
			case 1:
				((Button)target).Click += OpenInBrowser;
				break;
			case 2:
				PathBox = (TextBox)target;
				break;
			case 3:
				((Button)target).Click += StartDefaultDownload;
				break;
			case 4:
				((Button)target).Click += RaiseCompleted;
				break;
			default:
				contentLoaded = true;
				break;
			}
		}

		private sealed partial class DownloadState
		{
			public Dictionary<string, string> Headers;
			public string SavePath;
			public DownloadPanel2 Owner;
		}
	}
}
