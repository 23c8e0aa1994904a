/*
 * An EventArgs subclass that adds no data; only the event being raised carries meaning.
 */
using System;

namespace lanlevex.api
{
    public class ThemeChangedEventArgs : EventArgs
    {
        public ThemeChangedEventArgs()
        {
            
        }
    }
}
