using ninja;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using easy.vpn.BO;


namespace lanlevex
{
  ///<summary>
  /// Summary data used by the downloads window.
  ///</summary>
  public class AntDownloadSummaryData : INotifyPropertyChanged
  {
    ///<summary>
    /// List of current data.
    ///</summary>
    private ObservableCollection<AntDownloadSummaryEntry> _dataList = new ObservableCollection<AntDownloadSummaryEntry>();


    ///<summary>
    /// List of download rates.
    ///</summary>
    protected List<double> _downloadRate = new List<double>();


    ///<summary>
    /// Number of downloads taking place.
    ///</summary>
    private int _downloadCount = -1;


    ///<summary>
    /// Text describing the number of downloads taking place.
    ///</summary>
    private string _downloadCountText = string.Empty;


    ///<summary>
    /// Constructor.
    ///</summary>
    public AntDownloadSummaryData()
    {
      // The field starts at -1 so this assignment gets past the equality check. That fills
      // DownloadCountText with the no-downloads text.
      this.DownloadCount = 0;
    }


    /// <summary>
    /// Property change event handler.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;


    /// <summary>
    /// Get or set the data list.
    /// </summary>
    public ObservableCollection<AntDownloadSummaryEntry> DataList
    {
      get
      {
        return this._dataList;
      }


      set
      {
        // There is no equality check here, so assigning the same collection still raises DataList.
        this._dataList = value;


        if (this.PropertyChanged != null)
        {
          this.PropertyChanged(this, new PropertyChangedEventArgs("DataList"));
        }
      }
    }


    /// <summary>
    /// Get or set the download rate.
    /// </summary>
    public List<double> DownloadRate
    {
      get
      {
        return this._downloadRate;
      }


      set
      {
        // This is a reference comparison. Adding to or changing the current list in place raises
        // no event.
        if (this._downloadRate == value)
        {
          return;
        }


        this._downloadRate = value;


        if (this.PropertyChanged != null)
        {
          this.PropertyChanged(this, new PropertyChangedEventArgs("DownloadRate"));
        }
      }
    }


    ///<summary>
    /// Get or set the download counter.
    ///</summary>
    public int DownloadCount
    {
      get
      {
        return this._downloadCount;
      }


      set
      {
        if (this._downloadCount == value)
        {
          return;
        }


        this._downloadCount = value;


        // A negative count is stored and raised, but the text stays unchanged.
        if (value == 0)
        {
          this.DownloadCountText = LanguageEngine.GetInstance().TranslationByKey("Summary_NoDownloads");
        }


        if (value == 1)
        {
          this.DownloadCountText = LanguageEngine.GetInstance().TranslationByKey("Summary_OneDownload");
        }


        if (value > 1)
        {
          try
          {
            // If formatting throws, the failure is ignored and the previous count text stays.
            this.DownloadCountText = Misc.Format(LanguageEngine.GetInstance().TranslationByKey("Summary_NDownloads"), value);
          }
          catch (Exception)
          {
          }
        }


        // DownloadCountText has already raised its own change by this point, so it is raised
        // before DownloadCount.
        if (this.PropertyChanged != null)
        {
          this.PropertyChanged(this, new PropertyChangedEventArgs("DownloadCount"));
        }
      }
    }


    ///<summary>
    /// Get or set the download counter text.
    ///</summary>
    public string DownloadCountText
    {
      get
      {
        return this._downloadCountText;
      }


      set
      {
        if (this._downloadCountText == value)
        {
          return;
        }


        this._downloadCountText = value;


        if (this.PropertyChanged != null)
        {
          this.PropertyChanged(this, new PropertyChangedEventArgs("DownloadCountText"));
        }
      }
    }
  }
}
