/*
 * Carries one add-download request, its response and the browser it came from through the
 * OnAddDownload events.
 */
namespace lanlevex.BO {
    using System;

    public class AddDownloadMonitorEventArgs : EventArgs {

        public AddDownloadRequest Request { get; set; }
		
        public AntDownloadResponse Response { get; set; }
		
        public api.BrowserEnum Browser { get; set; }
    }

}
