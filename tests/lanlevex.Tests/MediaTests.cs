using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using ant.download.api;
using ant.youtube;
using ffmpeglib;
using lanlevex.api;
using Newtonsoft.Json;
using Xunit;

namespace lanlevex.Tests
{
    /// <summary>
    /// Puts the system ffmpeg beside the program under the name the engine runs, and makes the
    /// inputs with it: a one-second clip (video with colour details, mp2 audio), the same video
    /// without sound and a minute of tone.
    /// </summary>
    public class MediaFiles : IDisposable
    {
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "media-" + Guid.NewGuid().ToString("N"));
        public string Clip { get { return Path.Combine(Dir, "clip.mkv"); } }
        public string Tone { get { return Path.Combine(Dir, "tone.wav"); } }
        public string Silent { get { return Path.Combine(Dir, "silent.mkv"); } }

        public MediaFiles()
        {
            string exe = Path.Combine(Engine.AssemblyDirectory, "ffmpeg_video.exe");
            if (!File.Exists(exe)) File.Copy("/usr/bin/ffmpeg", exe);
            Directory.CreateDirectory(Dir);
            Run(exe, "-f lavfi -i testsrc=size=320x240:rate=30000/1001 -f lavfi -i sine=sample_rate=44100 -t 1 -pix_fmt yuv420p -color_primaries bt709 "
                + "-color_trc bt709 -colorspace bt709 -color_range tv -c:v mpeg4 -c:a mp2 \"" + Clip + "\"");
            Run(exe, "-f lavfi -i sine=sample_rate=44100 -t 60 \"" + Tone + "\"");
            Run(exe, "-f lavfi -i testsrc=size=320x240 -t 1 -c:v mpeg4 \"" + Silent + "\"");
        }

        static void Run(string exe, string args)
        {
            using (var p = Process.Start(new ProcessStartInfo(exe, "-nostdin -v error -y " + args) { UseShellExecute = false }))
                p.WaitForExit();
        }

        public void Dispose()
        {
            Directory.Delete(Dir, true);
        }
    }

    public class MediaTests : IClassFixture<MediaFiles>
    {
        readonly MediaFiles files;

        public MediaTests(MediaFiles files)
        {
            this.files = files;
        }

        RunOptions ToMp3(string input, string name)
        {
            var options = new RunOptions { Operation = RunType.Convert, RemoveVideo = true, Output = Path.Combine(files.Dir, name) };
            options.Input.Add(input);
            return options;
        }

        [Fact]
        public void ConvertsToMp3WithProgressAndReadsItsMetadata()
        {
            var engine = new Engine();
            var progress = new List<EngineProgressEventArgs>();
            engine.OnProgress += (s, e) => { lock (progress) progress.Add(e); };
            var options = ToMp3(files.Clip, "clip.mp3");

            Result result = engine.Run(options);

            Assert.True(result.Success, result.Error);
            Assert.NotEmpty(progress);
            Assert.InRange(progress[progress.Count - 1].PercentComplete, 90, 101);
            Assert.True(progress[progress.Count - 1].Size > 0);
            MetaData meta = engine.GetMetadata(options.Output);
            Assert.StartsWith("mp3", meta.AudioData.Format);
            Assert.Equal("44100 Hz", meta.AudioData.SampleRate);
            Assert.Null(meta.VideoData);
            Assert.InRange(meta.Duration.TotalSeconds, 0.9, 1.2);
        }

        [Fact]
        public void CancelFromProgressStopsTheConversion()
        {
            var engine = new Engine();
            engine.OnProgress += (s, e) => e.Cancel = true;

            Result result = engine.Run(ToMp3(files.Tone, "tone.mp3"));

            Assert.True(result.Cancelled);
            Assert.False(result.Success);
        }

        [Fact]
        public void FailedConversionIsNotASuccess()
        {
            Result result = new Engine().Run(ToMp3(files.Clip, Path.Combine("missing", "clip.mp3")));
            Assert.False(result.Success);
            Assert.NotEmpty(result.Error);
        }

        // Current ffmpeg prints the colour details with commas: "yuv420p(tv, bt709, progressive)".
        [Fact]
        public void ReadsVideoAndAudioDetails()
        {
            MetaData meta = new Engine().GetMetadata(files.Clip);
            Assert.Equal("320x240", meta.VideoData.FrameSize);
            Assert.Equal("yuv420p(tv, bt709, progressive)", meta.VideoData.ColorModel);
            Assert.Equal(29.97, meta.VideoData.Fps);
            Assert.Equal("mp2", meta.AudioData.Format);
            Assert.Equal("mono", meta.AudioData.ChannelOutput);
            Assert.Equal(384, meta.AudioData.BitRateKbs);
            Assert.Equal(TimeSpan.FromSeconds(1.02), meta.Duration);
        }

        [Theory]
        [InlineData("de-DE")]
        public void ReadsNumbersAsTheConverterPrintsThemInAnyCulture(string culture)
        {
            var saved = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo(culture);
            try
            {
                var match = new MatchEx(new Regex(@"bitrate=\s*(?'bitrate'[0-9.]*)").Match("bitrate= 524.3kbits/s"));
                Assert.Equal(524.3, match.GetDouble("bitrate"));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = saved;
            }
        }

        // The add-media window's "Mp3 Audio With ..." entry as startCombine hands it to the engine:
        // downloaded, converted with the original deleted, then opened and converted again from the list.
        [Fact]
        public void MediaWindowAudioEntryBecomesMp3ThatTheListOpensAndConvertsAgain()
        {
            byte[] clip = File.ReadAllBytes(files.Clip);
            string dir = Path.Combine(files.Dir, "list");
            Directory.CreateDirectory(dir);
            using (var server = new FileServer(clip.Length, true))
            using (var manager = new AntDownloadManager(dir))
            {
                clip.CopyTo(server.Data, 0);
                var ended = new ManualResetEvent(false);
                manager.OnDownloadCompleted += (s, a) => ended.Set();
                manager.OnDownloadError += (s, a) => ended.Set();
                MediaFormat format;
                Enum.TryParse("Mp4Compatible:Audio".Split(':')[1], out format);
                var request = new DownloadRequest();
                request.setUrl(server.Url + "clip.bin");
                request.setFilename("clip.mkv");
                request.setSaveLocation(dir);
                request.setLength(clip.Length);
                if (format != MediaFormat.None) request.setCombineConfig(new AntDownloadProcess.CombineConfig { DeleteOriginalFiles = true, Type = MediaFormat.MP3 });
                string guid = manager.addDownloadingItem(request);

                Assert.True(ended.WaitOne(20000));
                AntDownloadEntry e = manager.Get(guid);
                Assert.Null(e.Error);
                Assert.False(File.Exists(Path.Combine(dir, "clip.mkv")));
                // Open (Execute) starts the file the entry names; Mono's shell cannot open an mp3.
                Assert.Equal(Path.Combine(dir, "clip.mp3"), e.Destination);
                Assert.StartsWith("mp3", new Engine().GetMetadata(e.Destination).AudioData.Format);

                // The converter cannot write the mp3 onto itself: the entry shows its message, the file stays.
                manager.RerunConvert(guid);
                Assert.Equal("FFmpeg cannot edit existing files in-place.", e.Error);
                Assert.True(File.Exists(e.Destination));
            }
        }

        [Fact]
        public void VideoWithoutSoundEndsWithTheConvertersMessage()
        {
            var entry = new AntDownloadEntry { Destination = files.Silent, MediaConversion = new AntDownloadProcess.AntMediaConversionInfo { Type = AntMediaConversionType.mp3, DeleteOriginalFiles = true } };

            Exception error = Record.Exception(() => AntMediaConverter.Convert(entry));

            Assert.Contains("does not contain any stream", error.Message);
            Assert.True(File.Exists(files.Silent));
        }

        [Theory]
        [InlineData(false, 0, 0, "-i \"in.mkv\" -vn \"out.mp3\"")]
        [InlineData(false, 720, 128, "-i \"in.mkv\" -vf \"scale=trunc(oh*a/2)*2:min(720\\,ih)\" -vn -ab 128k \"out.mp3\"")]
        [InlineData(true, 720, 128, "-i \"in.mkv\"  -c copy \"out.mp3\"")]
        public void BuildsTheConverterArguments(bool copy, int resolution, int kbps, string expected)
        {
            var options = new RunOptions { Operation = RunType.Convert, Copy = copy, Resolution = resolution, RemoveVideo = true, Output = "out.mp3" };
            options.Input.Add("in.mkv");
            if (kbps != 0) options.AudioBitrateKbps = kbps;
            Assert.Equal(expected, options.Build());
        }
    }

    public class MediaResolverTests
    {
        // The resolver's tokens come from the program's string table: the URL prefix a stream
        // must have, and the codec name youtube-dl gives a missing stream.
        static readonly string P = StringTable.Get(-1412744354), None = StringTable.Get(-1412744277);

        static string Format(string id, string ext, int height, string v, string a, int abr, long size)
        {
            return "{\"format_id\":\"" + id + "\",\"url\":\"" + P + "/" + id + "\",\"ext\":\"" + ext + "\",\"height\":" + height
                + ",\"vcodec\":\"" + v + "\",\"acodec\":\"" + a + "\",\"abr\":" + abr + ",\"filesize\":" + size + "}";
        }

        // One line as youtube-dl prints it per video: two audio-only streams, a video-only stream,
        // the main stream (video with audio) and a stream outside the URL prefix.
        static readonly string Line = "{\"title\":\"Clip\",\"ext\":\"mp4\",\"url\":\"" + P + "/18\",\"height\":360,\"formats\":["
            + Format("140", "m4a", 0, None, "mp4a.40.2", 128, 1000) + "," + Format("251", "webm", 0, None, "opus", 160, 2000) + ","
            + Format("137", "mp4", 1080, "avc1", None, 0, 9000) + "," + Format("18", "mp4", 360, "avc1", "mp4a", 96, 5000) + ","
            + "{\"url\":\"rtmp://elsewhere/x\",\"ext\":\"flv\",\"filesize\":1}]}";

        static List<AntMediaEntry> Build(bool flat, params string[] lines)
        {
            return Build(flat, null, lines);
        }

        static List<AntMediaEntry> Build(bool flat, EventHandler<AntMediaResolver.AntMediaResolverCallbackArgs> callback, params string[] lines)
        {
            var result = new YoutubeDL.YoutubeResult();
            foreach (string line in lines) result.Media.Add(JsonConvert.DeserializeObject<YoutubeDL.MediaItem>(line));
            return (List<AntMediaEntry>)typeof(AntMediaResolver).GetMethod("BuildEntries", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { result, flat, "http://127.0.0.1/page", callback });
        }

        [Fact]
        public void LinesBecomeAnItemWithItsStreamsAndMp3TakesTheBestAudio()
        {
            AntMediaEntry item = Build(false, Line).Single();

            Assert.Equal(5000, item.Length);
            Assert.Equal(360, item.Resolution);
            Assert.Equal(new[] { "140", "251", "18" }, item.Children.Select(c => c.DownloadUrl.Substring(P.Length + 1)));
            Assert.Equal(new[] { 1000L, 2000L, 5000L }, item.Children.Select(c => c.Length));
            Assert.True(item.Children[0].AudioOnly);
            AntMediaEntry best = AntMediaResolver.PickBestEntry(item, MediaFormat.MP3, 0);
            Assert.Equal(160, best.AudioBitrate);
            Assert.Same(item, AntMediaResolver.PickBestEntry(item, MediaFormat.Combine, 0));
        }

        [Fact]
        public void FlatListMarksTheMainStreamAndSortsByResolution()
        {
            List<AntMediaEntry> list = Build(true, Line);
            Assert.Equal(new[] { "m4a", "webm", "mp4" }, list.Select(e => e.Extension));
            Assert.Equal(new[] { false, false, true }, list.Select(e => e.IsDefault));
        }

        [Fact]
        public void MissingSizeIsAskedFromTheServerOnce()
        {
            using (var server = new FileServer(3000, false))
            {
                string line = "{\"title\":\"Other\",\"ext\":\"mp4\",\"url\":\"" + server.Url + "o.bin\"}";
                Assert.Equal(3000, Build(false, line).Single().Length);
                AntMediaEntry again = Build(false, line).Single();
                Assert.Equal(3000, again.Length);
                Assert.Same(again, again.Children.Single());
                Assert.Single(server.RequestStarts);
            }
        }

        [Fact]
        public void ACancelledSizeProbeStopsWaitingAndIsAskedAgainLater()
        {
            var silent = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            silent.Start();
            try
            {
                string line = "{\"title\":\"Slow\",\"ext\":\"mp4\",\"url\":\"http://" + silent.LocalEndpoint + "/s.bin\"}";
                int asked = 0;
                EventHandler<AntMediaResolver.AntMediaResolverCallbackArgs> cancel = (s, a) => { asked++; a.SetCancelled(true); };
                var watch = Stopwatch.StartNew();
                Assert.Equal(0, Build(false, cancel, line).Single().Length);
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(10), "the probe waited " + watch.Elapsed);
                Build(false, cancel, line);
                Assert.Equal(2, asked);
            }
            finally { silent.Stop(); }
        }

        [Fact]
        public void MissingToolIsReported()
        {
            Assert.Equal(YoutubeDL.ResultStatus.AppNotFound, new YoutubeDL().FetchMediaInfo("http://127.0.0.1/page", null, null).GetStatus());
        }

        [Fact]
        public void RunnerReturnsTheOutput()
        {
            var runner = new ProcessRunner();
            runner.SetFileName("/bin/echo");
            runner.SetArguments("one line");
            Assert.Equal("one line\n", runner.Execute());
        }

        [Fact]
        public void RunnerStopsWhenAPollCancels()
        {
            var runner = new ProcessRunner();
            runner.SetFileName("/bin/sleep");
            runner.SetArguments("5");
            runner.AddPollingHandler((s, e) => e.SetCancel(true));
            var watch = Stopwatch.StartNew();
            Assert.Throws<ProcessRunner.ProcessTimeoutException>(() => runner.Execute());
            Assert.True(watch.ElapsedMilliseconds < 3000);
        }
    }
}
