using ListStyle = App.Views.DownloadList.ListStyle;

namespace App.Views
{
    public sealed partial class ModeToggleControl
    {
        /// <summary>Accessors of the mode the event reports.</summary>
        public sealed partial class ModeChangedEventArgs
        {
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
