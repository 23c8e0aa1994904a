using System.Collections.Generic;
using DownServer.ServerV8._4.ConsoleHelper;

namespace DownLoad.Helper
{
    /// <summary>
    /// 控制台返回的下载器设置和下载链接
    /// </summary>
    public class DownInfo
    {
        /// <summary>
        /// "ok" 表示成功，否则为错误信息
        /// </summary>
        public string IntState { get; set; }

        public DownSets DownSets { get; set; }

        public List<DownLink> DownInfoList { get; set; } = new List<DownLink>();
    }

    /// <summary>
    /// 下载器设置
    /// </summary>
    public class DownSets
    {
        public string GameName { get; set; }

        public string StartText { get; set; }

        public string Bgm { get; set; }

        public string IndexUrl { get; set; }

        public string QQ { get; set; }
    }
}
