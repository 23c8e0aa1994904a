using System.Runtime.InteropServices;
using System.Text;

namespace LoadHelper
{
    /// <summary>
    /// 通过 7-zip 压缩库（SevenZipSharp.dll）解压安装包，进度由 SevenZipSetOwnerWindowEx64 注册的回调报告
    /// </summary>
    public static class Zip7zHelper
    {
        [DllImport("SevenZipSharp.dll", EntryPoint = "SevenZip", CharSet = CharSet.Ansi)]
        static extern int SevenZip(int hWnd, string szCmdLine, StringBuilder szOutput, int dwSize);

        /// <summary>
        /// 安装包路径
        /// </summary>
        public static string ZipFileName = "";

        /// <summary>
        /// 解压目录
        /// </summary>
        public static string ZipDriFile = "";

        /// <summary>
        /// 上次解压的错误信息
        /// </summary>
        public static string Error = "";

        /// <summary>
        /// 解压，返回 0 表示成功
        /// </summary>
        public static int SStart()
        {
            StringBuilder output = new StringBuilder(1024);
            int ret = SevenZip(0, "x -y -o\"" + ZipDriFile + "\" \"" + ZipFileName + "\"", output, output.Capacity);
            Error = ret == 0 ? "" : output.ToString();
            return ret;
        }
    }
}
