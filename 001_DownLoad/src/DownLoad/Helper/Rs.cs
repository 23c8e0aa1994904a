using System.Drawing;
using System.Resources;

namespace DownLoad.Helper
{
    /// <summary>
    /// 下载按钮各状态的图片：_1 正常，_2 悬停，_3 按下
    /// </summary>
    public static class Rs
    {
        public static Image DownStart_1, DownStart_2, DownStart_3;
        public static Image DownSuspend_1, DownSuspend_2, DownSuspend_3;
        public static Image DownContinue_1, DownContinue_2, DownContinue_3;
        public static Image DownProhibit;

        /// <summary>
        /// 载入图片
        /// </summary>
        public static void Int()
        {
            ResourceManager rm = new ResourceManager("DownLoad.Helper.Rs", typeof(Rs).Assembly);
            DownStart_1 = (Image)rm.GetObject("DownStart_1");
            DownStart_2 = (Image)rm.GetObject("DownStart_2");
            DownStart_3 = (Image)rm.GetObject("DownStart_3");
            DownSuspend_1 = (Image)rm.GetObject("DownSuspend_1");
            DownSuspend_2 = (Image)rm.GetObject("DownSuspend_2");
            DownSuspend_3 = (Image)rm.GetObject("DownSuspend_3");
            DownContinue_1 = (Image)rm.GetObject("DownContinue_1");
            DownContinue_2 = (Image)rm.GetObject("DownContinue_2");
            DownContinue_3 = (Image)rm.GetObject("DownContinue_3");
            DownProhibit = (Image)rm.GetObject("DownProhibit");
        }
    }
}
