using ListStyle = App.Views.DownloadList.ListStyle;

namespace App.Views
{
    public sealed partial class ModeToggleControl
    {
        public sealed partial class ModeChangedEventArgs
        {
            /// <summary>The list style the toggle was set to.</summary>
            public ListStyle Mode()
            {
                return mode;
            }

            public void Mode(ListStyle v)
            {
                mode = v;
            }
        }
    }
}
