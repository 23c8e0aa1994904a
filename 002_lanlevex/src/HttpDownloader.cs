/*
 * Sends one HTTP request asynchronously and hands the body to a polling caller in chunks of up to
 * 4096 bytes. StartRequest builds and sends the request; OnResponse stores status and headers in a
 * ResponseInfo, opens the body stream and sets ResponseReady. The caller then calls
 * BeginReadChunk, and once IsReading turns true, ResponseData holds the bytes just read and
 * EndOfStream tells whether the body is finished. Flags and data touched by the callback threads
 * go through _syncRoot; range, credentials and ResponseInfo are plain fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

public sealed partial class HttpDownloader : IDisposable
{
    /// <summary>
    /// A Range header is sent only when both bounds are set; with either one null the whole
    /// resource is requested.
    /// </summary>
    private long? _rangeStart;

    private long? _rangeEnd;

    /// <summary>
    /// A null or empty user name makes StartRequest use the process's default credentials, and the
    /// password is then ignored.
    /// </summary>
    private string _userName;

    private string _password;

    private long _totalBytes;

    private byte[] _responseData;

    private ResponseInfo _responseInfo;

    private bool _responseReady;

    private bool _endOfStream;

    /// <summary>
    /// Set false when a chunk read starts and true once OnRead has stored that chunk's result,
    /// whether the read succeeded or failed.
    /// </summary>
    private bool _reading;

    private HttpWebRequest _request;

    private HttpWebResponse _response;

    private byte[] _buffer;

    private Stream _responseStream;

    private object _syncRoot = new object();

    public HttpDownloader()
    {
        SetRangeStart(null);
        SetRangeEnd(null);
    }

    public long? GetRangeStart()
    {
        return _rangeStart;
    }

    public void SetRangeStart(long? value)
    {
        _rangeStart = value;
    }

    public long? GetRangeEnd()
    {
        return _rangeEnd;
    }

    public void SetRangeEnd(long? value)
    {
        _rangeEnd = value;
    }

    public string GetUserName()
    {
        return _userName;
    }

    public void SetUserName(string value)
    {
        _userName = value;
    }

    public string GetPassword()
    {
        return _password;
    }

    public void SetPassword(string value)
    {
        _password = value;
    }

    public long GetTotalBytes()
    {
        lock (_syncRoot)
        {
            return _totalBytes;
        }
    }

    public void SetTotalBytes(long value)
    {
        lock (_syncRoot)
        {
            _totalBytes = value;
        }
    }

    public byte[] GetResponseData()
    {
        lock (_syncRoot)
        {
            return _responseData;
        }
    }

    public void SetResponseData(byte[] value)
    {
        lock (_syncRoot)
        {
            _responseData = value;
        }
    }

    public ResponseInfo GetResponseInfo()
    {
        return _responseInfo;
    }

    public void SetResponseInfo(ResponseInfo value)
    {
        _responseInfo = value;
    }

    public bool IsResponseReady()
    {
        lock (_syncRoot)
        {
            return _responseReady;
        }
    }

    public void SetResponseReady(bool value)
    {
        lock (_syncRoot)
        {
            _responseReady = value;
        }
    }

    public bool IsEndOfStream()
    {
        lock (_syncRoot)
        {
            return _endOfStream;
        }
    }

    public void SetEndOfStream(bool value)
    {
        lock (_syncRoot)
        {
            _endOfStream = value;
        }
    }

    public bool IsReading()
    {
        lock (_syncRoot)
        {
            return _reading;
        }
    }

    public void SetReading(bool value)
    {
        lock (_syncRoot)
        {
            _reading = value;
        }
    }

    public void StartRequest(string url)
    {
        // Cleared first so an end flag left from an earlier request does not end the new one
        // before it starts.
        SetEndOfStream(false);

        _request = WebRequest.Create(url) as HttpWebRequest;
        _request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;

        if (string.IsNullOrEmpty(GetUserName()))
            _request.Credentials = CredentialCache.DefaultCredentials;
        else
            _request.Credentials = new NetworkCredential(GetUserName(), GetPassword());

        // AddRange bounds are inclusive: start 0 and end 1023 requests the first 1024 bytes.
        if (GetRangeStart().HasValue && GetRangeEnd().HasValue)
            _request.AddRange(GetRangeStart().Value, GetRangeEnd().Value);

        // Returns at once; OnResponse runs on another thread when the response headers arrive or
        // the request fails.
        _request.BeginGetResponse(new AsyncCallback(OnResponse), _request);
    }

    /// <summary>
    /// A failure also sets ResponseReady, with EndOfStream, so the poller stops waiting. An error
    /// status keeps its ResponseInfo; with no answer at all, ResponseInfo stays null.
    /// </summary>
    private void OnResponse(IAsyncResult result)
    {
        try
        {
            HttpWebRequest request = result.AsyncState as HttpWebRequest;
            _response = request.EndGetResponse(result) as HttpWebResponse;
            SetResponseInfo(BuildResponseInfo(_response));
            _responseStream = _response.GetResponseStream();
            SetResponseReady(true);
        }
        catch (WebException ex)
        {
            Console.WriteLine(ex.ToString());
            // A server error status arrives as a WebException carrying the response; its status
            // and headers are kept, and the response is closed because no body will be read from
            // it.
            if (ex.Response is HttpWebResponse)
                SetResponseInfo(BuildResponseInfo((HttpWebResponse)ex.Response));
            if (ex.Response != null)
                ex.Response.Close();
            SetEndOfStream(true);
            SetResponseReady(true);
        }
        catch (Exception)
        {
            SetEndOfStream(true);
            SetResponseReady(true);
        }
    }

    private ResponseInfo BuildResponseInfo(HttpWebResponse response)
    {
        ResponseInfo info = new ResponseInfo();
        info.SetContentLength(response.ContentLength);
        info.SetStatusCode(response.StatusCode);
        info.SetHeaders(new Dictionary<string, string>());

        // Only the first value seen for each header name is stored, because of the ContainsKey
        // check; later values for that name are dropped.
        for (int i = 0; i < response.Headers.Count; i++)
        {
            string key = response.Headers.GetKey(i);
            foreach (string value in response.Headers.GetValues(i))
            {
                if (!info.GetHeaders().ContainsKey(key))
                    info.GetHeaders().Add(key, value);
            }
        }

        return info;
    }

    private void OnRead(IAsyncResult result)
    {
        try
        {
            // The lock makes the flags and data change together, so a poller never sees Reading
            // true alongside the previous chunk's data. Monitor locks are reentrant, so the
            // setters taking _syncRoot again do not block.
            lock (_syncRoot)
            {
                SetReading(true);

                int bytesRead = _responseStream.EndRead(result);
                // A zero-byte read marks the end of the body; ResponseData is then an empty array
                // and nothing is copied. Example: a 10000-byte body read in full chunks gives
                // 4096, 4096 and 1808 bytes, then an empty chunk with EndOfStream set.
                SetEndOfStream(bytesRead == 0);
                SetResponseData(new byte[bytesRead]);

                if (!IsEndOfStream())
                    Array.Copy(_buffer, GetResponseData(), bytesRead);
            }
        }
        catch (Exception)
        {
            lock (_syncRoot)
            {
                SetResponseData(new byte[0]);
                SetEndOfStream(true);
                // Reading is set true on failure too, so a waiting poller still wakes and finds
                // EndOfStream with empty data.
                SetReading(true);
            }
        }
    }

    public void BeginReadChunk()
    {
        try
        {
            // Cleared before the read begins so the poller can tell when this chunk's OnRead has
            // run. If BeginRead throws, the exception is discarded and Reading stays false.
            SetReading(false);
            // A fresh buffer per chunk; OnRead copies out only the bytes actually read into a new
            // ResponseData array.
            _buffer = new byte[4096];
            _responseStream.BeginRead(_buffer, 0, _buffer.Length, new AsyncCallback(OnRead), _responseStream);
        }
        catch (Exception)
        {
        }
    }

    public void Dispose()
    {
        try
        {
            // The response is closed before its stream is disposed, and any exception during this
            // cleanup is discarded.
            if (_response != null)
                _response.Close();
            _response = null;

            if (_responseStream != null)
                _responseStream.Dispose();
            _responseStream = null;
        }
        catch (Exception)
        {
        }
    }

    public sealed partial class RequestState
    {
        private bool _isComplete;

        private long _bytesReceived;

        private string _url;

        private RequestStage _stage;

        private bool _isCancelled;

        private HttpStatusCode? _statusCode;

        private bool _hasError;

        private string _errorText;

        public RequestState()
        {
        }
    }

    public sealed partial class ResponseInfo
    {
        /// <summary>
        /// One entry per header name, filled by BuildResponseInfo.
        /// </summary>
        private Dictionary<string, string> _headers;

        private HttpStatusCode _statusCode;

        private long _contentLength;

        public ResponseInfo()
        {
        }
    }
}
