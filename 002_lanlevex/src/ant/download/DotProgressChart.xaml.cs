/*
 * Paints a download's chunk progress as 500 small square dots inside ChartCanvas. The DataContext
 * is expected to be a List of AntDownloadEntry.Chunk. The dots are shared out evenly across the
 * chunks in list order. Part of each chunk's share is painted as downloaded according to its
 * PercentComplete, and the rest takes that chunk's state brush. Repaints run on DataContext
 * changes, and are forced on theme changes while the control is loaded; a text fingerprint of the
 * chunk list skips repaints when nothing changed, and a canvas resize clears it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using ant.download.api;
using lanlevex.api;

namespace ant.download
{
    /// <summary>
    /// Interaction logic for DotProgressChart.xaml
    /// </summary>
    public partial class DotProgressChart : UserControl
    {
        /// <summary>
        /// True only while SetupBoxes is adding dots, so canvas size changes raised during that are
        /// ignored.
        /// </summary>
        private bool _adding;
        /// <summary>
        /// Set once the dots exist, after which SetupBoxes returns at once.
        /// </summary>
        private bool _added;

        protected int DotSize = 7;
        protected int MarginSize = 1;
        protected int DisplayRows = 5;

        private List<Rectangle> _rectangles = new List<Rectangle>();
        private DispatcherTimer _sysTimer = new DispatcherTimer();

        /// <summary>
        /// Fingerprint of the last painted chunk list from StateChanged; emptying it makes the next
        /// non-empty list count as changed.
        /// </summary>
        private string _lastState = string.Empty;

        public DotProgressChart()
        {
            InitializeComponent();

            ChartCanvas.SizeChanged += ChartCanvas_SizeChanged;

            _sysTimer.Tick += sysTimer_Tick;
            _sysTimer.Interval = new TimeSpan(0, 0, 0, 0, 5000);
            _sysTimer.Start();

            this.Loaded += DotProgressChart_Loaded;
            this.Unloaded += DotProgressChart_Unloaded;
            this.DataContextChanged += DotProgressChart_DataContextChanged;
        }

        void DotProgressChart_Unloaded(object sender, RoutedEventArgs e)
        {
            // Paired with the subscription in Loaded so an unloaded chart stops repainting on
            // theme changes.
            ThemeChanger.Instance.OnThemeChanged -= Instance_OnThemeChanged;
        }

        private void DotProgressChart_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            SetColours();
        }

        void DotProgressChart_Loaded(object sender, RoutedEventArgs e)
        {
            ThemeChanger.Instance.OnThemeChanged += Instance_OnThemeChanged;
        }

        void Instance_OnThemeChanged(object sender, ThemeChangedEventArgs e)
        {
            // Forced because the chunk data can be unchanged while the theme's brushes have
            // changed.
            SetColours(true);
        }

        void sysTimer_Tick(object sender, EventArgs e)
        {
        }


        private void SetupBoxes()
        {
            if (_added)
            {
                return;
            }

            _adding = true;

            for (var i = 0; i < 500; i++)
            {
                var box = new Rectangle { Width = DotSize, Height = DotSize, Margin = new Thickness(0, 0, MarginSize, MarginSize) };
                // A resource reference rather than a fixed brush, so a dot not yet painted follows
                // theme changes to DotProgress_Pending.
                box.SetResourceReference(Rectangle.FillProperty, "DotProgress_Pending");

                ChartCanvas.Children.Add(box);

                _rectangles.Add(box);
            }

            _adding = false;
            _added = true;
        }

        private void SetColours(bool force = false)
        {
            // Hidden charts do no work, not even creating the dots, so data set while hidden is
            // drawn only on a later DataContext or theme change.
            if (!IsVisible)
            {
                return;
            }

            SetupBoxes();

            if (DataContext == null || !(DataContext is List<AntDownloadEntry.Chunk>))
            {
                return;
            }

            var data = DataContext as List<AntDownloadEntry.Chunk>;

            if (!StateChanged(data) && !force)
            {
                return;
            }

            // Dots per chunk, rounded up: with 3 chunks, ceil(500 / 3) = 167, covering dots 0-166,
            // 167-333 and 334-500.
            var chunkCount = (int)Math.Ceiling((double)_rectangles.Count / data.Count);

            var downloadingBrush = (Brush)FindResource("DotProgress_Downloading");
            var doneBrush = (Brush)FindResource("DotProgress_Downloaded");
            var pendingBrush = (Brush)FindResource("DotProgress_Pending");

            var offset = 0;

            Brush _b;

            foreach (var d in data)
            {
                _b = null;

                switch (d.State)
                {
                    case AntDownloadEntry.ChunkState.Downloading:
                        _b = downloadingBrush;
                        break;

                    case AntDownloadEntry.ChunkState.Downloaded:
                        _b = doneBrush;
                        break;

                    case AntDownloadEntry.ChunkState.Pending:
                        _b = pendingBrush;
                        break;
                }

                var chunkInt = 0;

                for (var i = offset; i < offset + chunkCount; i++)
                {
                    // Dot position within its chunk as a percentage to one decimal: with 167 dots
                    // per chunk, dot 50 gives 29.9 and dot 51 gives 30.5.
                    var direct = Math.Round((chunkInt / (double)chunkCount) * 100, 1);

                    // Rounding up can push the last chunk's share past the final dot, as with
                    // index 500 for 3 chunks, so the loop stops there.
                    if (ChartCanvas.Children.Count <= i)
                    {
                        break;
                    }

                    var rt = ChartCanvas.Children[i] as Rectangle;

                    if (rt != null)
                    {
                        // With PercentComplete 30 and 167 dots per chunk, dots 0-50 show as
                        // downloaded. A state outside the three cases leaves _b null, so the
                        // remaining dots lose their fill.
                        if (direct < d.PercentComplete)
                        {
                            rt.Fill = doneBrush;
                        }
                        else
                        {
                            rt.Fill = _b;
                        }

                        chunkInt++;
                    }
                }

                offset += chunkCount;
            }
        }

        private bool StateChanged(List<AntDownloadEntry.Chunk> data)
        {
            var stateStr = "";
            double perc;

            foreach (var d in data)
            {
                perc = d.PercentComplete;
                // Each chunk appends its state and percent, such as "Downloading|42.5|", so any
                // change in either changes the string.
                stateStr += string.Format("{0}|{1}|", d.State, perc);
            }

            if (stateStr == _lastState)
            {
                return false;
            }

            _lastState = stateStr;
            return true;
        }


        protected int ActiveRows
        {
            get
            {
                // Whole dot-plus-margin cells that fit the control's height: 40 / (7 + 1) gives 5
                // rows, and a width of 100 gives 12 columns.
                return (int)Math.Floor(ActualHeight / (DotSize + MarginSize));
            }
        }

        protected int ActiveCols
        {
            get
            {
                return (int)Math.Floor(ActualWidth / (DotSize + MarginSize));
            }
        }

        protected int ActiveCells
        {
            get
            {
                return ActiveRows * ActiveCols;
            }
        }

        private void ChartCanvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (_adding)
            {
                return;
            }

            // Cleared so the next SetColours call repaints even if the chunk data is unchanged.
            _lastState = string.Empty;
            TextDesc.Text = string.Format("{0} rows, {1} cols, {2} cells", ActiveRows, ActiveCols, ActiveCells);
        }
    }
}
