namespace ffmpeglib
{
	/// <summary>
	/// Convert writes RunOptions.Output; MetaData only reads the inputs and prints their details.
	/// </summary>
	public enum RunType
	{
		Convert,
		MetaData
	}
}
