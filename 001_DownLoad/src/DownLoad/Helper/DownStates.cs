namespace DownLoad.Helper
{
    /// <summary>
    /// 下载按钮的状态，以按钮提供的操作命名
    /// </summary>
    public enum DownStates
    {
        开始,
        暂停,
        继续,
        禁止
    }
}
