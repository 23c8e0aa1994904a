/*
 * A two-button switch between the Console and Grid list styles. Clicking the left button chooses
 * Console and clicking the right button chooses Grid, both through the Mode setter. That setter
 * stores the style, dims the inactive button to 0.3 opacity and raises ModeChanged with the new
 * style.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ListStyle = App.Views.DownloadList.ListStyle;

namespace App.Views
{
    public sealed partial class ModeToggleControl : UserControl
    {
        ListStyle mode;
        public ModeToggleControl()
        {
            InitializeComponent();
            // This runs before any handler can subscribe, so it only sets the starting opacities
            // from the default style and raises no event.
            UpdateButtons();
        }

        public event EventHandler<ModeChangedEventArgs> ModeChanged;

        public ListStyle Mode()
        {
            return mode;
        }

        public void Mode(ListStyle v)
        {
            mode = v;
            UpdateButtons();
        }

        void OnRightButtonClick(object sender, RoutedEventArgs e)
        {
            Mode(ListStyle.Grid);
        }

        void OnLeftButtonClick(object sender, RoutedEventArgs e)
        {
            Mode(ListStyle.Console);
        }

        void UpdateButtons()
        {
            // Any other style value leaves both buttons' opacities as they were.
            switch (mode)
            {
                case ListStyle.Console:
                    this.leftButton.Opacity = 1.0;
                    this.rightButton.Opacity = 0.3;
                    break;
                case ListStyle.Grid:
                    this.leftButton.Opacity = 0.3;
                    this.rightButton.Opacity = 1.0;
                    break;
            }
            // This fires on every Mode call, even when the style is unchanged, because the new
            // value is never compared with the old one.
            if (ModeChanged != null)
            {
                ModeChangedEventArgs args = new ModeChangedEventArgs();
                args.Mode(mode);
                ModeChanged(this, args);
            }
        }

        public sealed partial class ModeChangedEventArgs : EventArgs
        {
            ListStyle mode;
            public ModeChangedEventArgs()
            {
            }
        }
    }
}
