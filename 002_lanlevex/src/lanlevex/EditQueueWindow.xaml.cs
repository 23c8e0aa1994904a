/*
 * Shows the queue editor control Details in a window. It subscribes to the control's save and
 * close events on Loaded, re-raises each one as its own event and then closes itself.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ninja;
using ant.download.api;
using System.Windows.Markup;
using lanlevex.BO;

namespace lanlevex {
	public partial class EditQueueWindow {
		public event EventHandler<EventArgs>	OnSave;
		public event EventHandler<EventArgs>	OnClose;

		public EditQueueWindow() {
			this.InitializeComponent();
			
			this.Loaded += new RoutedEventHandler(EditQueueWindow_Loaded);
		}

		void EditQueueWindow_Loaded(object sender, RoutedEventArgs e) {
			Details.OnClose += new EventHandler<EventArgs>(Details_OnClose);
			Details.OnSave += new EventHandler<EventArgs>(Details_OnSave);
		}

		void Details_OnSave(object sender, EventArgs e) {
			if (OnSave != null)
				OnSave(this, new EventArgs());
			// Listeners run before Close, so the window is still open while they handle OnSave.
			this.Close();
		}

		void Details_OnClose(object sender, EventArgs e) {
			if (OnClose != null)
				OnClose(this, new EventArgs());
			this.Close();
		}
	}
}
