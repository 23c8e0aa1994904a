using System;

namespace FolderSelect
{
    /// <summary>
    /// A wrapper around an arbitrary window handle (HWND) which provides .NET IWin32Window
    /// interface for an external HWND.
    /// </summary>
    public class WindowWrapper : System.Windows.Forms.IWin32Window
    {
        /// <summary>
        /// The wrapper neither checks nor releases the handle. It only reports it.
        /// </summary>
        private IntPtr _hwnd;

        /// <summary>
        /// Constructor that accepts a window handle
        /// </summary>
        /// <param name="handle">Handle (HWND) to wrap</param>
        public WindowWrapper(IntPtr handle)
        {
            _hwnd = handle;
        }

        /// <summary>
        /// HWND repersented by the current instance
        /// </summary>
        public IntPtr Handle
        {
            get
            {
                return _hwnd;
            }
        }
       
    }
}
