using easy.vpn.BO;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace App.Views
{
    public sealed class LineChart : UserControl, IComponentConnector
    {
        public ValueFormatter formatter;
        internal Canvas plotCanvas;
        private bool _contentLoaded;
        private DispatcherTimer timer = new DispatcherTimer();

        public LineChart()
        {
            this.InitializeComponent();

            this.DataContextChanged += new DependencyPropertyChangedEventHandler(LineChart_DataContextChanged);
            this.SizeChanged += new SizeChangedEventHandler(LineChart_DataContextChanged);

            this.ShowLabels = true;
            this.LineThickness = 2;

            timer.Tick += new EventHandler(LineChart_DataContextChanged);
            timer.Interval = new TimeSpan(0, 0, 0, 0, 250);
            timer.Start();
            this.Loaded += (s, e) => timer.Start();
            this.Unloaded += (s, e) => timer.Stop();
        }



        public static readonly DependencyProperty LineColorProperty = DependencyProperty.Register("LineColor", typeof(Brush), typeof(LineChart), new FrameworkPropertyMetadata(Brushes.AliceBlue));
        public static readonly DependencyProperty GridColorProperty = DependencyProperty.Register("GridColor", typeof(Brush), typeof(LineChart), new FrameworkPropertyMetadata(Brushes.AliceBlue));


        public Brush LineColor
        {
            get { return this.GetValue(LineColorProperty) as Brush; }
            set { this.SetValue(LineColorProperty, value); }
        }

        public Brush GridColor
        {
            get { return this.GetValue(GridColorProperty) as Brush; }
            set { this.SetValue(GridColorProperty, value); }
        }

        public bool ShowLabels { get; set; }
        public double LineThickness { get; set; }

        public delegate string ValueFormatter(double value);
        private void LineChart_DataContextChanged(object sender, EventArgs e)
        {
            Redraw();
        }

        void LineChart_DataContextChanged(object sender, SizeChangedEventArgs e)
        {
            Redraw();
        }
        void LineChart_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Redraw();
        }


        public void Redraw()
        {

            plotCanvas.Children.Clear();

            //background
            var gridColor = this.GridColor;
            Rectangle rect = new Rectangle()
            {
                Width = this.ActualWidth,
                Height = this.ActualHeight,
                Stroke = gridColor,
                StrokeThickness = 1
            };
            plotCanvas.Children.Add(rect);
            DoubleCollection dashes = new DoubleCollection();
            dashes.Add(4);
            dashes.Add(1);
            double height = this.ActualHeight / 4;
            plotCanvas.Children.Add(new Line() { Stroke = gridColor, StrokeThickness = 1, StrokeDashArray = dashes, StrokeDashCap = PenLineCap.Flat, X1 = 0, X2 = this.ActualWidth, Y1 = height * 1, Y2 = height * 1 });
            plotCanvas.Children.Add(new Line() { Stroke = gridColor, StrokeThickness = 1, StrokeDashArray = dashes, StrokeDashCap = PenLineCap.Flat, X1 = 0, X2 = this.ActualWidth, Y1 = height * 2, Y2 = height * 2 });
            plotCanvas.Children.Add(new Line() { Stroke = gridColor, StrokeThickness = 1, StrokeDashArray = dashes, StrokeDashCap = PenLineCap.Flat, X1 = 0, X2 = this.ActualWidth, Y1 = height * 3, Y2 = height * 3 });

            foreach (var item in plotCanvas.Children)
            {
                if (item is Line)
                {
                    var line = item as Line;
                    line.SetValue(RenderOptions.EdgeModeProperty, EdgeMode.Aliased);
                    line.SnapsToDevicePixels = true;
                }
            }
            DrawLines();


            //legends
            if (ShowLabels)
            {
                var lists = GetSeries();
                foreach (var item in lists)
                {
                    if (item.Length > 0)
                    {
                        double d = item[0];

                        TextBlock legend = new TextBlock();
                        legend.FontSize = this.FontSize;
                        legend.FontWeight = this.FontWeight;
                        legend.FontFamily = this.FontFamily;
                        legend.FontStyle = this.FontStyle;
                        legend.Foreground = this.Foreground;

                        string v = ValueToString(d);
                        legend.Text = v;
                        legend.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
                        Size desiredSize = legend.DesiredSize;
                        Canvas.SetLeft(legend, 2);
                        Canvas.SetTop(legend, this.ActualHeight - desiredSize.Height);
                        plotCanvas.Children.Add(legend);
                        break;
                    }
                }
            }
        }

        string ValueToString(double v)
        {
            if (formatter != null)
                return formatter(v);
            else
                return Misc.StorageByteToString(v, true);
        }
        private void CalcMinMax(List<double[]> values, out double min, out double max)
        {
            double? _min = null;
            double? _max = null;

            int showintem = (int)( this.ActualWidth / pointSpacing);

            foreach (var item in values)
            {
                for (int i = 0; i < item.Length; i++)
                {
                    if (i > showintem)
                        break;
                    double d = item[i];

                    if (_max == null || d > _max.Value)
                        _max = d;
                    if (_min == null || d < _min.Value)
                        _min = d;
                }
            }
            min = _min.HasValue ? _min.Value : 0;
            max = _max.HasValue ? _max.Value : 0;
        }

        protected List<double[]> GetSeries()
        {
            List<double[]> lists = new List<double[]>();
            if (this.DataContext is double[])
            {
                lists.Add(this.DataContext as double[]);
            }
            else if (this.DataContext is List<double>)
            {
                lists.Add((this.DataContext as List<double>).ToArray());

            }
            return lists;
        }
        private void DrawLines()
        {
            var lists = GetSeries();

            double min;
            double max;
            this.CalcMinMax(lists, out min, out max);


            int i = 0;
            foreach (var item in lists)
            {
                this.DrawLine(i++, item, min, max);
            }
        }

        /// <summary>
        /// width between each indicators;
        /// </summary>
        protected double pointSpacing = 5;
        private void DrawLine(int lineId, double[] items, double min, double max)
        {

            var brush = this.LineColor;
            Polyline line = new Polyline() { Stroke = brush, StrokeThickness = LineThickness };

            int padding = 5;//5px left & right
            int italic = 10;//10px up & down

            double area_width = this.ActualWidth - (padding * 2);
            double area_height = this.ActualHeight - (italic * 2);

            for (int i = 0; i < items.Length; i++)
            {
                double speed = items[i];

                double height = (max - min);
                speed -= min;
                double completion = speed / height;
                if (height == 0)
                    completion = 0;

                double line_height = area_height * completion;
                int top = (int)(area_height - line_height);

                double left = 0;
                left = pointSpacing * i;
                left = area_width - left;
                if (left > area_width || left < 0)
                    continue;

                line.Points.Add(new Point(left + padding, top + italic));
            }

            plotCanvas.Children.Add(line);
        }



        /// <summary>
        /// InitializeComponent
        /// </summary>
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (this._contentLoaded)
                return;
            this._contentLoaded = true;
            Uri resourceLocater = new System.Uri(StringLookup.Get(-1412731906), UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        /// <summary>
        /// Connect
        /// </summary>
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [EditorBrowsable(EditorBrowsableState.Never), DebuggerNonUserCode]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    this.plotCanvas = (Canvas)target;
                    break;
                default:
                    this._contentLoaded = true;
                    break;
            }
        }
    }
}
