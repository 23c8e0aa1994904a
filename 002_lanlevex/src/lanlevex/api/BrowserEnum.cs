namespace lanlevex.api
{
    /// <summary>
    /// The browsers the program knows. Also named BrowserKind (BrowserInfo) and
    /// Browsers.BrowserKind (settings).
    /// </summary>
    public enum BrowserEnum
    {
        Unknown,
        InternetExplorer,
        Chrome,
        Firefox,
        Opera
    }
}
