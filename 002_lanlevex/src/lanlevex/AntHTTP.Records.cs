using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace lanlevex
{
    /// <summary>
    /// Members of the response records that AntHTTP fills and the download engine reads.
    /// </summary>
    public sealed partial class AntHTTP
    {
        public enum UriScheme { FTP, HTTP, UNKNOWN }

        public sealed partial class ResponseInfo
        {
            public void SetContentLength(long length) { _contentLength = length; }
            public long GetContentLength() { return _contentLength; }
            public void SetHeaders(Dictionary<String, String> headers) { _headers = headers; }
            public Dictionary<String, String> GetHeaders() { return _headers; }
            public void SetStatusCode(HttpStatusCode code) { _statusCode = code; }
        }

        public sealed partial class DownloadInfo
        {
            public enum ErrorKind { OK, HTTP, CONNECTION_FAILED, UNKNOWN }
            public enum TransferMode { NONE, DIGEST }

            public void SetError(ErrorKind kind) { responseError = kind; success = kind == ErrorKind.OK; }
            public ErrorKind GetError() { return responseError; }
            public void SetHttpStatusCode(HttpStatusCode? code) { httpStatusCode = code; }
            public HttpStatusCode? GetHttpStatusCode() { return httpStatusCode; }
            public void SetFtpStatusCode(FtpStatusCode? code) { ftpStatusCode = code; }
            public void SetErrorMessage(string message) { strErrorMessage = message; }
            public string GetErrorMessage() { return strErrorMessage; }
            public void SetSize(long value) { size = value; }
            public long GetSize() { return size; }
            public void SetServesSegments(bool value) { servesSegments = value; }
            public bool IsServesSegments() { return servesSegments; }
            private bool differentSession, noCache;
            private string statusDescription, fileName;

            public void SetDifferentSession(bool value) { differentSession = value; }
            public void SetStatusDescription(string value) { statusDescription = value; }
            public void SetNoCache(bool value) { noCache = value; }
            public void SetContentType(string value) { contentType = value; }
            public string GetContentType() { return contentType; }
            public void SetTransferMode(TransferMode mode) { transferMode = mode; }
            public void SetFileName(string name) { fileName = name; }
            public string GetFileName() { return fileName; }
            public void SetCookies(List<Cookie> list) { cookies = list; }
            public List<Cookie> GetCookies() { return cookies; }
            public void SetLastModified(DateTime? value) { lastModified = value; }
            public DateTime? GetLastModified() { return lastModified; }
        }
    }
}
