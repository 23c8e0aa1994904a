using System;
using System.Collections.Generic;
using System.Net;

namespace lanlevex
{
    /// <summary>Kind of address AntHTTP.GetScheme reports.</summary>
    public enum UriScheme
    {
        FTP,
        HTTP,
        UNKNOWN
    }

    public sealed partial class AntHTTP
    {
        /// <summary>Status, length and headers of a response (the accessors the reader calls).</summary>
        public sealed partial class ResponseInfo
        {
            public void SetContentLength(long value) { _contentLength = value; }

            public void SetStatusCode(HttpStatusCode value) { _statusCode = value; }

            public void SetHeaders(Dictionary<String, String> value) { _headers = value; }

            public Dictionary<String, String> GetHeaders() { return _headers; }
        }

        /// <summary>What a request learnt about the file, or why it failed (the setters the reader calls).</summary>
        public sealed partial class DownloadInfo
        {
            public enum ErrorKind
            {
                OK,
                HTTP,
                CONNECTION_FAILED,
                UNKNOWN
            }

            public enum TransferMode
            {
                NONE,
                DIGEST
            }

            private bool differentSession;
            private bool noCache;
            private String statusDescription;

            public void SetError(ErrorKind value) { responseError = value; success = value == ErrorKind.OK; }

            public void SetHttpStatusCode(HttpStatusCode? value) { httpStatusCode = value; }

            public void SetFtpStatusCode(FtpStatusCode? value) { ftpStatusCode = value; }

            public void SetErrorMessage(String value) { strErrorMessage = value; }

            public void SetSize(long value) { size = value; }

            public void SetServesSegments(bool value) { servesSegments = value; }

            public void SetDifferentSession(bool value) { differentSession = value; }

            public void SetStatusDescription(String value) { statusDescription = value; }

            public void SetNoCache(bool value) { noCache = value; }

            public void SetContentType(String value) { contentType = value; }

            public void SetTransferMode(TransferMode value) { transferMode = value; }

            /// <summary>The file name from Content-Disposition (kept in the field the reader names "auth").</summary>
            public void SetFileName(String value) { authentication = value; }

            public void SetCookies(List<Cookie> value) { cookies = value; }

            public void SetLastModified(DateTime? value) { lastModified = value; }
        }
    }
}
