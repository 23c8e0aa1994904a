namespace ant.download.BO.enums
{
    // Values in the order the settings screen lists them; stored in the settings file as numbers.

    public enum ChecksumAlgoEnum
    {
        md5,
        ripemd160,
        sha1,
        sha256,
        sha384,
        sha512
    }

    public enum DefaultAddDownloadMode
    {
        QuickAdd,
        Verify
    }

    public enum DoubleClickActionEnum
    {
        OpenFolder,
        ExecuteFile,
        ShowProperties
    }

    public enum ChecksumFailOptionsEnum
    {
        Ask,
        Nothing,
        Restart
    }

    public enum DownloadExistsActionEnum
    {
        Ask,
        AddNew,
        Execute,
        Restart,
        Cancel
    }
}
