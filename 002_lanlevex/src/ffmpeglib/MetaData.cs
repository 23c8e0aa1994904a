using System;

namespace ffmpeglib
{
	/// <summary>
	/// What the converter prints about one input or output: its duration and the details of its
	/// video and audio stream. VideoData or AudioData stays null when there is no such stream.
	/// </summary>
	public class MetaData
	{
		public TimeSpan Duration { get; set; }
		public Video VideoData { get; set; }
		public Audio AudioData { get; set; }

		public class Video
		{
			public string Format { get; set; }
			public string ColorModel { get; set; }
			/// <summary>
			/// Width x height, for example "1280x720".
			/// </summary>
			public string FrameSize { get; set; }
			public int BitRateKbs { get; set; }
			public double Fps { get; set; }
		}

		public class Audio
		{
			public string Format { get; set; }
			/// <summary>
			/// As printed, for example "44100 Hz".
			/// </summary>
			public string SampleRate { get; set; }
			public string ChannelOutput { get; set; }
			public int BitRateKbs { get; set; }
		}
	}
}
