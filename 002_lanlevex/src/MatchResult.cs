using System;
using System.Text.RegularExpressions;

//===========================================================================
public sealed class MatchResult
{
    private Match _match;

    //-----------------------------------------
    public MatchResult(Match match)
    {
        SetMatch(match);
    }

    //-----------------------------------------
    public Match GetMatch()
    {
        return _match;
    }

    //-----------------------------------------
    public void SetMatch(Match match)
    {
        _match = match;
    }

    //-----------------------------------------
    public bool HasMatch()
    {
        return GetMatch() != null && GetMatch().Success;
    }

    //-----------------------------------------
    public string GetGroupValue(string name)
    {
        Group group = GetMatch().Groups[name];

        if (group != null)
            return group.Value;

        return String.Empty;
    }

    //-----------------------------------------
    public int GetGroupInt(string name)
    {
        int value = 0;

        if (int.TryParse(GetGroupValue(name), out value))
            return value;

        return 0;
    }

    //-----------------------------------------
    public TimeSpan GetGroupTimeSpan(string name)
    {
        TimeSpan value = default(TimeSpan);
        TimeSpan.TryParse(GetGroupValue(name), out value);
        return value;
    }

    //-----------------------------------------
    public double GetGroupDouble(string name)
    {
        double value = 0d;

        if (double.TryParse(GetGroupValue(name), out value))
            return value;

        return 0d;
    }
}
