using System;
using System.Runtime.InteropServices;
using System.Text;

namespace DownLoad.Helper
{
    /// <summary>
    /// 通过 Windows MCI（winmm mciSendString）播放 MP3
    /// </summary>
    public class ClsMCI
    {
        [DllImport("winmm.dll", EntryPoint = "mciSendString", CharSet = CharSet.Ansi)]
        static extern int mciSendString(string lpstrCommand, StringBuilder lpstrReturnString, int uReturnLength, IntPtr hwndCallback);

        private string fileName;

        /// <summary>
        /// 设置后关闭原来的文件并打开新文件
        /// </summary>
        public string FileName
        {
            get { return fileName; }
            set
            {
                fileName = value;
                mciSendString("close media", null, 0, IntPtr.Zero);
                mciSendString("open \"" + value + "\" type mpegvideo alias media", null, 0, IntPtr.Zero);
            }
        }

        public void Play()
        {
            mciSendString("play media", null, 0, IntPtr.Zero);
        }

        public void Puase()
        {
            mciSendString("pause media", null, 0, IntPtr.Zero);
        }
    }
}
