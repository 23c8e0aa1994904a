using System.Configuration;
using DownLoad.Helper.DownDir;
using XLDownload;

namespace DownLoad.Helper
{
    /// <summary>
    /// 下载器共用的状态
    /// </summary>
    public static class DownHelper
    {
        /// <summary>
        /// 控制台账号，取自配置文件 appSettings 的 AccountName
        /// </summary>
        public static string AccountName = ConfigurationManager.AppSettings["AccountName"];

        public static DownInfo DownInfos { get; set; }

        /// <summary>
        /// 当前下载任务的数据，启动时就已存在（IsNewTask 为 true）
        /// </summary>
        public static DownLoadData LoadData { get; set; } = new DownLoadData();

        public static XL.DownTaskParam Param { get; set; }
    }
}
