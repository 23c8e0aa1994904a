/*
 * Draws a line chart on DisplayCanvas from a DataContext that is a double[] or a List<double>,
 * rebuilding every element on each Draw call. Draw runs from a 250 ms DispatcherTimer, on resize
 * and on DataContext change. Each pass adds a border and three dashed gridlines, then plots the
 * series scaled between the minimum and maximum of the points that fit the width. Index 0 is
 * plotted at the right edge and later indices step left by XSpacing. If ShowLatestValue is set, a
 * label shows element 0, formatted by OnFormat when set and by Misc.FormatSize otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace ant.download
{
    /// <summary>
    /// Interaction logic for SimpleChart.xaml
    /// </summary>
    public partial class SimpleChart : UserControl
    {
        public delegate string FormatHandler(double value);
        /// <summary>
        /// When set, replaces the default Misc.FormatSize text for the latest-value label.
        /// </summary>
        public FormatHandler OnFormat;
        /// <summary>
        /// Also caps how many points GetMinMax scans, so changing it alters both spacing and
        /// vertical scale.
        /// </summary>
        protected double XSpacing = 5; // How much space (X) between each data point?

        public SimpleChart()
        {
            InitializeComponent();
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(SimpleChart_DataContextChanged);
            this.SizeChanged += new SizeChangedEventHandler(SimpleChart_SizeChanged);
            this.ShowLatestValue = true;
            this.LineThickness = 2;

            // Redraws on every tick even when nothing changed, so edits made inside an existing
            // array appear within 250 ms.
            _sysTimer.Tick += new EventHandler(sysTimer_Tick); ;
            _sysTimer.Interval = new TimeSpan(0, 0, 0, 0, 250);
            _sysTimer.Start();
        }

        private void sysTimer_Tick(object sender, EventArgs e)
        {
            this.Draw();
        }

        void SimpleChart_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.Draw();
        }

        void SimpleChart_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            this.Draw();
        }

        public static readonly DependencyProperty LineColorProperty = DependencyProperty.Register("LineColor", typeof(Brush), typeof(SimpleChart),
            new FrameworkPropertyMetadata(Brushes.AliceBlue));

        private DispatcherTimer _sysTimer = new DispatcherTimer();
        
        public static readonly DependencyProperty GridColorProperty = DependencyProperty.Register("GridColor", typeof(Brush),
            typeof(SimpleChart), new FrameworkPropertyMetadata(Brushes.AliceBlue));

        public Brush LineColor { get { return GetValue(LineColorProperty) as Brush; } set { SetValue(LineColorProperty, value); } }
        public Brush GridColor { get { return GetValue(GridColorProperty) as Brush; } set { SetValue(GridColorProperty, value); } }
        public bool ShowLatestValue { get; set; }
        public double LineThickness { get; set; }

        public void Draw()
        {
            // Each pass rebuilds everything; without the clear, shapes from every tick would pile
            // up on the canvas.
            this.DisplayCanvas.Children.Clear();

            Brush gridBrush = this.GridColor;

            Rectangle r = new Rectangle { Width = this.ActualWidth, Height = this.ActualHeight, Stroke = gridBrush, StrokeThickness = 1 };
            this.DisplayCanvas.Children.Add(r);

            // Create and add gridlines
            DoubleCollection dc = new DoubleCollection();
            // Dash pattern of 4 units on, 1 off, in multiples of the stroke thickness.
            dc.Add(4);
            dc.Add(1);

            // Splits the height into quarters; for a height of 200 the gridlines fall at 50, 100
            // and 150.
            double gridPosition = this.ActualHeight / 4;

            this.DisplayCanvas.Children.Add(new Line { Stroke = gridBrush, StrokeThickness = 1, StrokeDashArray = dc,
                StrokeDashCap = PenLineCap.Flat, X1 = 0, X2 = this.ActualWidth, 
                Y1 = gridPosition * 1, Y2 = gridPosition * 1 });

            this.DisplayCanvas.Children.Add(new Line { Stroke = gridBrush, StrokeThickness = 1, StrokeDashArray = dc,
                StrokeDashCap = PenLineCap.Flat, X1 = 0, X2 = this.ActualWidth, 
                Y1 = gridPosition * 2, Y2 = gridPosition * 2 });

            this.DisplayCanvas.Children.Add(new Line { Stroke = gridBrush, StrokeThickness = 1, StrokeDashArray = dc,
                StrokeDashCap = PenLineCap.Flat, X1 = 0, X2 = this.ActualWidth, 
                Y1 = gridPosition * 3, Y2 = gridPosition * 3 });

            // No anitaliasng
            foreach (object child in this.DisplayCanvas.Children)
            {
                // Runs before DrawData, so only the gridlines get aliased edges; the border is a
                // Rectangle and the plot is a Polyline, neither of which is a Line.
                if (child is Line)
                {
                    Line l = child as Line;
                    l.SetValue(RenderOptions.EdgeModeProperty, EdgeMode.Aliased);
                    l.SnapsToDevicePixels = true;
                }
            }
            this.DrawData();

            if (this.ShowLatestValue)
            {
                double? val = null;
                List<double[]> data = this.GetData();
                // Only the first non-empty series gets a label, because of the break below.
                foreach (double[] series in data)
                {
                    if (series.Length == 0) 
                        continue;
                    // Element 0 is the newest value, the one drawn at the right edge.
                    val = series[0];
                    TextBlock t = new TextBlock();
                    t.FontSize = this.FontSize;
                    t.FontWeight = this.FontWeight;
                    t.FontFamily = this.FontFamily;
                    t.FontStyle = this.FontStyle;
                    t.Foreground = this.Foreground;
                    string valStr = this.Formatdouble(val.Value);
                    t.Text = valStr;
                    Size ds = t.DesiredSize;
                    t.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity)); // DesiredSize is not set until a layout pass, so measure to get the Size
                    Size ds2 = t.DesiredSize;

                    Canvas.SetLeft(t, 2);
                    // Aligns the label's bottom with the Height property, not ActualHeight.
                    Canvas.SetTop(t, this.Height - ds2.Height);

                    this.DisplayCanvas.Children.Add(t);
                    break;
                }
            }
        }

        private string Formatdouble(double val)
        {
            if (this.OnFormat != null)
                return this.OnFormat.Invoke(val);
            return easy.vpn.BO.Misc.FormatSize(val , true);
        }

        private void GetMinMax(List<double[]> series, out double min, out double max)
        {
            double? minVal = null;
            double? maxVal = null;

            // For a width of 300 and spacing 5 this is 60, so indices 0 to 60 count toward the
            // scale.
            int maxPoints = (int)(this.ActualWidth / this.XSpacing);
            foreach (double[] data in series)
            {
                for (int i = 0; i < data.Length && i <= maxPoints; i++)
                {
                    double val = data[i];
                    if (!maxVal.HasValue || val > maxVal.Value)
                        maxVal = val;
                    if (!minVal.HasValue || val < minVal.Value)
                        minVal = val;
                }
            }

            // With no data points both bounds fall back to 0.
            min = minVal.HasValue ? minVal.Value : 0;
            max = maxVal.HasValue ? maxVal.Value : 0;
        }

        protected List<double[]> GetData()
        {
            List<double[]> data = new List<double[]>();

            // Any other DataContext, null included, yields an empty list, so no line and no label
            // are drawn. A List<double> is copied with ToArray.
            if (this.DataContext is double[])
            {
                data.Add(this.DataContext as double[]);
            }
            else if (this.DataContext is List<double>)
            {
                data.Add((this.DataContext as List<double>).ToArray());
            }
            return data;
        }

        private void DrawData()
        {
            List<double[]> series = this.GetData();
            double min, max;
            this.GetMinMax(series, out min, out max);

            int dataIndex = 0;
            foreach (double[] data in series)
            {
                this.DrawSeries(dataIndex++, data, min, max);
            }
        }

        private void DrawSeries(int dataIndex, double[] data, double min, double max)
        {
            Brush lineBrush = this.LineColor;

            Polyline polyline = new Polyline { Stroke = lineBrush, StrokeThickness = this.LineThickness };

            int xpad = 5;
            int ypad = 10;
            // h and v are the drawable width and height inside 5 units of side padding and 10 of
            // top and bottom padding.
            double h = this.ActualWidth - (xpad * 2);
            double v = this.ActualHeight - (ypad * 2);

            for (int i = 0; i < data.Length; i++)
            {
                double val = data[i];
                double range = max - min;
                val = val - min;
                // With min 10, max 30 and val 20 this gives 0.5; for v = 180 that puts y at 90, or
                // 100 after padding.
                double percent = val / range;
                // When every value is equal, the division above yields NaN, so percent is forced
                // to 0 and the flat line sits at the bottom.
                if (range == 0)
                    percent = 0;
                double maxy = v * percent;
                // The int cast truncates y to whole units.
                int y = (int)(v - maxy);

                double x = 0;
                x = i * this.XSpacing;
                // Reverses the axis: i = 0 lands at h. For a width of 300, h is 290, so i = 58
                // reaches x = 0.
                x = h - x;

                // Indices that would fall left of the drawable area, such as i = 59 in that case,
                // are skipped.
                if (x > h || x < 0)
                    continue;

                polyline.Points.Add(new Point(x + xpad, y + ypad));
            }
            this.DisplayCanvas.Children.Add(polyline);
        }
    }
}
