using System;
using System.Configuration;
using System.Net;
using System.Text;

namespace DownLoad.Helper.Web
{
    /// <summary>
    /// 控制台服务器的接口，地址取自配置文件 appSettings 的 ServerUrl
    /// </summary>
    public static class Server
    {
        public static string ServerUrl = ConfigurationManager.AppSettings["ServerUrl"] ?? "http://127.0.0.1:8765";

        /// <summary>
        /// 账号的下载器设置和下载链接（DownInfo 的 JSON）
        /// </summary>
        public static string DownInt(string AccountName)
        {
            return Get("/DownInt?account=" + Uri.EscapeDataString(AccountName ?? ""));
        }

        /// <summary>
        /// 一个下载链接的下载数据（DownLoadData 的 JSON）
        /// </summary>
        public static string GetDownLoadData(string AccountName, string ID)
        {
            return Get("/GetDownLoadData?account=" + Uri.EscapeDataString(AccountName ?? "") + "&id=" + Uri.EscapeDataString(ID ?? ""));
        }

        private static string Get(string path)
        {
            using (WebClient client = new WebClient { Encoding = Encoding.UTF8 })
            {
                return client.DownloadString(ServerUrl.TrimEnd('/') + path);
            }
        }
    }
}
