namespace LoadHelper
{
    public static class InsertStr
    {
        /// <summary>
        /// 安装向导欢迎页的文字，ress 会被替换为游戏名称
        /// </summary>
        public static string String1 = "这个向导将指引你完成 ress 的安装过程\r\n\r\n在安装之前，建议先关闭其他所有应用程序。这将允许“安装程序”更新指定的系统文件，而不需要重新启动你的计算机。\r\n\r\n单击[下一步(N)]继续。";
    }
}
