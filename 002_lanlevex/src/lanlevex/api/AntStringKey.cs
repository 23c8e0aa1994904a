namespace lanlevex.api
{
    /// <summary>Keys of the texts TranslationBO holds defaults for.</summary>
    public enum AntStringKey
    {
        Tabs_AllDownloads,
        Tabs_Finished,
        Tabs_Pending
    }
}
