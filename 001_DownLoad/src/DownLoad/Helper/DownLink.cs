namespace DownServer.ServerV8._4.ConsoleHelper
{
    /// <summary>
    /// 控制台里的一个下载链接
    /// </summary>
    public class DownLink
    {
        public string ID { get; set; }

        public string DownName { get; set; }

        /// <summary>
        /// 排序用
        /// </summary>
        public int DownNameAdd { get; set; }
    }
}
