using System.Windows;
using MahApps.Metro.Controls;

namespace lanlevex
{
    /// <summary>Finding the window a control sits in, and bringing a window to the front.</summary>
    public static class WindowExtensions
    {
        public static Window GetParentWindow(this DependencyObject element)
        {
            return Window.GetWindow(element);
        }

        public static MetroWindow GetParentMetroWindow(this DependencyObject element)
        {
            return Window.GetWindow(element) as MetroWindow;
        }

        /// <summary>Shows the window, restores it when minimized and gives it the focus.</summary>
        public static void ActivateWindow(this Window window)
        {
            if (!window.IsVisible)
                window.Show();
            if (window.WindowState == WindowState.Minimized)
                window.WindowState = WindowState.Normal;
            window.Activate();
            window.Focus();
        }
    }
}
