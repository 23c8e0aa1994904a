/*
 * Holds the display state of one download row and raises PropertyChanged from each setter only
 * when the value actually changes, so a bound view refreshes only on real edits. Filename and
 * ConvertTo each raise a second notification key that the other also raises, and FileInfo, which
 * has no setter, is computed from both. Setting Paused also switches PauseSource between two table
 * strings, and that raises PauseSource's notification before Paused's own.
 */
using System.ComponentModel;

public sealed class DownloadItem : INotifyPropertyChanged
{
    private double _progressComplete;

    protected bool isPaused;

    private string _guid = string.Empty;

    private string _filename = string.Empty;

    protected string convertTo = string.Empty;

    private string _downloadRate = string.Empty;

    private string _description = string.Empty;

    /// <summary>
    /// Starts with the same table string that Paused's setter assigns when a pause is cleared, so a
    /// new item already shows the unpaused source.
    /// </summary>
    protected string pauseSource = StringTable.GetString(-1412729234);

    public event PropertyChangedEventHandler PropertyChanged;

    public DownloadItem()
    {
    }

    public string Guid
    {
        get { return _guid; }
        set
        {
            // Strings are compared by value; assigning the current value returns here and raises
            // no notification.
            if (_guid == value)
                return;

            _guid = value;
            RaisePropertyChanged(StringTable.GetString(-1412742298));
        }
    }

    public double ProgressComplete
    {
        get { return _progressComplete; }
        set
        {
            // Exact double comparison, so even a tiny change such as 0.5 to 0.5000001 raises a
            // notification.
            if (_progressComplete == value)
                return;

            _progressComplete = value;
            RaisePropertyChanged(StringTable.GetString(-1412742285));
        }
    }

    public string Filename
    {
        get { return _filename; }
        set
        {
            if (_filename == value)
                return;

            _filename = value;
            // The second key is also raised by ConvertTo's setter, so bindings on it refresh when
            // either input of FileInfo changes.
            RaisePropertyChanged(StringTable.GetString(-1412729353));
            RaisePropertyChanged(StringTable.GetString(-1412729465));
        }
    }

    public string ConvertTo
    {
        get { return convertTo; }
        set
        {
            if (convertTo == value)
                return;

            convertTo = value;
            RaisePropertyChanged(StringTable.GetString(-1412729465));
            RaisePropertyChanged(StringTable.GetString(-1412729449));
        }
    }

    public string FileInfo
    {
        get
        {
            // An empty ConvertTo yields just the filename; otherwise the table format string gets
            // Filename as argument 0 and ConvertTo as argument 1. A null ConvertTo is not equal to
            // string.Empty, so it takes the format branch.
            if (ConvertTo == string.Empty)
                return Filename;

            return string.Format(StringTable.GetString(-1412729372), Filename, ConvertTo);
        }
    }

    public string DownloadRate
    {
        get { return _downloadRate; }
        set
        {
            if (_downloadRate == value)
                return;

            _downloadRate = value;
            RaisePropertyChanged(StringTable.GetString(-1412739942));
        }
    }

    public string Description
    {
        get { return _description; }
        set
        {
            if (_description == value)
                return;

            _description = value;
            RaisePropertyChanged(StringTable.GetString(-1412729316));
        }
    }

    public bool NotPaused
    {
        // Computed from Paused on each read and stores nothing of its own.
        get { return !Paused; }
    }

    public bool Paused
    {
        get { return isPaused; }
        set
        {
            if (isPaused == value)
                return;

            isPaused = value;

            // PauseSource is assigned before Paused's notification, so handlers for Paused already
            // see the new source.
            if (isPaused)
                PauseSource = StringTable.GetString(-1412729565);
            else
                PauseSource = StringTable.GetString(-1412729234);

            RaisePropertyChanged(StringTable.GetString(-1412729600));
        }
    }

    public string PauseSource
    {
        get { return pauseSource; }
        set
        {
            if (pauseSource == value)
                return;

            pauseSource = value;
            RaisePropertyChanged(StringTable.GetString(-1412729492));
        }
    }

    private void RaisePropertyChanged(string propertyName)
    {
        // Copying the delegate to a local means a handler removed on another thread between the
        // null check and the call cannot cause a null invocation.
        PropertyChangedEventHandler handler = PropertyChanged;
        if (handler != null)
            handler(this, new PropertyChangedEventArgs(propertyName));
    }
}
