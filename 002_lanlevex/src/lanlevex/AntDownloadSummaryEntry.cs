using System.ComponentModel;


namespace lanlevex
{
  ///<summary>
  /// An Entry used in a list of Download entries (see the downloads window).
  ///</summary>
  public class AntDownloadSummaryEntry : INotifyPropertyChanged
  {
    ///<summary>
    /// Guid of entry.
    ///</summary>
    private string _guid = string.Empty;


    ///<summary>
    /// Progress complete percentage.
    ///</summary>
    private double _progressComplete;


    ///<summary>
    /// File name.
    ///</summary>
    private string _filename = string.Empty;


    ///<summary>
    /// File convert to name.
    ///</summary>
    protected string _convertTo = string.Empty;


    ///<summary>
    /// Download status message.
    ///</summary>
    private string _downloadRate = string.Empty;


    ///<summary>
    /// Description of the entry. Used for tooltip.
    ///</summary>
    private string _description = string.Empty;


    ///<summary>
    /// Is the entry's download paused by the user?
    ///</summary>
    protected bool _paused;


    ///<summary>
    /// Pause/Resume image source.
    ///</summary>
    protected string _pauseSource = "Images/entry_pause.png";


    /// <summary>
    /// Constructor.
    /// </summary>
    public AntDownloadSummaryEntry()
    {
    }


    /// <summary>
    /// Property change event handler.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;


    /// <summary>
    /// Get or set the entry's Guid.
    /// </summary>
    public string Guid
    {
      get
      {
        return _guid;
      }


      set
      {
        // Unchanged values return early, so bound views are only told of real changes. String ==
        // compares content, so an equal new string raises no event.
        if (_guid == value)
        {
          return;
        }


        _guid = value;


        if (PropertyChanged != null)
        {
          PropertyChanged(this, new PropertyChangedEventArgs("Guid"));
        }
      }
    }
    /// <summary>
    /// Get or set the entry's ProgressComplete.
    /// </summary>
    public double ProgressComplete
    {
      get
      {
        return _progressComplete;
      }


      set
      {
        // The comparison is exact. Any different double, however close, raises the event.
        if (_progressComplete == value)
        {
          return;
        }


        _progressComplete = value;


        if (PropertyChanged != null)
        {
          PropertyChanged(this, new PropertyChangedEventArgs("ProgressComplete"));
        }
      }
    }

    ///<summary>
    /// Gets or sets the name of the file in this collection entry.
    ///</summary>
    public string Filename
    {
      get
      {
        return _filename;
      }

      set
      {
        if (_filename == value)
        {
          return;
        }

        _filename = value;

        if (PropertyChanged != null)
        {
          PropertyChanged(this, new PropertyChangedEventArgs("Filename"));
          // FileInfo is built from Filename, so its change is raised as well. Without this, a
          // bound FileInfo would keep showing the old name.
          PropertyChanged(this, new PropertyChangedEventArgs("FileInfo"));
        }
      }
    }

    ///<summary>
    /// Gets or sets the name of the convert file in this collection entry.
    ///</summary>
    public string ConvertTo
    {
      get
      {
        return _convertTo;
      }

      set
      {
        if (_convertTo == value)
        {
          return;
        }

        _convertTo = value;

        if (PropertyChanged != null)
        {
          PropertyChanged(this, new PropertyChangedEventArgs("ConvertTo"));
          // FileInfo also includes ConvertTo, so it must be raised here too.
          PropertyChanged(this, new PropertyChangedEventArgs("FileInfo"));
        }
      }
    }

    ///<summary>
    /// Gets the file name, followed by the convert file name if there is one.
    ///</summary>
    public string FileInfo
    {
      get
      {
        // Only an empty ConvertTo means there is no conversion target.
        if (ConvertTo == string.Empty)
        {
          return Filename;
        }
        else
        {
          // For example, Filename "clip.flv" with ConvertTo "clip.mp3" gives "clip.flv =>
          // clip.mp3".
          return string.Format("{0} => {1}", Filename, ConvertTo);
        }
      }
    }

    /// <summary>
    /// Get or set the entry's DownloadRate.
    /// </summary>
    public string DownloadRate
    {
      get
      {
        return _downloadRate;
      }


      set
      {
        if (_downloadRate == value)
        {
          return;
        }


        _downloadRate = value;


        if (PropertyChanged != null)
        {
          PropertyChanged(this, new PropertyChangedEventArgs("DownloadRate"));
        }
      }
    }
    /// <summary>
    /// Get or set the entry's Description.
    /// </summary>
    public string Description
    {
      get
      {
        return _description;
      }


      set
      {
        if (_description == value)
        {
          return;
        }


        _description = value;


        if (PropertyChanged != null)
        {
          PropertyChanged(this, new PropertyChangedEventArgs("Description"));
        }
      }
    }

    /// <summary>
    /// Get whether the entry's download is not paused.
    /// </summary>
    public bool NotPaused
    {
      get
      {
        // NotPaused has no field of its own. The Paused setter raises its change.
        return !Paused;
      }
    }

    /// <summary>
    /// Get or set whether the entry's download is paused.
    /// </summary>
    public bool Paused
    {
      get
      {
        return _paused;
      }


      set
      {
        if (_paused == value)
        {
          return;
        }


        _paused = value;


        // The icon is set through PauseSource so that it raises its own change. While paused, the
        // button shows the resume image.
        if (_paused)
        {
          PauseSource = "Images/entry_unpause.png";
        }
        else
        {
          PauseSource = "Images/entry_pause.png";
        }


        // The Paused and NotPaused events come after PauseSource has already changed, so handlers
        // see the matching icon.
        if (PropertyChanged != null)
        {
          PropertyChanged(this, new PropertyChangedEventArgs("Paused"));
          // NotPaused is derived from Paused and would otherwise never notify.
          PropertyChanged(this, new PropertyChangedEventArgs("NotPaused"));
        }
      }
    }


    /// <summary>
    /// Pause/Resume image source.
    /// </summary>
    public string PauseSource
    {
      get
      {
        return _pauseSource;
      }


      set
      {
        if (_pauseSource == value)
        {
          return;
        }


        _pauseSource = value;


        if (PropertyChanged != null)
        {
          PropertyChanged(this, new PropertyChangedEventArgs("PauseSource"));
        }
      }
    }
  }
}
