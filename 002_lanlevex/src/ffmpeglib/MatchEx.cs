/*
 * Wraps a regex match so named groups can be read as text, integers, time spans or doubles. Each
 * typed getter parses the text from GetString and yields zero when parsing fails.
 */
using System;
using System.Text.RegularExpressions;

namespace ffmpeglib
{
	public class MatchEx
	{
		public MatchEx(Match m)
		{
			this.Match = m;
		}
		public Match Match { get; set; }

		public bool Success
		{
			get
			{
				// Null is checked first because the constructor accepts any match, including null.
				return Match != null && Match.Success;
			}
		}
		public string GetString(string index)
		{
			var g = Match.Groups[index];
			if (g != null)
				return g.Value;
			else
				return string.Empty;
		}

		public int GetInt(string index)
		{
			int i = 0;
			if (int.TryParse(GetString(index), out i))
				return i;
			else
				return 0;
		}

		public TimeSpan GetTimespan(string index)
		{
			TimeSpan t = default(TimeSpan);
			TimeSpan.TryParse(GetString(index), out t);
			return t;
		}

		public double GetDouble(string index)
		{
			double d = 0;
			// The converter always prints a '.' decimal point, whatever the culture.
			if (double.TryParse(GetString(index), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d))
				return d;
			else
				return 0;
		}
	}
}
