/*
 * Exposes the collection of DownloadItem rows and summary values for a bound view, raising
 * PropertyChanged when each changes. DownloadCount drives DownloadCountText: zero and one select
 * fixed translated strings, larger counts fill a translated format string, and the text setter
 * raises its own notification before the count's.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

public sealed class DownloadListViewModel : INotifyPropertyChanged
{
    private ObservableCollection<DownloadItem> _dataList = new ObservableCollection<DownloadItem>();

    protected List<double> downloadRates = new List<double>();

    /// <summary>
    /// -1 differs from the 0 the constructor assigns, so that first assignment passes the equality
    /// check and fills DownloadCountText.
    /// </summary>
    private int _downloadCount = -1;

    private string _downloadCountText = string.Empty;

    public event PropertyChangedEventHandler PropertyChanged;

    public DownloadListViewModel()
    {
        DownloadCount = 0;
    }

    public ObservableCollection<DownloadItem> DataList
    {
        get { return _dataList; }
        set
        {
            // No equality check here: assigning the same collection again still raises the
            // notification.
            _dataList = value;
            RaisePropertyChanged(StringTable.GetString(-1412739955));
        }
    }

    public List<double> DownloadRate
    {
        get { return downloadRates; }
        set
        {
            if (downloadRates == value)
                return;

            downloadRates = value;
            // Uses the same notification key as DownloadItem's DownloadRate setter.
            RaisePropertyChanged(StringTable.GetString(-1412739942));
        }
    }

    public int DownloadCount
    {
        get { return _downloadCount; }
        set
        {
            if (_downloadCount == value)
                return;

            _downloadCount = value;

            // Negative counts match none of the branches and leave DownloadCountText as it was.
            // Example: a count of 3 translates the format string and passes 3 as its only
            // argument.
            if (value == 0)
                DownloadCountText = ninja.LanguageEngine.GetInstance().Translate(StringTable.GetString(-1412739857));

            if (value == 1)
                DownloadCountText = ninja.LanguageEngine.GetInstance().Translate(StringTable.GetString(-1412739895));

            if (value > 1)
            {
                // If translation or formatting throws, the exception is discarded and the text
                // keeps its previous value, while the count change is still reported below.
                try
                {
                    string format = ninja.LanguageEngine.GetInstance().Translate(StringTable.GetString(-1412742365));
                    DownloadCountText = easy.vpn.BO.Misc.Format(format, new object[] { value });
                }
                catch (Exception)
                {
                }
            }

            RaisePropertyChanged(StringTable.GetString(-1412742342));
        }
    }

    public string DownloadCountText
    {
        get { return _downloadCountText; }
        set
        {
            if (_downloadCountText == value)
                return;

            _downloadCountText = value;
            RaisePropertyChanged(StringTable.GetString(-1412742386));
        }
    }

    private void RaisePropertyChanged(string propertyName)
    {
        PropertyChangedEventHandler handler = PropertyChanged;
        if (handler != null)
            handler(this, new PropertyChangedEventArgs(propertyName));
    }
}
