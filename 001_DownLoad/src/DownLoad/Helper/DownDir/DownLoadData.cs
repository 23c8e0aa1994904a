using System;

namespace DownLoad.Helper.DownDir
{
    /// <summary>
    /// 一个下载任务的数据：控制台返回的部分和本地的部分
    /// </summary>
    public class DownLoadData
    {
        /// <summary>
        /// "ok" 表示成功，否则为错误信息
        /// </summary>
        public string State { get; set; }

        public string DownLoadUrl { get; set; }

        public string FileName { get; set; }

        public string ShopUrl { get; set; }

        /// <summary>
        /// "是" 表示下载完毕后安装
        /// </summary>
        public string Install { get; set; }

        /// <summary>
        /// 1 为安装向导，其他为自动解压
        /// </summary>
        public int InstallType { get; set; }

        /// <summary>
        /// 游戏程序相对安装目录的路径
        /// </summary>
        public string Lnk { get; set; }

        /// <summary>
        /// 桌面快捷方式名称
        /// </summary>
        public string LnkName { get; set; }

        public string LoadCookie { get; set; }

        public string SavePath { get; set; }

        public IntPtr Task { get; set; }

        public bool IsNewTask { get; set; } = true;
    }
}
