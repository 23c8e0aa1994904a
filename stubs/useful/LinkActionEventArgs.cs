// Stand-in for the outside control library useful.Controls (watermark text box), which is not to be had. The program
// uses one type of it: the event data of the text box's link action, handled by the add-media window (no members read).
using System;

namespace useful.Controls.TextBoxWithWatermark
{
    public class LinkActionEventArgs : EventArgs
    {
    }
}
