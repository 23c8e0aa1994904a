using lanlevex;

namespace draveNo
{
    /// <summary>
    /// The add-media screen (toolbar Add media, and media-site links from the clipboard).
    /// </summary>
    public partial class dalreVelWindow
    {
        partial void OpenAddMedia(string url)
        {
            AddMediaWindow window = new AddMediaWindow { Owner = this };
            if (url != null)
                window.SetInitialUrl(url);
            window.Show();
        }
    }
}
