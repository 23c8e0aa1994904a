using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using ffmpeglib;
using Xunit;

namespace lanlevex.Tests
{
    /// <summary>
    /// Puts the system ffmpeg beside the program under the name the engine runs, and makes the
    /// inputs with it: a one-second clip (video with colour details, mp2 audio) and a minute of tone.
    /// </summary>
    public class MediaFiles : IDisposable
    {
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "media-" + Guid.NewGuid().ToString("N"));
        public string Clip { get { return Path.Combine(Dir, "clip.mkv"); } }
        public string Tone { get { return Path.Combine(Dir, "tone.wav"); } }

        public MediaFiles()
        {
            string exe = Path.Combine(Engine.AssemblyDirectory, "ffmpeg_video.exe");
            if (!File.Exists(exe)) File.Copy("/usr/bin/ffmpeg", exe);
            Directory.CreateDirectory(Dir);
            Run(exe, "-f lavfi -i testsrc=size=320x240:rate=30000/1001 -f lavfi -i sine=sample_rate=44100 -t 1 -pix_fmt yuv420p -color_primaries bt709 "
                + "-color_trc bt709 -colorspace bt709 -color_range tv -c:v mpeg4 -c:a mp2 \"" + Clip + "\"");
            Run(exe, "-f lavfi -i sine=sample_rate=44100 -t 60 \"" + Tone + "\"");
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
        [Theory]
        [InlineData("en-US")]
        [InlineData("de-DE")]
        public void ReadsVideoAndAudioDetailsInAnyCulture(string culture)
        {
            var saved = CultureInfo.DefaultThreadCurrentCulture;
            var savedThread = Thread.CurrentThread.CurrentCulture;
            CultureInfo.DefaultThreadCurrentCulture = Thread.CurrentThread.CurrentCulture = new CultureInfo(culture);
            try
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
            finally
            {
                CultureInfo.DefaultThreadCurrentCulture = saved;
                Thread.CurrentThread.CurrentCulture = savedThread;
            }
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
}
