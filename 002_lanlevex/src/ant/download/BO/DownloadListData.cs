/*
 * DownloadListData holds one download's state for WPF list bindings. Most setters store a value
 * and then raise PropertyChanged with a name from StringTable, so that bound views refresh.
 * Several setters also keep a second member in step: Paused sets PauseSource, ConnectionsVisible
 * sets ConnectionsVisibility, IsDownloading sets DownloadingVisibility, and Filename fetches large
 * and small shell icons for its extension. Rate samples are kept newest first in DownloadRate and
 * capped at 500 by AddRateSample. ConnectionDetail is a per-connection row with its own change
 * notice.
 */
namespace ant.download.BO
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Windows;
	using System.Windows.Media;
	using api;
	using easy.vpn.BO;

	/// <summary>
	/// The backing data for the download lists
	/// </summary>
	public sealed class DownloadListData : INotifyPropertyChanged
	{
		/// <summary>
		/// One bindable row per connection. Its Description setter returns early when the new text
		/// equals the old, so assigning the same text again raises no notice.
		/// </summary>
		public sealed class ConnectionDetail : INotifyPropertyChanged
		{
			protected string descriptionValue = String.Empty;
			public string Description
			{
				get
				{
					return this.descriptionValue;
				}
				set
				{
					if(value == this.descriptionValue) return;
					this.descriptionValue = value;
					// With no subscriber the event is null and the notice is skipped, so setting a
					// value before any binding attaches is harmless.
					if(null != this.PropertyChanged)
					{
						this.PropertyChanged(this, new PropertyChangedEventArgs(StringTable.GetString(-1412729316)));
					}
				}
			}

			public event PropertyChangedEventHandler PropertyChanged;
		}

		/// <summary>
		/// Starts as an empty collection rather than null, so a binding sees zero rows before any
		/// connection info is assigned.
		/// </summary>
		private ObservableCollection<ConnectionDetail> _objConnectionInfo = new ObservableCollection<ConnectionDetail>();
		private string _strGuid;
		private long _lngFileLength;
		/// <summary>
		/// Backs both Paused and NotPaused; it is written only through the Paused setter.
		/// </summary>
		protected bool pausedValue;
		private bool _bolCanResume;
		private string _strETA = string.Empty;
		private TimeSpan? _tmsETATime = null;
		private int _intQueueOrder;
		/// <summary>
		/// Backs IsActive and starts true, so a new item counts as active until something sets it
		/// false.
		/// </summary>
		private bool _bolStartOnAppLoad=true;
		/// <summary>
		/// Starts with the same StringTable text that the Paused setter assigns when unpausing, so
		/// a new item's PauseSource matches the not-paused state.
		/// </summary>
		protected string pauseSourceValue = StringTable.GetString(-1412729234);
		protected string queueGuidValue;
		private ObservableCollection<int> _IntProgressChartData = new ObservableCollection<int>();
		/// <summary>
		/// These fields are public, so writing destinationValue or sourceValue directly skips the
		/// Destination and Source setters and raises no notice.
		/// </summary>
		public string destinationValue = string.Empty;
		public string sourceValue = string.Empty;
		protected string convertToValue = String.Empty;
		protected string filenameValue = String.Empty;
		private bool _bolConnectionsVisible;
		private bool _bolIsDownloading;
		private Visibility _visConnectionsVisible = Visibility.Collapsed;
		private Visibility _visIsDownloading = Visibility.Collapsed;
		/// <summary>
		/// Rate history with the newest sample at index 0; see AddRateSample.
		/// </summary>
		private List<double> _intDownloadRate;
		private int _intOrder;
		protected string descriptionValue = String.Empty;
		private ImageSource _bmiSystemIcon;
		private ImageSource _bmiSystemIcon16;
		private ImageSource _bmiImage;
		private SolidColorBrush _scbForeground;
		private double _dblOpacity;
		private double _dblPercentComplete;
		private double _dblRate;


		/// <summary>
		/// Starts fully opaque with a white foreground and an empty rate list, so the rate methods
		/// never meet a null list on a new object.
		/// </summary>
		public DownloadListData()
			: base()
		{

			this.Opacity=1;
			this.Foreground=new SolidColorBrush(Colors.White);
			this.DownloadRate=new List<double>();

			_IntProgressChartData=new ObservableCollection<int>();
			// Fills the chart collection with 0 through 499, giving 500 points, the same count
			// that AddRateSample keeps in DownloadRate.
			for (int intTickIndex = 0; intTickIndex < 500; intTickIndex++)
			{
				_IntProgressChartData.Add(intTickIndex);
			}
		}


		#region Main Properties

		/// <summary>
		/// Raises no notice, so a view bound to Guid does not update if the value changes after
		/// binding.
		/// </summary>
		public string Guid
		{
			get
			{
				return this._strGuid;
			}
			set
			{
				this._strGuid = value;
			}
		}

		public ObservableCollection<ConnectionDetail> ConnectionInfo
		{
			get
			{
				return _objConnectionInfo;
			}
			set
			{
				// Compares references: assigning the same collection instance is ignored, while a
				// different instance with equal contents still notifies.
				if(_objConnectionInfo == value) return;
				_objConnectionInfo = value;
				if(null != this.PropertyChanged)
				{
					this.PropertyChanged(this, new PropertyChangedEventArgs(StringTable.GetString(-1412729267)));
				}
			}
		}
		
		///<summary>
		///The download file length
		///</summary>
		public Int64 Length
		{
			get
			{
				return this._lngFileLength;
			}
			set
			{
				// Only a real change notifies, and then two names are raised in a row.
				if(this._lngFileLength != value)
				{
					this._lngFileLength = value;
					if(null != this.PropertyChanged)
					{
						this.PropertyChanged(this, new PropertyChangedEventArgs(StringTable.GetString(-1412729184)));
						this.PropertyChanged(this, new PropertyChangedEventArgs(StringTable.GetString(-1412729169)));
					}
				}
			}
		}

		public string Size
		{
			get
			{
				// A length of -1 gets a fixed StringTable text instead of a number. Any other
				// value, for example 1048576, goes through Misc.FormatSize with false.
				if(this.Length == -1) return StringTable.GetString(-1412729160);
				return Misc.FormatSize(this.Length, false);
			}
		}

		/// <summary>
		/// Recomputed from pausedValue on every read; it has no setter of its own.
		/// </summary>
		public bool NotPaused
		{
			get
			{
				return !this.pausedValue;
			}
		}

		public bool CanResume
		{
			get
			{
				return this._bolCanResume;
			}
			set
			{
				// Has no equality guard, so every assignment notifies, even when the value is
				// unchanged.
				this._bolCanResume = value;
				if(null != this.PropertyChanged)
				{
					this.PropertyChanged(this, new PropertyChangedEventArgs(StringTable.GetString(-1412729216)));
					this.PropertyChanged(this, new PropertyChangedEventArgs(StringTable.GetString(-1412729200)));
				}
			}
		}

		public string CanResumeSymbol
		{
			get
			{
				// Picks one of two StringTable texts, depending on CanResume.
				if(this.CanResume)
					return StringTable.GetString(-1412729114);
				else
					return StringTable.GetString(-1412729103);
			}
		}

		public string ETA
		{
			get
			{
				return this._strETA;
			}
			set
			{
				// Notifies on every assignment, because no equality check comes first.
				this._strETA = value;
				if(null != this.PropertyChanged)
				{
					this.PropertyChanged(this, new PropertyChangedEventArgs(StringTable.GetString(-1412729096)));
				}
			}
		}

		public TimeSpan? ETATime
		{
			get
			{
				return this._tmsETATime;
			}
			set
			{
				this._tmsETATime = value;
				if(null != this.PropertyChanged)
				{
					this.PropertyChanged(this, new PropertyChangedEventArgs(StringTable.GetString(-1412729150)));
				}
			}
		}

		public int QueueOrder
		{
			get
			{
				return this._intQueueOrder;
			}
			set
			{
				// Like ETA and ETATime, this setter notifies even when the value is the same.
				this._intQueueOrder = value;
				if(null != this.PropertyChanged)
				{
					this.PropertyChanged(this, new PropertyChangedEventArgs(StringTable.GetString(-1412729136)));
				}
			}
		}

		public bool Paused
		{
			get
			{
				return this.pausedValue;
			}
			set
			{
				// Returns before touching PauseSource, so repeating the current state neither
				// resets PauseSource nor notifies.
				if(this.pausedValue == value) return;

				this.pausedValue = value;
				if(this.pausedValue)
				{
					// Going through the PauseSource property raises that property's notice first,
					// before the two Paused notices below.
					this.PauseSource = StringTable.GetString(-1412729565);

				}
				else
				{
					this.PauseSource = StringTable.GetString(-1412729234);

				}
				if(null != this.PropertyChanged)
				{
					this.PropertyChanged(this, new PropertyChangedEventArgs(StringTable.GetString(-1412729600)));
					this.PropertyChanged(this, new PropertyChangedEventArgs(StringTable.GetString(-1412729585)));
				}
			}
		}


		public bool IsActive
		{
			get
			{
				return this._bolStartOnAppLoad;
			}
			set
			{
				// Repeated assignments of the current value are ignored.
				if(this._bolStartOnAppLoad == value) return;

				this._bolStartOnAppLoad = value;
				if(null != this.PropertyChanged)
				{
					this.PropertyChanged(this, new PropertyChangedEventArgs(StringTable.GetString(-1412729569)));
				}
			}
		}

		public string PauseSource
		{
			get
			{
				return this.pauseSourceValue;
			}
			set
			{
				// The string comparison is by value, so an equal string from elsewhere raises no
				// notice.
				if(this.pauseSourceValue == value) return;

				this.pauseSourceValue = value;
				if(null != this.PropertyChanged)
				{
					this.PropertyChanged(this, new PropertyChangedEventArgs(StringTable.GetString(-1412729492)));
				}
			}
		}

		public string QueueGuid
		{
			get
			{
				return this.queueGuidValue;
			}
			set
			{
				if(this.queueGuidValue == value) return;

				this.queueGuidValue = value;
				if(null != this.PropertyChanged)
				{
					this.PropertyChanged(this, new PropertyChangedEventArgs(StringTable.GetString(-1412729474)));
				}
			}
		}

		public ObservableCollection<int> ProgressChartData
		{
			get
			{
				return this._IntProgressChartData;
			}
			set
			{
				// Replaces the whole chart collection and notifies on every assignment.
				this._IntProgressChartData = value;
				if(null != this.PropertyChanged)
				{
					this.PropertyChanged(this, new PropertyChangedEventArgs(StringTable.GetString(-1412729522)));
				}
			}
		}

		public string Destination
		{
			get
			{
				return destinationValue;
			}
			set
			{
				// Destination and Source ignore an unchanged value, but writing their public
				// fields bypasses this check.
				if(destinationValue == value) return;

				destinationValue = value;
				if(null != this.PropertyChanged)
				{
					this.PropertyChanged(this, new PropertyChangedEventArgs(StringTable.GetString(-1412729434)));
				}
			}
		}

		public string Source
		{
			get
			{
				return sourceValue;
			}
			set
			{
				if(sourceValue == value) return;

				sourceValue = value;
				if(null != this.PropertyChanged)
				{
					this.PropertyChanged(this, new PropertyChangedEventArgs(StringTable.GetString(-1412729416)));
				}
			}
		}

		public string ConvertTo
		{
			get
			{
				return this.convertToValue;
			}
			set
			{
				if(this.convertToValue == value) return;

				this.convertToValue = value;
				if(null != this.PropertyChanged)
				{
					// The second name here is the same StringTable entry that Filename raises, so
					// both setters refresh one shared dependent.
					this.PropertyChanged(this, new PropertyChangedEventArgs(StringTable.GetString(-1412729465)));
					this.PropertyChanged(this, new PropertyChangedEventArgs(StringTable.GetString(-1412729449)));
				}
			}
		}

		public string FileInfo
		{
			get
			{
				// Only an exact empty string returns the bare Filename. A null ConvertTo takes the
				// format path, with Filename as argument 0 and ConvertTo as argument 1.
				if(this.ConvertTo == string.Empty)
				{
					return this.Filename;
				}
				return string.Format(StringTable.GetString(-1412729372), this.Filename, this.ConvertTo);
			}
		}

		public string Filename
		{
			get
			{
				return this.filenameValue;
			}
			set
			{
				if(this.filenameValue == value) return;

				this.filenameValue = value;
				// The icons are looked up before the notices below, so the SystemIcon and
				// SystemIcon16 notices fire first. An extensionless name passes an empty
				// extension.
				string fileExtension = System.IO.Path.GetExtension(this.Filename);
				this.SystemIcon = AntFileIcons.GetFileIcon(fileExtension, AntFileInfo.FileType.File, ShellIconSize.LargeIcon);
				this.SystemIcon16 = AntFileIcons.GetFileIcon(fileExtension, AntFileInfo.FileType.File, ShellIconSize.SmallIcon);

				if(null != this.PropertyChanged)
				{
					this.PropertyChanged(this, new PropertyChangedEventArgs(StringTable.GetString(-1412729353)));
					this.PropertyChanged(this, new PropertyChangedEventArgs(StringTable.GetString(-1412729449)));
				}
			}
		}

		/// <summary>
		/// Recomputed from _bolConnectionsVisible on each read; it has no setter.
		/// </summary>
		public bool ConnectionsNotVisible
		{
			get
			{
				return !this._bolConnectionsVisible;
			}
		}

		public bool ConnectionsVisible
		{
			get
			{
				return this._bolConnectionsVisible;
			}
			set
			{
				if(this._bolConnectionsVisible == value) return;

				this._bolConnectionsVisible = value;
				// Keeps the Visibility property in step with the flag. Collapsed, unlike Hidden,
				// takes no layout space, so hidden connection rows shrink the item.
				if(this._bolConnectionsVisible)
				{
					this.ConnectionsVisibility = Visibility.Visible;
				}
				else
				{
					this.ConnectionsVisibility = Visibility.Collapsed;
				}

				if(null != this.PropertyChanged)
				{
					this.PropertyChanged(this, new PropertyChangedEventArgs(StringTable.GetString(-1412729404)));
					this.PropertyChanged(this, new PropertyChangedEventArgs(StringTable.GetString(-1412729377)));
				}
			}
		}

		public Visibility ConnectionsVisibility
		{
			get
			{
				return this._visConnectionsVisible;
			}
			set
			{
				if(this._visConnectionsVisible == value) return;

				this._visConnectionsVisible = value;
				if(null != this.PropertyChanged)
				{
					this.PropertyChanged(this, new PropertyChangedEventArgs(StringTable.GetString(-1412729797)));
				}
			}
		}

		public Visibility DownloadingVisibility
		{
			get
			{
				return this._visIsDownloading;
			}
			set
			{
				if(this._visIsDownloading == value) return;

				this._visIsDownloading = value;
				if(null != this.PropertyChanged)
				{
					this.PropertyChanged(this, new PropertyChangedEventArgs(StringTable.GetString(-1412729833)));
				}
			}
		}

		public bool IsDownloading
		{
			get
			{
				return this._bolIsDownloading;
			}
			set
			{
				if(this._bolIsDownloading == value) return;

				this._bolIsDownloading = value;
				// Mirrors the flag into DownloadingVisibility, which raises its own notice before
				// this one.
				if(this._bolIsDownloading)
				{
					this.DownloadingVisibility = Visibility.Visible;
				}
				else
				{
					this.DownloadingVisibility = Visibility.Collapsed;
				}
				if(null != this.PropertyChanged)
				{
					this.PropertyChanged(this, new PropertyChangedEventArgs(StringTable.GetString(-1412729741)));
				}
			}
		}

		/// <summary>
		/// Raises no notice; views that need the samples must read them again.
		/// </summary>
		public List<double> DownloadRate
		{
			get
			{
				return this._intDownloadRate;
			}
			set
			{
				this._intDownloadRate = value;
			}
		}

		/// <summary>
		/// Plain storage with no notice, unlike QueueOrder.
		/// </summary>
		public int Order
		{
			get
			{
				return this._intOrder;
			}
			set
			{
				this._intOrder = value;
			}
		}

		public string Description
		{
			get
			{
				return this.descriptionValue;
			}
			set
			{
				if(this.descriptionValue == value) return;
				this.descriptionValue = value;
				if(null != this.PropertyChanged)
				{
					// Uses the same StringTable name as ConnectionDetail.Description.
					this.PropertyChanged(this, new PropertyChangedEventArgs(StringTable.GetString(-1412729316)));
				}
			}
		}

		public ImageSource SystemIcon
		{
			get
			{
				return this._bmiSystemIcon;
			}
			set
			{
				// Always notifies, even when the same icon is set, and the Filename setter assigns
				// both icons on each new name.
				this._bmiSystemIcon = value;

				if(null != this.PropertyChanged)
				{
					this.PropertyChanged(this, new PropertyChangedEventArgs(StringTable.GetString(-1412729785)));
				}
			}
		}

		public ImageSource SystemIcon16
		{
			get
			{
				return this._bmiSystemIcon16;
			}
			set
			{
				this._bmiSystemIcon16 = value;

				if(null != this.PropertyChanged)
				{
					this.PropertyChanged(this, new PropertyChangedEventArgs(StringTable.GetString(-1412729770)));
				}


			}
		}

		/// <summary>
		/// Image, Foreground and Opacity store values without notifying, so only the values set
		/// before binding are seen.
		/// </summary>
		public ImageSource Image
		{
			get
			{
				return this._bmiImage;
			}
			set
			{
				this._bmiImage = value;
			}
		}

		public SolidColorBrush Foreground
		{
			get
			{
				return this._scbForeground;
			}
			set
			{
				this._scbForeground = value;
			}
		}

		public double Opacity
		{
			get
			{
				return this._dblOpacity;
			}
			set
			{
				this._dblOpacity = value;
			}
		}

		public double PercentComplete
		{
			get
			{
				return this._dblPercentComplete;
			}
			set
			{
				// The guard uses exact double equality, so a tiny change such as 50.0 to
				// 50.0000001 still notifies.
				if(this._dblPercentComplete == value) return;

				this._dblPercentComplete = value;
				if(null != this.PropertyChanged)
				{
					this.PropertyChanged(this, new PropertyChangedEventArgs(StringTable.GetString(-1412729685)));
				}
			}
		}

		public double Rate
		{
			get
			{
				return this._dblRate;
			}
			set
			{
				// Rate raises two names, and RateText reads the same field.
				if(this._dblRate == value) return;

				this._dblRate = value;
				if(null != this.PropertyChanged)
				{
					this.PropertyChanged(this, new PropertyChangedEventArgs(StringTable.GetString(-1412729727)));
					this.PropertyChanged(this, new PropertyChangedEventArgs(StringTable.GetString(-1412729718)));
				}
			}
		}

		public string RateText
		{
			get
			{
				// A rate of zero shows no text. Any other rate, such as 2048, is formatted by
				// Misc.FormatSize with true.
				if(this._dblRate == 0) return string.Empty;
				return Misc.FormatSize(this._dblRate, true);
			}
		}

		#endregion

		#region Interface Commands
		public event PropertyChangedEventHandler PropertyChanged;


		/// <summary>
		/// Each new sample goes to index 0 and the list is trimmed from the end. With 500 samples
		/// stored, adding one makes 501, and the oldest sample at the last index is removed.
		/// </summary>
		public void AddRateSample(double intRate)
		{
			this.DownloadRate.Insert(0, intRate);

			while(this.DownloadRate.Count > 500)
			{
				this.DownloadRate.RemoveAt(this.DownloadRate.Count - 1);
			}
		}

		/// <summary>
		/// The properties announce their changes under hidden names that no binding knows; an
		/// empty name tells the bindings that every property changed.
		/// </summary>
		public void RaiseAllChanged()
		{
			if(null != this.PropertyChanged)
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(string.Empty));
			}
		}
		#endregion

		/// <summary>
		/// Starts empty, so readers never meet a null chunk list on a new object.
		/// </summary>
		private List<AntDownloadEntry.Chunk> _objChunks= new List<AntDownloadEntry.Chunk>();

		public List<AntDownloadEntry.Chunk> Chunks
		{
			get
			{
				return this._objChunks;
			}
			
			set
			{
				_objChunks = value;
				if(null != this.PropertyChanged)
				{
					this.PropertyChanged(this, new PropertyChangedEventArgs(StringTable.GetString(-1412729701)));
				}
			}
		}

		/// <summary>
		/// Empties the list in place, so code holding the DownloadRate reference sees it cleared.
		/// </summary>
		internal void ClearRateSamples()
		{
			this.DownloadRate.Clear();
		}
	}
}
