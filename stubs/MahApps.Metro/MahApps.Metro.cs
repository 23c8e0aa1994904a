// Stand-in for the MahApps.Metro UI library (not served by NuGet here). It holds only what this program uses:
// MetroWindow (a plain Window that lays its flyouts over its content), FlyoutsControl, Flyout, and the progress
// dialog (ShowProgressAsync and its ProgressDialogController). The XAML namespace of the library maps to it.
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]
[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls.Dialogs")]

namespace MahApps.Metro
{
    /// <summary>Texts the stand-in shows by itself.</summary>
    internal static class Texts
    {
        internal const string Cancel = "Cancel";
    }
}

namespace MahApps.Metro.Controls
{
    /// <summary>A Window whose flyouts, when set, are laid over its content.</summary>
    public class MetroWindow : Window
    {
        public static readonly DependencyProperty FlyoutsProperty =
            DependencyProperty.Register(nameof(Flyouts), typeof(FlyoutsControl), typeof(MetroWindow));

        public FlyoutsControl Flyouts
        {
            get { return (FlyoutsControl)GetValue(FlyoutsProperty); }
            set { SetValue(FlyoutsProperty, value); }
        }

        protected override void OnInitialized(EventArgs e)
        {
            if (Flyouts != null && Flyouts.Parent == null)
            {
                object content = Content;
                Content = null;
                var grid = new Grid();
                grid.Children.Add(content as UIElement ?? new ContentPresenter { Content = content });
                grid.Children.Add(Flyouts);
                Content = grid;
            }
            base.OnInitialized(e);
        }
    }

    /// <summary>Holds the flyouts of a window, stacked over each other.</summary>
    public class FlyoutsControl : ItemsControl
    {
        public FlyoutsControl()
        {
            ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(Grid)));
        }
    }

    /// <summary>A panel with a header that is shown while IsOpen is true.</summary>
    public class Flyout : HeaderedContentControl
    {
        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register(nameof(IsOpen), typeof(bool), typeof(Flyout),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((Flyout)d).Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed));

        public Flyout()
        {
            Visibility = Visibility.Collapsed;
            Background = SystemColors.WindowBrush;
        }

        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }
    }
}

namespace MahApps.Metro.Controls.Dialogs
{
    /// <summary>Dialog settings; the progress dialog takes none.</summary>
    public class MetroDialogSettings
    {
    }

    public static class MetroWindowDialogExtensions
    {
        /// <summary>
        /// Shows a progress dialog over the window (the window is disabled while it is open) and hands back its
        /// controller once it is shown.
        /// </summary>
        public static Task<ProgressDialogController> ShowProgressAsync(this MetroWindow window, string title, string message, bool isCancelable = false, MetroDialogSettings settings = null)
        {
            return window.Dispatcher.InvokeAsync(() => new ProgressDialogController(window, title, message, isCancelable)).Task;
        }
    }

    /// <summary>Controls a shown progress dialog from any thread.</summary>
    public class ProgressDialogController
    {
        private readonly Window _dialog;
        private readonly Button _cancel;
        private volatile bool _canceled;
        private bool _closing;

        internal ProgressDialogController(MetroWindow owner, string title, string message, bool isCancelable)
        {
            _cancel = new Button { Content = Texts.Cancel, MinWidth = 80, Margin = new Thickness(0, 10, 0, 0), HorizontalAlignment = HorizontalAlignment.Right };
            _cancel.Click += (s, e) => { _canceled = true; _cancel.IsEnabled = false; };
            var panel = new StackPanel { Margin = new Thickness(20) };
            panel.Children.Add(new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap });
            panel.Children.Add(new ProgressBar { IsIndeterminate = true, Height = 10, Margin = new Thickness(0, 10, 0, 0) });
            panel.Children.Add(_cancel);
            _dialog = new Window
            {
                Title = title, Content = panel, Owner = owner, Width = 400, SizeToContent = SizeToContent.Height,
                ResizeMode = ResizeMode.NoResize, ShowInTaskbar = false, WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            // Only the controller closes the dialog; the window's close box counts as Cancel.
            _dialog.Closing += (s, e) => { e.Cancel = !_closing; _canceled |= !_closing && _cancel.Visibility == Visibility.Visible; };
            _dialog.Closed += (s, e) => owner.IsEnabled = true;
            SetCancelable(isCancelable);
            owner.IsEnabled = false;
            _dialog.Show();
        }

        public bool IsCanceled
        {
            get { return _canceled; }
        }

        public void SetCancelable(bool value)
        {
            _dialog.Dispatcher.Invoke(() => _cancel.Visibility = value ? Visibility.Visible : Visibility.Collapsed);
        }

        public void SetCancelText(string text)
        {
            _dialog.Dispatcher.Invoke(() => _cancel.Content = text);
        }

        public Task CloseAsync()
        {
            return _dialog.Dispatcher.InvokeAsync(() => { _closing = true; _dialog.Close(); }).Task;
        }
    }
}
