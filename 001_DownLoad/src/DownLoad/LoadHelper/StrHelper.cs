using System;

namespace LoadHelper
{
    public static class StrHelper
    {
        /// <summary>
        /// 字节数转为可读的大小，例如 1536 为 "1.50KB"
        /// </summary>
        public static string CountSize(long Size)
        {
            string[] units = { "B", "KB", "MB", "GB", "TB" };
            double size = Size;
            int i = 0;
            while (size >= 1024 && i < units.Length - 1)
            {
                size /= 1024;
                i++;
            }
            return i == 0 ? Size + "B" : size.ToString("0.00") + units[i];
        }

        /// <summary>
        /// 剩余时间，按当前速度计算；速度为 0 时无法计算
        /// </summary>
        public static string GetDownSurplusTime(long TotalSize, long TotalDownload, long Speed)
        {
            if (Speed <= 0)
            {
                return "剩余时间：--:--:--";
            }
            TimeSpan time = TimeSpan.FromSeconds(Math.Max(0, TotalSize - TotalDownload) / Speed);
            return string.Format("剩余时间：{0:00}:{1:00}:{2:00}", (int)time.TotalHours, time.Minutes, time.Seconds);
        }
    }
}
