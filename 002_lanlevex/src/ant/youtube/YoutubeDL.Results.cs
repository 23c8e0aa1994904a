namespace ant.youtube
{
	using Newtonsoft.Json;
	using System.Collections.Generic;

	public sealed partial class YoutubeDL
	{
		/// <summary>
		/// Outcome of a run. Success is the default: a run that read its output never sets a status.
		/// </summary>
		public enum ResultStatus
		{
			Success,
			Warning,
			NotSupported,
			Error,
			UnknownError,
			Timeout,
			JsonError,
			AppNotFound
		}

		public sealed partial class YoutubeResult
		{
			public ResultStatus GetStatus()
			{
				return this._status;
			}

			public void SetStatus(ResultStatus value)
			{
				this._status = value;
			}
		}

		public sealed partial class ExtractionException
		{
			public ResultStatus GetStatus()
			{
				return this._status;
			}

			public void SetStatus(ResultStatus value)
			{
				this._status = value;
			}
		}

		public sealed partial class CancelRequestEventArgs
		{
			public bool GetCancel()
			{
				return this._cancel;
			}

			public void SetCancel(bool value)
			{
				this._cancel = value;
			}
		}

		public sealed partial class MediaItem
		{
			[JsonProperty(PropertyName = "title")]
			public string Title
			{
				get { return this._title; }
				set { this._title = value; }
			}

			[JsonProperty(PropertyName = "url")]
			public string Url
			{
				get { return this._url; }
				set { this._url = value; }
			}

			[JsonProperty(PropertyName = "ext")]
			public string Extension
			{
				get { return this._ext; }
				set { this._ext = value; }
			}

			[JsonProperty(PropertyName = "height")]
			public int? Height
			{
				get { return this._height; }
				set { this._height = value; }
			}

			[JsonProperty(PropertyName = "formats")]
			public List<YoutubeDL.FormatResult> Formats
			{
				get { return this._formats; }
				set { this._formats = value; }
			}
		}
	}
}
