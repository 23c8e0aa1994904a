/*
 * YoutubeDL runs an external executable as a child process and turns its text output into a
 * YoutubeResult. FetchMediaInfo calls RunDownloader. RunDownloader checks that the executable
 * exists, builds a command line from StringTable format strings with values escaped by
 * EscapeArgument, and runs it through ProcessRunner with the configured timeout. OnProcessPolling
 * is registered with ProcessRunner and passes cancel requests from the progress handlers back to
 * the run. Each output line is parsed as a MediaItem by JsonConvert, and failures become a
 * ResultStatus instead of an exception.
 */
namespace ant.youtube
{
	using Newtonsoft.Json;
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.IO;
	using System.Reflection;
	using System.Text;
	using System.Text.RegularExpressions;

	/// <summary>
	/// YoutubeDL wrapper.
	/// </summary>
	public sealed partial class YoutubeDL
	{
		// 10 sec of timeout default.
		private int _timeout;
		/// <summary>
		/// Joined with _filename by Path.Combine in RunDownloader to form the executable path.
		/// </summary>
		private string _appPath;
		/// <summary>
		/// Appended to the command line as is, without EscapeArgument, whenever it is not null.
		/// </summary>
		private string _extraArguments;
		private string _filename;
		/// <summary>
		/// Changed only through the compare-and-swap loops in AddProgressHandler and
		/// RemoveProgressHandler.
		/// </summary>
		private EventHandler<YoutubeDL.CancelRequestEventArgs> _progressHandler;

		/// <summary>
		/// Initialize YoutubeDL wrapper with default parameters.
		/// </summary>
		public YoutubeDL()
		{
			// The value 10000 is passed unchanged to ProcessRunner.SetTimeout on each run.
			this.SetTimeout(10 * 1000);
			this.SetExecutableDirectory(YoutubeDL.GetApplicationDirectory());
			this.SetExecutableName(StringTable.GetString(-1412732358));
		}

		/// <summary>
		/// Directory of the running assembly.
		/// </summary>
		/// <returns></returns>
		public static string GetApplicationDirectory()
		{
			string codeBase = Assembly.GetExecutingAssembly().CodeBase;
			UriBuilder uriBuilder = new UriBuilder(codeBase);
			string path = Uri.UnescapeDataString(uriBuilder.Path);

			return Path.GetDirectoryName(path);
		}

		/// <summary>
		/// Process timeout.
		/// </summary>
		public int GetTimeout()
		{
			return this._timeout;
		}

		/// <summary>
		/// Process timeout.
		/// </summary>
		/// <param name="value"></param>
		public void SetTimeout(int value)
		{
			this._timeout = value;
		}

		/// <summary>
		/// Directory with youtube-dl
		/// </summary>
		/// <returns></returns>
		public string GetExecutableDirectory()
		{
			return this._appPath;
		}

		/// <summary>
		/// Directory with youtube-dl
		/// </summary>
		/// <param name="value"></param>
		public void SetExecutableDirectory(string value)
		{
			this._appPath = value;
		}

		/// <summary>
		/// Additional arguments passed to youtube-dl.
		/// </summary>
		/// <returns></returns>
		public string GetExtraArguments()
		{
			return this._extraArguments;
		}

		/// <summary>
		/// Additional arguments passed to youtube-dl.
		/// </summary>
		/// <param name="value"></param>
		public void SetExtraArguments(string value)
		{
			this._extraArguments = value;
		}

		/// <summary>
		/// youtube-dl executable name.
		/// </summary>
		/// <returns></returns>
		public string GetExecutableName()
		{
			return this._filename;
		}

		/// <summary>
		/// youtube-dl executable name.
		/// </summary>
		/// <param name="value"></param>
		public void SetExecutableName(string value)
		{
			this._filename = value;
		}

		public void AddProgressHandler(EventHandler<YoutubeDL.CancelRequestEventArgs> value)
		{
			// A lock-free add: build the combined delegate and store it only if the field still
			// holds the value that was read. If another thread changed it meanwhile,
			// CompareExchange returns the newer value and the loop retries with it.
			EventHandler<YoutubeDL.CancelRequestEventArgs> current = this._progressHandler;
			EventHandler<YoutubeDL.CancelRequestEventArgs> expected;
			do
			{
				expected = current;
				EventHandler<YoutubeDL.CancelRequestEventArgs> updated = (EventHandler<YoutubeDL.CancelRequestEventArgs>)Delegate.Combine(expected, value);
				current = System.Threading.Interlocked.CompareExchange<EventHandler<YoutubeDL.CancelRequestEventArgs>>(ref this._progressHandler, updated, expected);
			}
			while (!ReferenceEquals(current, expected));
		}

		public void RemoveProgressHandler(EventHandler<YoutubeDL.CancelRequestEventArgs> value)
		{
			EventHandler<YoutubeDL.CancelRequestEventArgs> current = this._progressHandler;
			EventHandler<YoutubeDL.CancelRequestEventArgs> expected;
			do
			{
				expected = current;
				// Same retry loop for removal. Removing the last handler leaves the field null,
				// which turns OnProcessPolling into a no-op.
				EventHandler<YoutubeDL.CancelRequestEventArgs> updated = (EventHandler<YoutubeDL.CancelRequestEventArgs>)Delegate.Remove(expected, value);
				current = System.Threading.Interlocked.CompareExchange<EventHandler<YoutubeDL.CancelRequestEventArgs>>(ref this._progressHandler, updated, expected);
			}
			while (!ReferenceEquals(current, expected));
		}

		/// <summary>
		/// Runs youtube-dl and reads the media entries it prints.
		/// </summary>
		/// <returns></returns>
		public YoutubeDL.YoutubeResult FetchMediaInfo(string url, string proxy, string cookieFile)
		{
			YoutubeDL.YoutubeResult result;
			try
			{
				YoutubeDL.YoutubeResult media = new YoutubeDL.YoutubeResult();

				string cliOutput = this.RunDownloader(url, proxy, cookieFile);

				// Splitting on both characters and dropping empty entries keeps CRLF output from
				// producing blank lines.
				string[] lines = cliOutput.Split(new char[]
				{
					'\n',
					'\r'
				}, StringSplitOptions.RemoveEmptyEntries);

				// for each line of the output (cliOutput) convert to a media entry
				for (int i = 0; i < lines.Length; i++)
				{
					string text = lines[i];
					// A line that throws while being parsed is skipped, so text mixed into the
					// output does not stop the remaining lines.
					try
					{
						YoutubeDL.MediaItem item = JsonConvert.DeserializeObject<YoutubeDL.MediaItem>(text);
						// A line that deserializes to null, such as the JSON literal null, ends
						// the whole fetch with UnknownError and discards the items already
						// collected.
						if(null == item)
						{
							YoutubeDL.YoutubeResult emptyResult = new YoutubeDL.YoutubeResult();
							emptyResult.SetStatus(ResultStatus.UnknownError);
							result = emptyResult;
							return result;
						}
						else
						{
							media.Media.Add(item);
						}
					}
					catch(Exception)
					{
					}
				}

				result = media;
			}
			catch(ProcessRunner.ProcessTimeoutException)
			{
				// Each failure from RunDownloader or ProcessRunner becomes a status: a timeout
				// gives Timeout, an ExtractionException keeps its own status, a
				// JsonReaderException gives JsonError, and anything else gives UnknownError.
				YoutubeDL.YoutubeResult timeoutResult = new YoutubeDL.YoutubeResult();
				timeoutResult.SetStatus(ResultStatus.Timeout);
				result = timeoutResult;
			}
			catch(YoutubeDL.ExtractionException ex)
			{
				YoutubeDL.YoutubeResult failedResult = new YoutubeDL.YoutubeResult();
				failedResult.SetStatus(ex.GetStatus());
				result = failedResult;
			}
			catch(JsonReaderException)
			{
				YoutubeDL.YoutubeResult jsonResult = new YoutubeDL.YoutubeResult();
				jsonResult.SetStatus(ResultStatus.JsonError);
				result = jsonResult;
			}
			catch(Exception)
			{
				YoutubeDL.YoutubeResult unknownResult = new YoutubeDL.YoutubeResult();
				unknownResult.SetStatus(ResultStatus.UnknownError);
				result = unknownResult;
			}
			return result;
		}

		/// <summary>
		/// Builds the command line, runs youtube-dl and returns its output.
		/// </summary>
		protected string RunDownloader(string url, string proxy, string cookieFile)
		{
			// exe path
			string ytPath= Path.Combine(this.GetExecutableDirectory(), this.GetExecutableName());
			// A missing executable throws before any process starts, and FetchMediaInfo turns that
			// into an AppNotFound result.
			if(false == File.Exists(ytPath))
			{
				throw new YoutubeDL.ExtractionException(ResultStatus.AppNotFound);
			}

			// run the process
			string arguments = string.Format(StringTable.GetString(-1412732399), EscapeArgument(url));
			// A null or empty proxy adds nothing to the command line.
			if(null != proxy && string.Empty != proxy)
			{
				arguments += string.Format(StringTable.GetString(-1412732386), EscapeArgument(proxy));
			}
			if(null != cookieFile && cookieFile != string.Empty)
			{
				// The cookie file path is used in two separate arguments, each escaped.
				arguments += string.Format(StringTable.GetString(-1412732308), EscapeArgument(cookieFile));
				arguments += string.Format(StringTable.GetString(-1412732294), EscapeArgument(cookieFile));
			}
			if(this.GetExtraArguments() != null)
			{
				// Extra arguments are inserted verbatim, so callers must quote any values in them
				// themselves.
				arguments += string.Format(StringTable.GetString(-1412732330), this.GetExtraArguments());
			}
			// This fixed fragment always comes last, after the optional parts.
			arguments += string.Format(StringTable.GetString(-1412732245));

			ProcessRunner cli = new ProcessRunner();
			cli.SetFileName(ytPath);
			cli.SetArguments(arguments);
			cli.SetTimeout(this.GetTimeout());
			// Registered before Execute, so cancel requests can reach the running process.
			cli.AddPollingHandler(new EventHandler<ProcessRunner.PollEventArgs>(this.OnProcessPolling));
			string cliOutput = cli.Execute();
			return cliOutput;
		}

		/// <summary>
		/// Escapes embedded quotes so a value stays a single command line argument.
		/// </summary>
		private static string EscapeArgument(string value)
		{
			if(null == value)
				return value;

			// Each double quote, together with the backslashes just before it, has those
			// backslashes doubled and gets a backslash of its own. For example, a"b becomes a\"b
			// and a\"b becomes a\\\"b. Backslashes not followed by a quote stay as they are.
			return Regex.Replace(value, @"(\\*)""", @"$1$1\""");
		}

		/// <summary>
		/// Asks the progress handlers whether the running process should be cancelled.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnProcessPolling(object sender, ProcessRunner.PollEventArgs e)
		{
			// With no handlers, no args object is made and e's cancel flag is left untouched.
			if(null == this._progressHandler)
				return;

			// invoke
			YoutubeDL.CancelRequestEventArgs ea = new YoutubeDL.CancelRequestEventArgs();
			// Every subscriber gets the same args object. The cancel flag it holds after the last
			// handler returns is copied to ProcessRunner's args.
			this._progressHandler(this, ea);

			e.SetCancel(ea.GetCancel());
		}

		/// <summary>
		/// Descriptoin of a media entry.
		/// </summary>
		public sealed partial class MediaItem
		{
			/// <summary>
			/// JsonConvert fills the mapped properties by key; for example, a "_filename" key in a
			/// line goes to Filename.
			/// </summary>
			private string _description;
			private long? _filesize;
			private string _format;
			private string _formatID;
			private int? _height;
			private string _acodec;
			private string _vcodec;
			private string _ext;
			private string _filename;
			private string _abr;
			private string _thumbnailurl;
			private string _uploader;
			private string _url;
			private int? _width;
			private string _title;
			private string _httpheaders;
			private string _formatNote;
			private List<YoutubeDL.FormatResult> _formats;

			///	<summary>
			///	Description
			///	</summary>
			[JsonProperty(PropertyName = "description")]
			public string Description
			{
				get
				{
					return this._description;
				}
				set
				{
					this._description = value;
				}
			}

			///	<summary>
			///	Filename
			///	</summary>
			[JsonProperty(PropertyName = "_filename")]
			public string Filename
			{
				get
				{
					return this._filename;
				}
				set
				{
					this._filename = value;
				}
			}
		}

		/// <summary>
		/// Represents YoutubeDL output.
		/// </summary>
		public sealed partial class YoutubeResult
		{
			private ResultStatus _status;

			private List<YoutubeDL.MediaItem> _media;

			/// <summary>
			/// Media starts as an empty list, so FetchMediaInfo can add items without a null check.
			/// </summary>
			public YoutubeResult()
			{
				this.Media = new List<YoutubeDL.MediaItem>();
			}

			/// <summary>
			/// Media found.
			/// </summary>
			public List<YoutubeDL.MediaItem> Media
			{
				get
				{
					return this._media;
				}
				set
				{
					this._media=value;
				}
			}
		}

		/// <summary>
		/// Exception raised when the media information cannot be extracted.
		/// </summary>
		public sealed partial class ExtractionException : Exception
		{
			private ResultStatus _status;
			/// <summary>
			/// The status is stored here and read back with GetStatus by FetchMediaInfo's catch.
			/// </summary>
			public ExtractionException(ResultStatus status)
			{
				this.SetStatus(status);
			}
		}

		public sealed partial class CancelRequestEventArgs : EventArgs
		{
			/// <summary>
			/// Read through GetCancel by OnProcessPolling after the handlers run.
			/// </summary>
			private bool _cancel;
		}

		/// <summary>
		/// The nullable height, width and filesize stay null when a key is missing or null in the
		/// JSON, instead of turning into 0.
		/// </summary>
		public sealed class FormatResult
		{
			private string _format;
			private string _url;
			private int? _height;
			private int? _width;
			private string _ext;
			private string _format_id;
			private string _acodec;
			private string _vcodec;
			private string _abr;
			private long? _filesize;
			private string _format_note;

			[JsonProperty(PropertyName = "format")]
			public string Format
			{
				get
				{
					return this._format;
				}
				set
				{
					this._format = value;
				}
			}

			[JsonProperty(PropertyName = "url")]
			public string Url
			{
				get
				{
					return this._url;
				}
				set
				{
					this._url = value;
				}
			}

			[JsonProperty(PropertyName = "height")]
			public int? Height
			{
				get
				{
					return this._height;
				}
				set
				{
					this._height = value;
				}
			}

			[JsonProperty(PropertyName = "width")]
			public int? Width
			{
				get
				{
					return this._width;
				}
				set
				{
					this._width = value;
				}
			}

			[JsonProperty(PropertyName = "ext")]
			public string Extension
			{
				get
				{
					return this._ext;
				}
				set
				{
					this._ext = value;
				}
			}

			[JsonProperty(PropertyName = "format_id")]
			public string FormatId
			{
				get
				{
					return this._format_id;
				}
				set
				{
					this._format_id = value;
				}
			}

			[JsonProperty(PropertyName = "acodec")]
			public string AudioCodec
			{
				get
				{
					return this._acodec;
				}
				set
				{
					this._acodec = value;
				}
			}

			[JsonProperty(PropertyName = "vcodec")]
			public string VideoCodec
			{
				get
				{
					return this._vcodec;
				}
				set
				{
					this._vcodec = value;
				}
			}

			[JsonProperty(PropertyName = "abr")]
			public string AudioBitrate
			{
				get
				{
					return this._abr;
				}
				set
				{
					this._abr = value;
				}
			}

			[JsonProperty(PropertyName = "filesize")]
			public long? FileSize
			{
				get
				{
					return this._filesize;
				}
				set
				{
					this._filesize = value;
				}
			}

			[JsonProperty(PropertyName = "format_note")]
			public string FormatNote
			{
				get
				{
					return this._format_note;
				}
				set
				{
					this._format_note = value;
				}
			}
		}
	}
}
