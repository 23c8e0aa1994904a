namespace lanlevex.BO {
    /// <summary>
    /// Holds a success flag and an untyped payload for a download response.
    /// </summary>
    public class AntDownloadResponse {
        public bool Success { get; set; }
        public object Data { get; set; }

    }
}
