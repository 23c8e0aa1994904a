/*
 * Handles add-download requests that arrive as JSON text, detects the sending browser from a
 * request header, and passes the request to subscribers of its processed event before writing the
 * JSON response back through the request context. Subscribers are added and removed with lock-free
 * compare-and-swap loops, so registration can race with request handling. A request that cannot be
 * read, parsed or handled gets a failure response instead.
 */
using App.Views;
using lanlevex.BO;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace lanlevex.cmds
{
	public sealed class DownloadRequestHandler : RequestHandlerBase
	{
		/// <summary>
		/// Multicast subscriber list raised once per handled request, changed only through the
		/// attach and detach methods below.
		/// </summary>
		private EventHandler<DownloadEventArgs> processed;
		public DownloadRequestHandler(int backlog, string myPipeName) : base(backlog, myPipeName)
		{
		}

		public void AttachProcessedHandler(EventHandler<DownloadEventArgs> handler)
		{
			EventHandler<DownloadEventArgs> eventHandler = this.processed;
			EventHandler<DownloadEventArgs> eventHandler2;
			// Combine onto the snapshot and publish it only if the field still holds that
			// snapshot; if another thread changed it meanwhile, retry with the newer value so no
			// subscriber is lost.
			do
			{
				eventHandler2 = eventHandler;
				EventHandler<DownloadEventArgs> value = (EventHandler<DownloadEventArgs>)Delegate.Combine(eventHandler2, handler);
				eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler<DownloadEventArgs>>(ref this.processed, value, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}

		public void DetachProcessedHandler(EventHandler<DownloadEventArgs> handler)
		{
			EventHandler<DownloadEventArgs> eventHandler = this.processed;
			EventHandler<DownloadEventArgs> eventHandler2;
			// Same compare-and-swap retry as attaching, but removing the handler from the
			// snapshot.
			do
			{
				eventHandler2 = eventHandler;
				EventHandler<DownloadEventArgs> value = (EventHandler<DownloadEventArgs>)Delegate.Remove(eventHandler2, handler);
				eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler<DownloadEventArgs>>(ref this.processed, value, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}

		public override void WriteVersion(RequestContext psc)
		{
			// Writes one line holding the install's client id, formatted by a table string.
			psc.Writer.WriteLine(String.Format(StringTable.GetString(-1412743561), easy.vpn.BO.Misc.GetUniqueClientIdForInstall()));
		}

		// Process incoming data
		public override void HandleAddDownload(RequestContext psc, StreamReader reader)
		{
			try
			{
				string str;
				// The whole remaining stream is taken as one JSON object.
				string serializedAddDownloadRequest = reader.ReadToEnd();
				AddDownloadRequest addDownloadRequest = JsonConvert.DeserializeObject<AddDownloadRequest>(serializedAddDownloadRequest);

				// A null or empty command falls back to a default from the string table.
				if (addDownloadRequest.Command == null || addDownloadRequest.Command.Length == 0)
				{
					addDownloadRequest.Command = StringTable.GetString(-1412731392);
				}

				BrowserKind browser;
				browser = BrowserKind.Unknown;

				// Browser stays Unknown when the header is absent, not a string, or matches
				// nothing; checks run in order, so the first match wins.
				if (psc.Headers.Contains(StringTable.GetString(-1412743502)))
				{
					str = psc.Headers[StringTable.GetString(-1412743502)] as string;

					if (str != null)
					{
						str = str.ToLower();

						if (str.Contains(StringTable.GetString(-1412743547)) || str.Contains(StringTable.GetString(-1412743538)))
						{
							browser = BrowserKind.Opera;
						}
						else if (str.Contains(StringTable.GetString(-1412743526)))
						{
							browser = BrowserKind.Firefox;
						}
						else if (str.Contains(StringTable.GetString(-1412743448)))
						{
							browser = BrowserKind.Chrome;
						}
						else if (str.Contains(StringTable.GetString(-1412743433)))
						{
							browser = BrowserKind.InternetExplorer;
						}
					}
				}

				EventHandler<DownloadEventArgs> eventHandler;

				// The response starts as success; subscribers receive these args and may change
				// it.
				DownloadEventArgs _AddDownloadResponse = new DownloadEventArgs();
				_AddDownloadResponse.Set(addDownloadRequest);
				_AddDownloadResponse.Set(new ApiResponse { Success = true });
				_AddDownloadResponse.Browser = browser;
				DownloadEventArgs _AddDownloadResponse2 = _AddDownloadResponse;

				// Reading the field once means the null check and the call use the same delegate
				// even if a handler is detached concurrently.
				eventHandler = this.processed;

				if (eventHandler != null)
				{
					eventHandler(this, _AddDownloadResponse2);
				}

				psc.Log(StringTable.GetString(-1412742905));

				// If the response is null afterwards, nothing is written.
				if (_AddDownloadResponse2.GetResponse() != null)
				{
					psc.Writer.WriteLine(JsonConvert.SerializeObject(_AddDownloadResponse2.GetResponse()));
				}



			}
			catch (Exception)
			{
				// Any failure above, including a null request from JSON null, yields a failure
				// response; errors while writing it are swallowed.
				try
				{
					ApiResponse failureResponse = new ApiResponse { Success = false };

					psc.Writer.WriteLine(JsonConvert.SerializeObject(failureResponse));
				}
				catch
				{
				}
			}
		}
	}
}
