using System;
using System.Windows.Forms;
using System.Threading;
using System.Runtime.InteropServices;

/// <summary>
/// Static entry point for clipboard change events. Handlers run on the watcher's own STA thread,
/// not the UI thread. They get the first format found and its data.
/// </summary>
public static class ClipboardMonitor
{
    public delegate void ClipboardChangedHandler(ClipboardFormat format, object data);
    private static ClipboardChangedHandler instance;

    public static void AddClipboardChanged(ClipboardChangedHandler value)
    {
        ClipboardChangedHandler original;
        ClipboardChangedHandler current = instance;
        do
        {
            original = current;
            // Combining builds a new delegate, so the loop retries until no other thread has
            // swapped the list since it was read; concurrent adds are not lost.
            ClipboardChangedHandler modified = original + value;
            current = Interlocked.CompareExchange(ref instance, modified, original);
        } while (current != original);
    }

    public static void RemoveClipboardChanged(ClipboardChangedHandler value)
    {
        ClipboardChangedHandler original;
        ClipboardChangedHandler current = instance;
        do
        {
            original = current;
            // Removing a handler that is not subscribed leaves the list as is; removing the last
            // one leaves null.
            ClipboardChangedHandler modified = original - value;
            current = Interlocked.CompareExchange(ref instance, modified, original);
        } while (current != original);
    }
    /// <summary>
    /// 启动监控
    /// </summary>
    public static void StartMonitoring()
    {
        ClipboardWatcher.StartWatcherThread();
        ClipboardWatcher.AddCallback(delegate(ClipboardFormat format, object data)
        {
            // With no subscribers the change is dropped.
            if (instance != null)
            {
                instance(format, data);
            }
        });
    }
    /// <summary>
    /// 停止监控
    /// </summary>
    public static void StopMonitoring()
    {
        // Subscribers are cleared before the window leaves the viewer chain.
        instance = null;
        ClipboardWatcher.StopWatcher();
    }
    private sealed class ClipboardWatcher : Form
    {
        #region Api
        [DllImport("User32.dll", CharSet = CharSet.Auto, EntryPoint = "SetClipboardViewer")]
        public static extern IntPtr SetClipboardViewer(IntPtr hWndNewViewer);

        [DllImport("User32.dll", CharSet = CharSet.Auto, EntryPoint = "ChangeClipboardChain")]
        public static extern bool ChangeClipboardChain(IntPtr hWnd, IntPtr hWndNext);

        [DllImport("User32.dll", CharSet = CharSet.Auto, EntryPoint = "SendMessage")]
        public static extern int SendMessage(IntPtr hWnd, int nMsg, IntPtr wParam, IntPtr lParam);

        public delegate void ClipboardWatcherCallback(ClipboardFormat format, object data);
        #endregion

        private static readonly string[] formatNames = Enum.GetNames(typeof(ClipboardFormat));
        private static ClipboardWatcher Instance = null;
        private static IntPtr NextClipHandle;
        private static ClipboardWatcherCallback instance;
        /// <summary>
        /// 开始监控
        /// </summary>
        public static void StartWatcherThread()
        {
            if (Instance != null)
            {
                return;
            }
            // Application.Run gives the hidden form its own message loop, and Clipboard access
            // needs an STA thread.
            Thread apartmentStateThread = new Thread(delegate(object parameter)
            {
                Application.Run(new ClipboardWatcher());
            });
            apartmentStateThread.SetApartmentState(ApartmentState.STA);
            apartmentStateThread.IsBackground = true;
            apartmentStateThread.Start();
        }

        public static void AddCallback(ClipboardWatcherCallback handle)
        {
            ClipboardWatcherCallback original;
            ClipboardWatcherCallback current = instance;
            do
            {
                original = current;
                ClipboardWatcherCallback modified = original + handle;
                current = Interlocked.CompareExchange(ref instance, modified, original);
            } while (current != original);
        }

        public static void RemoveCallback(ClipboardWatcherCallback handle)
        {
            ClipboardWatcherCallback original;
            ClipboardWatcherCallback current = instance;
            do
            {
                original = current;
                ClipboardWatcherCallback modified = original - handle;
                current = Interlocked.CompareExchange(ref instance, modified, original);
            } while (current != original);
        }
        /// <summary>
        /// 结束监控
        /// </summary>
        public static void StopWatcher()
        {
            // Both calls are marshalled onto the watcher thread. Unlinking comes first so the
            // chain stays intact; Close then ends Application.Run.
            Instance.Invoke((MethodInvoker)delegate
            {
                ChangeClipboardChain(Instance.Handle, NextClipHandle);
            });
            Instance.Invoke((MethodInvoker)Instance.Close);
            Instance.Dispose();
            Instance = null;
        }

        public ClipboardWatcher()
            : base()
        {

        }
        /// <summary>
        /// Application.Run would show the form; instead the handle is created, registered as a
        /// viewer, and the form kept hidden.
        /// </summary>
        protected override void SetVisibleCore(bool value)
        {
            CreateHandle();
            ClipboardWatcher.Instance = this; //获取对象实例
            // The returned handle is the next viewer, which must get every forwarded message.
            NextClipHandle = ClipboardWatcher.SetClipboardViewer(ClipboardWatcher.Instance.Handle); //设置本窗口为粘贴板查看器的下一个窗口

            base.SetVisibleCore(false);
        }

        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                case 0x0308: //WM_DRAWCLIPBOARD

                    DoClipboardChange();
                    // Forwarding keeps the later viewers in the chain notified.
                    SendMessage(ClipboardWatcher.NextClipHandle, m.Msg, m.WParam, m.LParam);
                    return;
                case 0x030D: //WM_CHANGECBCHAIN
                    // wParam is the window leaving the chain and lParam its successor; if it is
                    // our next viewer we relink to the successor, otherwise we pass it on.
                    if (m.WParam == NextClipHandle)
                    {
                        NextClipHandle = m.LParam;
                    }
                    else
                    {
                        SendMessage(NextClipHandle, m.Msg, m.WParam, m.LParam);
                    }
                    return;
            }

            base.WndProc(ref m);
        }

        private void DoClipboardChange()
        {
            var dataObj = GetCurrentClipboard();
            if (dataObj == null)
            {
                return;
            }

            ClipboardFormat? format = null;

            // Enum declaration order sets the priority: the first present format wins.
            foreach (var name in formatNames)
            {
                if (dataObj.GetDataPresent(name))
                {
                    format = (ClipboardFormat)Enum.Parse(typeof(ClipboardFormat), name);

                    break;
                }
            }

            var data = dataObj.GetData(format.ToString());
            if (data == null || format == null)
            {
                return;
            }

            if (instance != null)
            {
                instance((ClipboardFormat)format, data);
            }
        }

        private static IDataObject GetCurrentClipboard()
        {
            const int MaxAttemps = 3;

            // Another process may hold the clipboard open and make GetDataObject throw; three
            // tries 10 ms apart, about 30 ms, then null and the change is ignored.
            for (var i = 0; i < MaxAttemps; i++)
            {
                try
                {
                    var data = Clipboard.GetDataObject();
                    return data;
                }
                catch (Exception)
                {
                    Thread.Sleep(10);

                    continue;
                }
            }
            return null;
        }
    }
}
