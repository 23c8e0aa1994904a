using System;
using System.Collections.Generic;

//===========================================================================
public sealed class CommandBuilder
{
    private List<string> _inputfiles;
    private string _outputpath;
    private OutputFormat _format;
    private int _resolution;
    private bool _grayscale;
    private bool _overwrite;
    private int _bitrate;
    private bool _copycodec;

    //-----------------------------------------
    public CommandBuilder()
    {
        SetInputFiles(new List<string>());
        SetBitrate(-1);
    }

    //-----------------------------------------
    public List<string> GetInputFiles()
    {
        return _inputfiles;
    }

    //-----------------------------------------
    public void SetInputFiles(List<string> inputfiles)
    {
        _inputfiles = inputfiles;
    }

    //-----------------------------------------
    public string GetOutputPath()
    {
        return _outputpath;
    }

    //-----------------------------------------
    public void SetOutputPath(string outputpath)
    {
        _outputpath = outputpath;
    }

    //-----------------------------------------
    public OutputFormat GetFormat()
    {
        return _format;
    }

    //-----------------------------------------
    public void SetFormat(OutputFormat format)
    {
        _format = format;
    }

    //-----------------------------------------
    public int Resolution
    {
        get { return _resolution; }
        set { _resolution = value; }
    }

    //-----------------------------------------
    public bool IsGrayscale()
    {
        return _grayscale;
    }

    //-----------------------------------------
    public void SetGrayscale(bool grayscale)
    {
        _grayscale = grayscale;
    }

    //-----------------------------------------
    public string BuildArguments()
    {
        List<string> arguments = new List<string>();

        if (GetInputFiles().Count == 0)
            throw new Exception("");

        foreach (string file in GetInputFiles())
        {
            arguments.Add("");
            arguments.Add(String.Format("", file));
        }

        OutputFormat format = GetFormat();

        if (format != OutputFormat.None && format == OutputFormat.Video)
        {
            if (IsCopyCodec())
            {
                arguments.Add("");
            }
            else
            {
                if (Resolution != 0)
                    arguments.Add(String.Format("", Resolution));

                if (IsGrayscale())
                    arguments.Add("");

                if (GetBitrate() != 0)
                    arguments.Add(String.Format("", GetBitrate()));
            }

            arguments.Add(String.Format("", GetOutputPath()));
        }

        return String.Join("", arguments);
    }

    //-----------------------------------------
    public bool IsOverwrite()
    {
        return _overwrite;
    }

    //-----------------------------------------
    public void SetOverwrite(bool overwrite)
    {
        _overwrite = overwrite;
    }

    //-----------------------------------------
    public int GetBitrate()
    {
        return _bitrate;
    }

    //-----------------------------------------
    public void SetBitrate(int bitrate)
    {
        _bitrate = bitrate;
    }

    //-----------------------------------------
    public bool IsCopyCodec()
    {
        return _copycodec;
    }

    //-----------------------------------------
    public void SetCopyCodec(bool copycodec)
    {
        _copycodec = copycodec;
    }
}
