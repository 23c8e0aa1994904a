using System;

//===========================================================================
public sealed partial class MediaInfo
{
    private TimeSpan _duration;
    private MediaInfo.VideoInfo _video;
    private MediaInfo.AudioInfo _audio;

    //-----------------------------------------
    public TimeSpan GetDuration()
    {
        return _duration;
    }

    //-----------------------------------------
    public void SetDuration(TimeSpan duration)
    {
        _duration = duration;
    }

    //-----------------------------------------
    public MediaInfo.VideoInfo GetVideo()
    {
        return _video;
    }

    //-----------------------------------------
    internal void SetVideo(MediaInfo.VideoInfo video)
    {
        _video = video;
    }

    //-----------------------------------------
    public MediaInfo.AudioInfo GetAudio()
    {
        return _audio;
    }

    //-----------------------------------------
    internal void SetAudio(MediaInfo.AudioInfo audio)
    {
        _audio = audio;
    }

    //=======================================
    public sealed class AudioInfo
    {
        private string _codec;
        private string _format;
        private string _layout;
        private int _samplerate;
    }

    //=======================================
    public sealed partial class VideoInfo
    {
        private string _codec;
        private string _format;
        private string _size;
        private int? _bitrate;
        private double _framerate;

        //-----------------------------------------
        public int Resolution
        {
            get
            {
                string[] parts = GetSize().Split(new char[] { 'x' });

                if (parts.Length != 2)
                    return 0;

                int height = 0;
                int.TryParse(parts[1], out height);
                return height;
            }
        }
    }
}
