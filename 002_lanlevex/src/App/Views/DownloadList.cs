namespace App.Views
{
    /// <summary>The download list and its two display styles.</summary>
    public static class DownloadList
    {
        public enum ListStyle
        {
            Console,
            Grid
        }
    }
}
