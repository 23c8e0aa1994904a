using System.Net;

namespace DownLoad.Helper.Web
{
    public class DownHttp
    {
        /// <summary>
        /// 把 url 下载到本地文件 path
        /// </summary>
        public void Download(string url, string path)
        {
            using (WebClient client = new WebClient())
            {
                client.DownloadFile(url, path);
            }
        }
    }
}
