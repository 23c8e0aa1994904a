/*
 * Lists the known browsers, each with an enabled flag, plus an all-browsers box, all read from and
 * written to the AntConfigManager singleton. On Loaded it builds one entry per browser from
 * GetKnownBrowsers, with Enabled taken from the config, and binds the list to them. Clicks write
 * the flags back.
 */
using ant.download.api;
using lanlevex.api;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;

namespace lanlevex {
	public partial class EnableBrowsers : UserControl {

		public class BrowserEntry{
			public BrowserInfo Info { get; set; }
			public bool Enabled { get; set; }
			/// <summary>
			/// True only when Info exists and has a non-empty InstallLink.
			/// </summary>
			public bool HasInfoLink {
				get {
					if (Info == null)
						return false;
					return (Info.InstallLink != null && Info.InstallLink.Length > 0);
				}
			}
		}
		List<BrowserEntry> Entries = new List<BrowserEntry>();

		public EnableBrowsers() {
			this.InitializeComponent();
			this.Loaded += new RoutedEventHandler(EnableBrowsers_Loaded);
		}

		void EnableBrowsers_Loaded(object sender, RoutedEventArgs e) {
			Entries = GetEntries(BrowserInfo.GetKnownBrowsers());
			BrowserList.ItemsSource = Entries;

			AllBrowsers.IsChecked = AntSingleton<AntConfigManager>.Instance.GetAllBrowsersEnabled();
		}

		private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e) {
			Hyperlink h = sender as Hyperlink;
			// The hyperlink's Tag must hold a BrowserEnum, or the cast throws. The link's URI
			// opens in that browser.
			BrowserEnum en = (BrowserEnum)h.Tag;
			BrowserInfo.OpenWithBrowser(h.NavigateUri.ToString(), en, true);
		}

		private List<BrowserEntry> GetEntries(List<BrowserInfo> list) {
			List<BrowserEntry> en = new List<BrowserEntry>();
			foreach (BrowserInfo i in list) {
				BrowserEntry b = new BrowserEntry() {
					Info = i,
					Enabled = AntSingleton<AntConfigManager>.Instance.IsBrowserEnabled(i.Browser)
				};
				en.Add(b);
			}
			return en;
		}

		private void AllBrowsers_Click(object sender, RoutedEventArgs e) {
			AntSingleton<AntConfigManager>.Instance.SetAllBrowsersEnabled(AllBrowsers.IsChecked.Value);
		}

		/// <summary>
		/// Writes the Enabled flag of every entry back to the config, not only the clicked one's.
		/// </summary>
		private void CheckBox_Click(object sender, RoutedEventArgs e) {
			foreach (BrowserEntry b in Entries) {
				AntSingleton<AntConfigManager>.Instance.SetBrowserEnabled(b.Info.Browser, b.Enabled);
			}
		}
	}
}
