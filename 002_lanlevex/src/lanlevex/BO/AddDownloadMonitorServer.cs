/*
 * Runs one add-download handler for each localhost address, all on port 35648 and each on its own
 * thread. Each handler's OnAddDownload is forwarded to a single static event, with the wrapper as
 * sender. StartAll starts and records a server for every address the localhost lookup returns.
 * StopAll signals each server, waits for its thread and clears the list. Start does nothing while
 * a handler exists, and Stop needs a successful Start first.
 */
namespace lanlevex.BO {
    using System;
    using System.Collections.Generic;

    using System.Threading;

    using MahApps.Metro;
    using System.Net;
    using ant.download;

    public class AddDownloadMonitorServer {
        private AddDownloadMonitorHandler _server;
        
        private Thread _thread;

        public int Port { get; set; }

        public String IPAddress { get; set; }
        
        private static List<AddDownloadMonitorServer> _servers = new List<AddDownloadMonitorServer>();

        public static event EventHandler<AddDownloadMonitorEventArgs> OnAddDownload;
        
        public static void StartAll() {

            try {
                // If the lookup or adding to the list fails, the remaining addresses are skipped,
                // and the servers already started stay in the list.
                System.Net.IPAddress[] addrs = Dns.GetHostEntry("localhost").AddressList;

				foreach (System.Net.IPAddress ip in addrs) {
                    AddDownloadMonitorServer server = new AddDownloadMonitorServer();
                    server.IPAddress = ip.ToString();
                    server.Start();
                    _servers.Add(server);
                }
            } catch (Exception) {
                
            }
        }

        public static void StopAll() {
            foreach (AddDownloadMonitorServer server in _servers) {
                server.Stop();
            }
            _servers.Clear();
        }

		public AddDownloadMonitorServer() {
            this.Port = 35648;
		}

		public void Start() {
			if (_server != null) {
				return;
			}
			try {
				_server = new AddDownloadMonitorHandler(this.Port, this.IPAddress);
				_thread = new Thread(new ThreadStart(this._server.listen));
                _server.OnAddDownload += new EventHandler<AddDownloadMonitorEventArgs>(_server_OnAddDownload);
                _thread.Start();
				
			} catch (Exception ex) {
				LoggingBO.Instance.Log(global::ninja.LanguageEngine.GetInstance().TranslationByKey("Log_HttpServerFailedStart"), 3, ex);
                return;
			}
		}

        private void _server_OnAddDownload(object sender, AddDownloadMonitorEventArgs e) {
            if(OnAddDownload != null) {
                OnAddDownload(this, e);
            }
        }

        public void Stop() {
			// Signal done to the server
			this._server.ExitServer = true;

			// Wait until server is stopped
			while (_thread.IsAlive) {
				Thread.Sleep(100);
			}
			// Clean up
			this._server = null;
			this._thread = null;
		}

	}
}
