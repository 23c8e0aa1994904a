/*
 * Carries an operation's outcome: metadata lists for input and output, which the constructor
 * creates empty, plus success, error and cancellation state.
 */
using System.Collections.Generic;

namespace ffmpeglib
{
	public class Result
	{
		public Result()
		{
			InputMetaData = new List<ffmpeglib.MetaData>();
			OutputMetaData = new List<ffmpeglib.MetaData>();
		}

		public List<MetaData> InputMetaData { get; set; }
		public List<MetaData> OutputMetaData { get; set; }
		public bool Success { get; set; }
		public string Error { get; set; }

		public bool Cancelled { get; set; }
	}
}
