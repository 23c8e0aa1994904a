/*
 * Runs an external converter executable as a child process and turns its stderr log into
 * structured results. Run builds the command line from RunOptions, starts the process and passes
 * every stderr line to ParseData. ParseData uses the patterns in _regex to fill the input and
 * output MetaData sections and raises OnProgress for progress lines. A subscriber can set Cancel
 * on the progress arguments, and Run then kills the process. After exit, Run decides success from
 * the exit code and the parsed inputs, then raises OnComplete. GetMetadata is a probe-only run
 * that returns the first input's details.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace ffmpeglib
{
    public class Engine
    {
        /// <summary>
        /// Raised from inside the process's stderr callback, so handlers run on the thread that
        /// delivers the output, not on the caller's thread.
        /// </summary>
        public event EventHandler<EngineProgressEventArgs> OnProgress;
        public event EventHandler<EngineCompleteEventArgs> OnComplete;

        public string ExePath { get; set; }
        public string ExeFilename { get; set; }
        /// <summary>
        /// Read each time a process is built. It throws if either part has been set to null.
        /// </summary>
        protected string FFmpegFilePath {
            get {
                if (ExePath == null || ExeFilename == null) { 
                    throw new Exception("Invalid mmpeg path specified");
                }
                return Path.Combine(ExePath, ExeFilename); 
            }
        }

        /// <summary>
        /// Filled once by BuildRegex in the constructor and looked up by IsMatch. Each RegexIndex
        /// value gets exactly one pattern.
        /// </summary>
        protected Dictionary<RegexIndex, Regex> _regex = new Dictionary<RegexIndex, Regex>();


        public Engine() {

            ExeFilename = "ffmpeg_video.exe";
            ExePath = AssemblyDirectory;

            BuildRegex();
        }

        public static string AssemblyDirectory
        {
            get
            {
                // CodeBase is a file URI. UriBuilder.Path gives its escaped path, and unescaping
                // turns sequences such as %20 back into spaces before the directory is taken.
                string codeBase = Assembly.GetExecutingAssembly().CodeBase;
                UriBuilder uri = new UriBuilder(codeBase);
                string path = Uri.UnescapeDataString(uri.Path);
                return Path.GetDirectoryName(path);
            }
        }

        private void BuildRegex()
        {
            _regex.Add(RegexIndex.InputStart, new Regex(@"^Input #(?'index'\d+)"));
            _regex.Add(RegexIndex.OutputStart, new Regex(@"^Output #(\d+)"));
            // Captures the text between "Duration: " and the next comma, which MatchEx turns into
            // a TimeSpan.
            _regex.Add(RegexIndex.Duration, new Regex(@"Duration: (?'duration'[^,]*), "));
            _regex.Add(RegexIndex.IsVideoStreamInfo, new Regex(@"(Stream\s*#[0-9]*:[0-9]*\(?[^\)]*?\)?: Video:.*)"));
            _regex.Add(RegexIndex.IsAudioStreamInfo, new Regex(@"(Stream\s*#[0-9]*:[0-9]*\(?[^\)]*?\)?: Audio:.*)"));
            _regex.Add(RegexIndex.AudioStreamInfo, new Regex(@"Audio:\s*(?'format'[^,]*),\s(?'bitrate'[^,]*),\s(?'channels'[^,]*)"));
            // The color group is optional, so a line without a color field still yields format and
            // resolution. The resolution must be digits, "x", digits, such as 1920x1080.
            _regex.Add(RegexIndex.VideoStreamInfo, new Regex(@"Video:\s*(?'format'[^,]*),\s*(?:(?'colors'[^,(]*(\([^)]*\))?),\s*)?(?'resolution'[0-9]+x[0-9]+)"));
            _regex.Add(RegexIndex.BitRate, new Regex(@"(?'bitrate'[0-9]*)\s*kb/s"));
            _regex.Add(RegexIndex.VideoFPS, new Regex(@"(?'fps'[0-9\.]*)\s*tbr"));
            // Tells progress lines apart from header lines. Only lines that hold both a size and a
            // time field count.
            _regex.Add(RegexIndex.IsProgress, new Regex(@"size=\s*\d+\w+\s*time="));
            // The unit is captured separately. For "size=    2048kB time=", size is 2048 and type
            // is "kB".
            _regex.Add(RegexIndex.Size, new Regex(@"l?size=\s*(?'size'\d+)(?'type'\w+)"));
            _regex.Add(RegexIndex.Time, new Regex(@"time=\s*(?'time'[^ ]*)"));
            _regex.Add(RegexIndex.ProgressBitrate, new Regex(@"bitrate=\s*(?'bitrate'[0-9]*\.?[0-9]*?)kbits/s"));
        }

       
        /// <summary>
        /// Throws with the converter's last stderr line when the run fails, and returns null if no
        /// input section was parsed.
        /// </summary>
        public MetaData GetMetadata(string filename)
        {

            RunOptions options = new RunOptions() { Operation = RunType.MetaData };
            options.Input.Add(filename);

            Result result = Run(options);

            if (!result.Success) { 
                throw new Exception(result.Error); 
            }

            if (result.InputMetaData.Count == 0) {
                return null;
            }
            return result.InputMetaData[0];
        }

        /// <summary>
        /// Blocks until the child process exits. OnProgress fires during the run and OnComplete
        /// fires just before this returns.
        /// </summary>
        public Result Run(RunOptions options)
        {
            // The probe uses a separate Engine with no subscribers, so it raises no events here.
            // Its options leave KeepAudioBitrate off, so it does not recurse. The first input's
            // audio bitrate replaces AudioBitrateKbps only when it has audio and the bitrate is nonzero.
            if (options.KeepAudioBitrate)
            {
                var engine = new Engine();
                engine.ExePath = ExePath;
                engine.ExeFilename = ExeFilename;

                var opt = new RunOptions() { Operation = RunType.MetaData, Input = new List<string>() };
                opt.Input.AddRange(options.Input);

                Result res = engine.Run(opt);
                if (res != null && res.InputMetaData.Count > 0 && res.InputMetaData[0].AudioData != null &&
                    res.InputMetaData[0].AudioData.BitRateKbs != 0) {
                    options.AudioBitrateKbps = res.InputMetaData[0].AudioData.BitRateKbs;
                }
            }

            var processStartInfo = BuildStartupOptions(options);
            var result = new Result();
            // UseShellExecute is false in BuildStartupOptions, which is what allows stderr to be
            // redirected and read here.
            using (Process converterProcess = Process.Start(processStartInfo))
            {
                // These locals are captured by the callback below and read after WaitForExit, once
                // all output has been handled.
                string lastMessage = string.Empty;
                bool cancel = false;
                bool cancelled = false;
                converterProcess.ErrorDataReceived += (sender, args) =>
                {
                    // The callback receives a final null when stderr closes. That null is not kept
                    // as the last message, but it still goes through ParseData, where every match
                    // fails.
                    if (args.Data != null)
                    {
                        lastMessage = args.Data;
                    }

                    ParseData(args.Data, result, ref cancel);
                    // The process is killed once, even if later lines still report cancel. Kill
                    // can throw if the process has already exited, so the exception is ignored.
                    if (cancel && !cancelled)
                    {
                        try
                        {
                            converterProcess.Kill();
                        }
                        catch (Exception) { 
                            
                        }
                        cancelled = true;
                    }
                };
                // Asynchronous reading must begin before waiting. The parameterless WaitForExit
                // also waits for the redirected stream to reach its end, so result is complete
                // afterwards.
                converterProcess.BeginErrorReadLine();
                converterProcess.WaitForExit();

                bool success = true;
                // Exit code 1 is accepted for a metadata run only: it has no output file, and the
                // converter exits with 1 after printing the input details.
                if(converterProcess.ExitCode != 0 && !(converterProcess.ExitCode == 1 && options.Operation == RunType.MetaData)) {
                    success = false;
                }

                // A run that printed no input section is a failure even with exit code 0, because
                // no metadata was gathered.
                if (result.InputMetaData.Count == 0) {
                    success = false;
                }

                result.Success = success;
                // On failure, the error text is the last non-null stderr line, which is usually
                // the converter's own error message.
                result.Error = success ? "" : lastMessage;
                // A cancelled run is reported through this flag. Because of the kill, Success is
                // usually false as well.
                result.Cancelled = cancel;

                var completeArgs = new EngineCompleteEventArgs() { Result = result };
                if (OnComplete != null)
                {
                    OnComplete(this, completeArgs);
                }
            }

            return result;
        }

        /// <summary>
        /// Handles one stderr line. A line can start a section, fill fields of the current section,
        /// or be a progress line that raises OnProgress and returns the subscriber's cancel choice
        /// through the ref parameter.
        /// </summary>
        private void ParseData(string data, Result result, ref bool cancel)
        {
            MatchEx match = null;
            // Read before this line's section markers are handled, so a line that opens a new
            // section is matched against the previous one.
            var currentMetadata = GetCurrentMetaData(result);
            if (IsMatch(RegexIndex.InputStart, data, ref match))
            {
                result.InputMetaData.Add(new MetaData());
            }
            if (IsMatch(RegexIndex.OutputStart, data, ref match))
            {
                result.OutputMetaData.Add(new MetaData());
            }

            // Every field below is skipped until an Input or Output header has been seen, because
            // there is no section to write into.
            if (IsMatch(RegexIndex.Duration, data, ref match) && currentMetadata != null)
            {
                currentMetadata.Duration = match.GetTimespan("duration");
            }

            if (IsMatch(RegexIndex.IsVideoStreamInfo, data, ref match) && currentMetadata != null)
            {
                // A stream line that the detailed pattern cannot parse ends handling of this line,
                // and the progress check below is skipped.
                if (!IsMatch(RegexIndex.VideoStreamInfo, data, ref match))
                {
                    return;
                }
                // For the line "Video: h264, yuv420p, 1920x1080, 4000 kb/s, 29.97 tbr", format is
                // "h264", colors is "yuv420p" and resolution is "1920x1080". The later matches add
                // 4000 as the bit rate and 29.97 as the fps.
                currentMetadata.VideoData = new MetaData.Video() { Format = match.GetString("format"), ColorModel = match.GetString("colors"), FrameSize = match.GetString("resolution") };
                if (IsMatch(RegexIndex.BitRate, data, ref match))
                {
                    currentMetadata.VideoData.BitRateKbs = match.GetInt("bitrate");
                }
                if (IsMatch(RegexIndex.VideoFPS, data, ref match))
                {
                    currentMetadata.VideoData.Fps = match.GetDouble("fps");
                }
            }

            if (IsMatch(RegexIndex.IsAudioStreamInfo, data, ref match) && currentMetadata != null)
            {

                if (!IsMatch(RegexIndex.AudioStreamInfo, data, ref match))
                {
                    return;
                }

                // The group named bitrate holds the second comma-separated field after the format,
                // and it is stored as SampleRate. The kb/s figure found below becomes BitRateKbs,
                // which Run's KeepAudioBitrate probe reads.
                currentMetadata.AudioData = new MetaData.Audio() { ChannelOutput = match.GetString("channels"), SampleRate = match.GetString("bitrate"), Format = match.GetString("format") };
                if (!IsMatch(RegexIndex.BitRate, data, ref match))
                {
                    return;
                }

                currentMetadata.AudioData.BitRateKbs = match.GetInt("bitrate");
            }

            if (IsMatch(RegexIndex.IsProgress, data, ref match))
            {
                var args = new EngineProgressEventArgs();

                if (IsMatch(RegexIndex.Size, data, ref match))
                {
                    var size = match.GetInt("size");
                    var type = match.GetString("type");
                    // The unit is lowercased, so "kB" and "KB" both take the kb branch. An unknown
                    // unit leaves Size at 0.
                    switch (type.ToLower())
                    {
                        case "b":
                            args.Size = size;
                            break;
                        case "kb":
                            // The cast to long comes before the multiplication so that large
                            // values do not overflow int. For example, 3 gb is about 3.2 billion
                            // bytes.
                            args.Size = (long)size * 1024; //bytes
                            break;
                        case "mb":
                            args.Size = (long)size * 1024 * 1024;
                            break;
                        case "gb":
                            args.Size = (long)size * 1024 * 1024 * 1024;
                            break;
                        default:
                            break;
                    }
                }

                if (IsMatch(RegexIndex.Time, data, ref match))
                {
                    double inputDuration = 0;
                    // With several inputs, progress is measured against the longest input
                    // duration.
                    foreach (MetaData meta in result.InputMetaData) {
                        if (meta.Duration.TotalSeconds > inputDuration) {
                            inputDuration = meta.Duration.TotalSeconds;
                        }
                    }

                    args.Time = match.GetTimespan("time");
                    if (inputDuration != 0 && args.Time.TotalSeconds > 0)
                    {
                        // For a time of 30 s against a 120 s input, the result is 0.25, reported
                        // as 25.
                        Double percentComplete = ((args.Time.TotalSeconds / inputDuration));
                        args.PercentComplete = Math.Round((percentComplete * 100), 2);
                    }
                }

                if (IsMatch(RegexIndex.ProgressBitrate, data, ref match))
                {
                    args.Bitrate = match.GetDouble("bitrate");
                }

                if (OnProgress != null)
                {
                    OnProgress(this, args);
                }

                // Passes the subscriber's choice back to Run's callback, which then kills the
                // process.
                cancel = args.Cancel;
            }

          // Every line is also echoed to the console, including the final null, which prints as an
          // empty line.
          Console.WriteLine(data);
        }

        /// <summary>
        /// Once any output section exists, it takes priority. Stream and duration lines printed
        /// after "Output #0" therefore fill OutputMetaData, not the inputs.
        /// </summary>
        private static MetaData GetCurrentMetaData(Result result)
        {
            MetaData meta = null;
            if (result.OutputMetaData.Count > 0)
            {
                meta = result.OutputMetaData.Last();
            }
            else if (result.InputMetaData.Count > 0)
            {
                meta = result.InputMetaData.Last();
            }
            return meta;
        }

        /// <summary>
        /// Stores the new match in the ref parameter even when it fails, so callers read groups
        /// only after a true result. A null line returns false.
        /// </summary>
        private bool IsMatch(RegexIndex regexIndex, string data, ref MatchEx match)
        {
            if (data == null)
            {
                return false;
            }
            try
            {
                // A key with no pattern, or any error while matching, is reported as no match.
                var regex = _regex[regexIndex];
                match = new MatchEx(regex.Match(data));
                return match.Success;
            }
            catch (Exception)
            {
                return false;
            }
        }

        protected ProcessStartInfo BuildStartupOptions(RunOptions options)
        {

            // Checked before every run so that a wrong path fails with this message instead of a
            // process start error.
            if (!File.Exists(FFmpegFilePath))
            {
                throw new Exception("Invalid ffmpeg path specified");
            }
            // -nostdin keeps the converter from waiting on input that is never redirected, -y
            // overwrites an existing output without asking, and -loglevel info makes it print the
            // stream headers that ParseData reads. The temporary directory is the working
            // directory, so relative paths resolve there.
            return new ProcessStartInfo
            {
                Arguments = "-nostdin -y -loglevel info " + options.Build(),
                FileName = FFmpegFilePath,
                CreateNoWindow = true,
                RedirectStandardInput = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                WindowStyle = ProcessWindowStyle.Hidden,
                WorkingDirectory = Path.GetTempPath()
            };
        }

        /// <summary>
        /// Keys for _regex. The order has no meaning, since each value is looked up by name.
        /// </summary>
        protected enum RegexIndex
        {
            InputStart,
            OutputStart,
            Duration,
            IsVideoStreamInfo,
            VideoStreamInfo,
            IsAudioStreamInfo,
            AudioStreamInfo,
            BitRate,
            VideoFPS,
            IsProgress,
            Size,
            Time,
            ProgressBitrate

        }
    }
}
