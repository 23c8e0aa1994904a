using System.Collections.Generic;

//===========================================================================
public sealed class ConversionJob
{
    private List<MediaInfo> _inputs;
    private List<MediaInfo> _outputs;
    private bool _enabled;
    private string _label;
    private bool _skipped;

    //-----------------------------------------
    public ConversionJob()
    {
        SetInputs(new List<MediaInfo>());
        SetOutputs(new List<MediaInfo>());
    }

    //-----------------------------------------
    public List<MediaInfo> GetInputs()
    {
        return _inputs;
    }

    //-----------------------------------------
    public void SetInputs(List<MediaInfo> inputs)
    {
        _inputs = inputs;
    }

    //-----------------------------------------
    public List<MediaInfo> GetOutputs()
    {
        return _outputs;
    }

    //-----------------------------------------
    public void SetOutputs(List<MediaInfo> outputs)
    {
        _outputs = outputs;
    }

    //-----------------------------------------
    public bool IsEnabled()
    {
        return _enabled;
    }

    //-----------------------------------------
    public void SetEnabled(bool enabled)
    {
        _enabled = enabled;
    }

    //-----------------------------------------
    public string GetLabel()
    {
        return _label;
    }

    //-----------------------------------------
    public void SetLabel(string label)
    {
        _label = label;
    }

    //-----------------------------------------
    public bool IsSkipped()
    {
        return _skipped;
    }

    //-----------------------------------------
    public void SetSkipped(bool skipped)
    {
        _skipped = skipped;
    }
}
