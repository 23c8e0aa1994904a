/*
 * Describes one converter run and turns it into a command-line string for Engine. Each input
 * becomes a quoted -i argument. A Convert run then adds either stream copying or the optional
 * scaling, video-removal and audio-bitrate switches, and ends with the quoted output. A MetaData
 * run stops after the inputs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ffmpeglib
{
    public class RunOptions
    {
        public RunOptions()
        {
            Input = new List<string>();
            // -1 means no audio bitrate switch, because Build emits -ab only for values above 0.
            AudioBitrateKbps = -1;
        }

        public List<string> Input { get; set; }
        public string Output { get; set; }
        public RunType Operation { get; set; }

        public int Resolution { get; set; }

        public bool RemoveVideo { get; set; }

        /// <summary>
        /// Throws if there are no inputs, since every run needs at least one -i argument.
        /// </summary>
        public string Build()
        {
            List<string> cmd = new List<string>();

            if (Input.Count == 0)
            {
                throw new Exception("Must provide at lease one input file");
            }
            foreach (string input in Input)
            {
                cmd.Add("-i");
                cmd.Add(QuoteArgument(input));
            }

            switch (Operation)
            {
                case RunType.Convert:

                    // Copy overrides the other conversion settings: Resolution, RemoveVideo and
                    // AudioBitrateKbps are ignored.
                    if (Copy)
                    {
                        cmd.Add(" -c copy");
                    }
                    else {

                        // The height is the smaller of Resolution and the input height. The width
                        // follows the aspect ratio, rounded down to an even number. For a
                        // 1920x1080 input at 720, the output is 1280x720. The comma is escaped so
                        // the filter parser does not split on it.
                        if (Resolution != 0)
                        {
                            cmd.Add(string.Format("-vf \"scale=trunc(oh*a/2)*2:min({0}\\,ih)\"", Resolution));
                        }

                        if (RemoveVideo)
                        {
                            cmd.Add("-vn");
                        }

                        if (AudioBitrateKbps > 0)
                        {
                            cmd.Add(string.Format("-ab {0}k", AudioBitrateKbps));
                        }
                    }

                    // The output path must come after all options. A null Output becomes an empty
                    // quoted argument.
                    cmd.Add(QuoteArgument(Output));
                    break;

                // Without an output, the converter only prints the input details. Engine accepts
                // the exit code this produces.
                case RunType.MetaData:
                    break;
            }

            return string.Join(" ", cmd);
        }

        /// <summary>
        /// Quotes one argument by the Windows command-line rules. Backslashes are literal unless
        /// they come before a quote or the end of the argument, where they are doubled. For
        /// example, C:\dir\ becomes "C:\dir\\", and a"b becomes "a\"b". Null is treated as an empty
        /// string.
        /// </summary>
        private static string QuoteArgument(string value)
        {
            string text = value ?? string.Empty;
            StringBuilder builder = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char ch in text)
            {
                // Backslashes are only counted here. How many to write depends on the character
                // that follows them.
                if (ch == '\\')
                {
                    backslashes++;
                    continue;
                }
                if (ch == '"')
                {
                    // Before a quote, each pending backslash is doubled and one more escapes the
                    // quote. Two backslashes before a quote become five.
                    builder.Append('\\', backslashes * 2 + 1);
                }
                else
                {
                    builder.Append('\\', backslashes);
                }
                builder.Append(ch);
                backslashes = 0;
            }
            // Trailing backslashes are doubled so that the closing quote is not escaped.
            builder.Append('\\', backslashes * 2);
            builder.Append('"');
            return builder.ToString();
        }

        public bool KeepAudioBitrate { get; set; }
        public int AudioBitrateKbps { get; set; }

        public bool Copy { get; set; }
    }
}
