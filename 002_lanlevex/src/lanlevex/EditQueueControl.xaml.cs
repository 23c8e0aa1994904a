/*
 * Lets the user add or edit a download queue. Load fills the controls from an AntQueueInfo, or
 * from defaults when it is null, and records the queue's Guid and whether this is an add. On
 * Loaded, SetupCombos fills the shutdown-type combo and selects the type that Load stored. Confirm
 * checks the name and rate, then builds a new AntQueueInfo from the controls and hands it to
 * AntDownloadManager.Instance.AddUpdateQueue before raising OnSave. Cancel raises only OnClose.
 */
using ant.download.api;
using ninja;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Controls.Primitives;
using easy.vpn.BO;
using ant.download;
using System.Windows.Markup;
using lanlevex.BO;

namespace lanlevex {
	public partial class EditQueueControl : UserControl {

		public event EventHandler<EventArgs>	OnSave;
		public event EventHandler<EventArgs>	OnClose;

		/// <summary>
		/// Load sets this to info.Guid, or to null for an add. The save path copies it onto the new
		/// queue only when editing, so edits go to the same queue.
		/// </summary>
		protected string _editQueueGuid = string.Empty;
		protected bool _editQueueIsAdd;
		/// <summary>
		/// Holds the type Load picked, so it survives SetupCombos clearing and refilling the combo
		/// items.
		/// </summary>
		private SystemShutdownType _shutdownType = SystemShutdownType.Shutdown;

		public EditQueueControl() {
			
			this.InitializeComponent();
			
			this.Loaded += new RoutedEventHandler(EditQueueControl_Loaded);
		}

		void EditQueueControl_Loaded(object sender, RoutedEventArgs e) {
			SetupCombos();
		}

		public bool ShowConfirm(string title, string desc, AntConfirmWindow.AntConfirmMode mode) {
			bool r = Misc.ShowConfirm(title, desc, mode, this.GetParentWindow());
			return r;
		}

		private void CancelEditQueue_Click(object sender, EventArgs e) {
			if (OnClose != null)
				OnClose(this, new EventArgs());
		}

		/// <summary>
		/// The checks run in order: first an empty name, then a rate of 0 while the rate limit is
		/// enabled. Each failure shows an OK dialog and returns, so nothing is saved and OnSave is
		/// not raised.
		/// </summary>
		private void ConfirmEditQueue_Click(object sender, EventArgs e) {
			if (this.Queue_Name.Text.Length == 0) {
				ShowConfirm(LanguageEngine.GetInstance().TranslationByKey("Message_Error"), LanguageEngine.GetInstance().TranslationByKey("EditQueue_NameDesc"), AntConfirmWindow.AntConfirmMode.OK);
				return;
			}
			if (Queue_DownloadRate.Enabled && Queue_DownloadRate.DownloadRate == 0) {
				ShowConfirm(LanguageEngine.GetInstance().TranslationByKey("Message_Error"), LanguageEngine.GetInstance().TranslationByKey("Settings_RateError"), AntConfirmWindow.AntConfirmMode.OK);
				return;
			}
			// A fresh object is built on each save. For an add, Guid is not assigned and keeps
			// whatever default AntQueueInfo gives it.
			AntQueueInfo i = new AntQueueInfo() {
				Name = Queue_Name.Text
			};
			if (!_editQueueIsAdd) {
				i.Guid = _editQueueGuid;
			}
			i.StartAtStartup = Queue_StartWithDN.IsChecked.Value;
			// The schedule control writes its own settings into i before the remaining options are
			// copied in.
			Queue_Schedule.UpdateQueue(i);

			i.CloseDNWhenFinished = EditQueue_ExitDNWhenDone.IsChecked.Value;
			i.RunFileWhenFinished = EditQueue_RunFileWhenDone_Enabled.IsChecked.Value;
			i.RunFile = EditQueue_RunFileWhenDone_File.Text;

			i.ShutdownWhenFinished = EditQueue_ShutdownWhenDone.IsChecked.Value;
			i.ShutdownType = (SystemShutdownType)EditQueue_ShutdownType.SelectedValue;
			i.ForceProcesses = EditQueue_ShutdownForceClose.IsChecked.Value;

			// Makes sure the rate object exists before its fields are written, whether or not
			// UpdateQueue set it.
			if (i.MaxDownloadRate == null)
				i.MaxDownloadRate = new AntMaxDownloadRate();
			i.MaxDownloadRate.Enabled = Queue_DownloadRate.Enabled;
			i.MaxDownloadRate.Rate = Queue_DownloadRate.DownloadRate;
			// OnSave is raised only after AddUpdateQueue returns.
			AntDownloadManager.Instance.AddUpdateQueue(i);

			if (OnSave != null)
				OnSave(this, new EventArgs());

		}

		/// <summary>
		/// A null info means an add: empty name, start-at-startup checked, the other options off
		/// and the Shutdown type. In that case the rate control is not touched and keeps its
		/// earlier values. An existing queue with a null or empty Guid gets a read-only name.
		/// </summary>
		public void Load(AntQueueInfo info) {
			Queue_Name.IsReadOnly = false;
			if (info == null) {
				_editQueueIsAdd = true;
			}
			else {
				_editQueueIsAdd = false;
				if (info.Guid == null || info.Guid.Length == 0) {
					Queue_Name.IsReadOnly = true;
				}
			}
			Queue_Name.Text = info == null ? "" : info.Name;
			Queue_StartWithDN.IsChecked = (info == null) ? true : info.StartAtStartup;
			if (info != null) {
				// This also changes the caller's info, giving it an empty AntMaxDownloadRate when
				// it had none.
				if (info.MaxDownloadRate == null)
					info.MaxDownloadRate = new AntMaxDownloadRate();
				Queue_DownloadRate.Enabled = info.MaxDownloadRate.Enabled;
				Queue_DownloadRate.DownloadRate = info.MaxDownloadRate.Rate;
			}

			EditQueue_ExitDNWhenDone.IsChecked = (info == null) ? false : info.CloseDNWhenFinished;
			EditQueue_RunFileWhenDone_Enabled.IsChecked = (info == null) ? false : info.RunFileWhenFinished;
			EditQueue_RunFileWhenDone_File.Text = (info == null) ? "" : info.RunFile;

			EditQueue_ShutdownWhenDone.IsChecked = (info == null) ? false : info.ShutdownWhenFinished;
			// The chained assignment updates the stored field and the combo together.
			EditQueue_ShutdownType.SelectedValue = _shutdownType = (info == null) ? SystemShutdownType.Shutdown : info.ShutdownType;
			EditQueue_ShutdownForceClose.IsChecked = (info == null) ? false : info.ForceProcesses;

			Queue_Schedule.SetFromQueue(info);

			_editQueueGuid = (info == null) ? null : info.Guid;
		}

		/// <summary>
		/// Adds one item per available type, with a translated label as Content and the enum as
		/// Tag. A type the switch does not list gets an empty label.
		/// </summary>
		public void SetupCombos() {

			EditQueue_ShutdownType.Items.Clear();
			List<SystemShutdownType> l = SystemShutdownManager.ListAvailableTypes();
			foreach (SystemShutdownType t in l) {
				string tn = string.Empty;
				switch (t) {
					case SystemShutdownType.Shutdown:
						tn = LanguageEngine.GetInstance().TranslationByKey("EditQueue_Shutdown_ShutDown");
						break;
					case SystemShutdownType.Hibernate:
						tn = LanguageEngine.GetInstance().TranslationByKey("EditQueue_Shutdown_Hibernate");
						break;
					case SystemShutdownType.Sleep:
						tn = LanguageEngine.GetInstance().TranslationByKey("EditQueue_Shutdown_Sleep");
						break;
				}
				EditQueue_ShutdownType.Items.Add(new ComboBoxItem() {
					Content = tn,
					Tag = t
				});
			}

			// Preselects the type Load set (Shutdown by default); if it is not an available type,
			// nothing is selected and the cast on save would fail.
			EditQueue_ShutdownType.SelectedValue = _shutdownType;
			// With a single available type there is nothing to choose, so the combo is hidden.
			if (l.Count == 1)
				EditQueue_ShutdownType.Visibility = Visibility.Collapsed;
		}

	}
}
