/*
 * Runs a TCP accept loop that binds to the configured address or the first localhost address and
 * gives each accepted client to an HttpProcessor on its own thread. When binding or accepting
 * fails, it stops the listener and tries again until ExitServer is set. Subclasses supply the GET
 * and POST handlers, and each processor receives this server instance. ExitServer is the flag
 * shared across threads, guarded by a lock, and it lets another thread end both loops.
 */
namespace Bend.Util {

    using System;
    using System.Net;
    using System.Net.Sockets;
    using System.IO;
    using System.Threading;
    using lanlevex;
    using ninja;
    using System.Windows;
    
    public abstract class HttpServer {

		private object _lock = new object();

		protected int port;
        protected String ip;
        TcpListener listener;
        

		private bool exit_server = false;

		/// <summary>
		/// Construct server with suplied port.
		/// </summary>
		/// <param name="port">Port of the server.</param>
		public HttpServer(int port, String ipaddress) {

            this.port = port;
            this.ip = ipaddress;
        }

		public void listen() {
            String lastOut = String.Empty;

            // The start message is logged only on the first bind attempt, so the retries that
            // follow a failure do not log it again.
            bool firstPass = false;

            while (!ExitServer) {
				try {

                    // Defaults to the first localhost address, also for a configured ip that fails to parse.
                    IPAddress ip = Dns.GetHostEntry("localhost").AddressList[0];
                    IPAddress parsed;
                    if (this.ip != null && this.ip.Length > 0 && IPAddress.TryParse(this.ip, out parsed)) {
                        ip = parsed;
                    }

                    if(!firstPass) {
                        LoggingBO.Instance.Log(String.Format("{2} ({0}:{1})", ip, port ,LanguageEngine.GetInstance().TranslationByKey("Log_StartingExtensionService")), 1, null);

                    }

                    firstPass = true;

                    listener = new TcpListener(ip, port);

                    listener.Start();
                    while (!ExitServer) {

						// Polling Pending with a short sleep, instead of blocking in
						// AcceptTcpClient, lets the inner loop notice ExitServer within about 10
						// ms when no client is waiting.
						if(!listener.Pending()) {
							Thread.Sleep(10);
							continue;
						}

						TcpClient s = listener.AcceptTcpClient();
                        HttpProcessor processor = new HttpProcessor(s, this);

                        Thread thread = new Thread(new ThreadStart(processor.process));
						thread.Start();
					}
				} catch (Exception ex) {
					// A failure with the same message as the previous one is not logged again, and
					// the 100 ms sleep spaces out the retries.
					if (lastOut != ex.Message) {
						LoggingBO.Instance.Log(String.Format("{1} ({0})", ex.Message, LanguageEngine.GetInstance().TranslationByKey("Log_HttpServerFailedStart")), 3, ex);
                        lastOut = ex.Message;
					}
                    
					Thread.Sleep(100);
				} finally {
					// Frees the port, so a retry or a later start can bind it again.
					if (listener != null) {
						listener.Stop();
						listener = null;
					}
				}
			}
		}

		public bool ExitServer {
			get {
				bool val = false;
				lock (this._lock) {
					val = exit_server;
				}
				return val;
			}
			set {
				lock (this._lock) {
					exit_server = value;
				}
			}
		}

		public abstract void handleGETRequest(HttpProcessor p);
        public abstract void handlePOSTRequest(HttpProcessor p, StreamReader inputData);

    }

}
