/*
 * Runs one HTTP or FTP download through WebRequest, with the response and each read completing on
 * callbacks. The caller sets options such as range, method, credentials, headers and referer, then
 * calls StartDownload. StartDownload builds the request, applies the proxy and starts an
 * asynchronous response. OnRespCallback fills ResponseInfo and DownloadInfo, opens the response
 * stream and then raises the response-received flag. After that, each BeginReading call reads at
 * most 4096 bytes; ReadCallback publishes them through GetData, updates the byte count and
 * end-of-stream flag, and signals the caller's AutoResetEvent. State shared with the callback
 * threads is guarded by lockOb, and rate samples by rateLock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Text.RegularExpressions;
using ant.download.api;

namespace lanlevex
{
    public sealed partial class AntHTTP : IDisposable
    {
        public sealed partial class ResponseInfo
        {
            /// <summary>
            /// Filled by GetKeyValues, which keeps only the first value seen for each header name.
            /// </summary>
            private Dictionary<String, String> _headers;
            /// <summary>
            /// HttpStatusCode.OK is stored for any response that is not an HttpWebResponse,
            /// including FTP.
            /// </summary>
            private HttpStatusCode _statusCode;
            /// <summary>
            /// Copied as-is from WebResponse.ContentLength.
            /// </summary>
            private long _contentLength;
        }

        public sealed partial class DownloadInfo
        {
            private bool success;
            private long size;
            private string contentType;
            private ErrorKind responseError;
            /// <summary>
            /// In the shown code this is the IsChunked result for HTTP responses and always true
            /// for FTP responses.
            /// </summary>
            private bool servesSegments;
            private HttpStatusCode? httpStatusCode;
            private FtpStatusCode? ftpStatusCode;
            private bool chunked;
            private String sessionId;
            private String strErrorMessage;
            /// <summary>
            /// For HTTP responses BreakdownResponse first takes the Set-Cookie header value, then
            /// replaces it with the absolute response URI whenever ResponseUri is present.
            /// </summary>
            private String location;
            private DateTime? lastModified;
            private List<Cookie> cookies;
            private String retryAfter;
            private TransferMode transferMode;
            private String authentication;

            public String Location
            {
                get
                {
                    return location;
                }
                set
                {
                    location = value;
                }
            }
        }

        /// <summary>
        /// Inclusive bounds, where null means unset. HTTP sends a Range header only when both are
        /// set. FTP uses only the start, as the content offset. ReadCallback uses the end to cap
        /// the bytes it counts.
        /// </summary>
        private long? _rangeStart;
        private long? _rangeEnd;
        private string _username = null;
        private string _password = null;
        private string _method = null;
        private string _referer;
        private string _userAgent;
        private bool _autoReferer;
        /// <summary>
        /// Reset to 0 by StartDownload. It grows by each read's byte count after any range capping.
        /// </summary>
        private long _sizeDownloaded;
        /// <summary>
        /// Holds only the latest chunk. Each ReadCallback replaces it with a new array, so a
        /// consumer must copy it before the next read completes.
        /// </summary>
        private byte[] _byteResult;
        private DownloadInfo _info;
        private ResponseInfo _responseInfo;
        private Dictionary<string, string> _requestHeaders = new Dictionary<string, string>();
        /// <summary>
        /// Set to true both on success and after a WebException, so callers polling it must also
        /// check IsCancelled and Info.
        /// </summary>
        private bool _responseReceived;
        private bool _endOfStream = false;
        private bool _reading = false;
        /// <summary>
        /// Read and written without lockOb, unlike the other flags.
        /// </summary>
        private bool _cancelled;
        private WebRequest _req;
        private WebResponse _resp;
        /// <summary>
        /// Reallocated by every BeginReading call; ReadCallback copies from whichever array is
        /// current.
        /// </summary>
        private byte[] buffer;
        private Stream getStream;
        private string _id = Guid.NewGuid().ToString();
        private object lockOb = new object();
        /// <summary>
        /// Caller-owned and may be null. When set, it is signalled after every completed or failed
        /// read, but not when ReadCallback finds the stream already cleared.
        /// </summary>
        private System.Threading.AutoResetEvent FinishEvt;
        /// <summary>
        /// Holds at most five bytes-per-second samples; RecordProgress drops the oldest one first.
        /// </summary>
        protected List<double> rateSamples = new List<double>();
        protected object rateLock = new object();
        protected DateTime sampleStart = DateTime.UtcNow;
        protected long bytesSinceSample;
        /// <summary>
        /// One container for the lifetime of the instance. Cookies set by responses, or loaded from
        /// a Cookie request header, carry over to later StartDownload calls on the same object.
        /// </summary>
        private CookieContainer _formsAuthContainer = new CookieContainer();

        /// <summary>
        /// Clears range and method and turns on the automatic referer; user name and password are
        /// already null from their initializers.
        /// </summary>
        public AntHTTP()
        {
            SetRangeStart(null);
            SetRangeEnd(null);
            SetMethod(null);
            SetAutoReferer(true);
        }

        public long? GetRangeStart()
        {
            return _rangeStart;
        }

        public void SetRangeStart(long? start)
        {
            _rangeStart = start;
        }

        public long? GetRangeEnd()
        {
            return _rangeEnd;
        }

        public void SetRangeEnd(long? end)
        {
            _rangeEnd = end;
        }

        /// <summary>
        /// Range length counting both ends: start 100 and end 199 give 100. It is null when either
        /// end is unset. Start 5 with end 4 gives 0.
        /// </summary>
        public long? GetRangeLength()
        {
            if (GetRangeStart() == null || GetRangeEnd() == null) return null;

            return GetRangeEnd() - GetRangeStart() + 1;
        }

        public string GetUserName()
        {
            return _username;
        }

        public void SetUserName(string username)
        {
            _username = username;
        }

        public string GetPassword()
        {
            return _password;
        }

        public void SetPassword(string pass)
        {
            _password = pass;
        }

        public string GetMethod()
        {
            return _method;
        }

        public void SetMethod(string method)
        {
            _method = method;
        }

        public string GetReferer()
        {
            return _referer;
        }

        public void SetReferer(string referer)
        {
            _referer = referer;
        }

        public string GetUserAgent()
        {
            return _userAgent;
        }

        public void SetUserAgent(string agent)
        {
            _userAgent = agent;
        }

        public bool IsAutoReferer()
        {
            return _autoReferer;
        }

        public void SetAutoReferer(bool refer)
        {
            _autoReferer = refer;
        }

        /// <summary>
        /// lockOb is a Monitor lock, which is reentrant, so ReadCallback can call these accessors
        /// while it already holds the same lock.
        /// </summary>
        public long GetBytesDownloaded()
        {
            lock (lockOb)
            {
                return _sizeDownloaded;
            }
        }

        public void SetBytesDownloaded(long size)
        {
            lock (lockOb)
            {
                _sizeDownloaded = size;
            }
        }

        public byte[] GetData()
        {
            lock (lockOb)
            {
                return _byteResult;
            }
        }

        public void SetData(byte[] data)
        {
            lock (lockOb)
            {
                _byteResult = data;
            }
        }

        public DownloadInfo Info
        {
            get
            {
                lock (lockOb)
                {
                    return _info;
                }
            }
            set
            {
                lock (lockOb)
                {
                    _info = value;
                }
            }
        }

        /// <summary>
        /// Not guarded by lockOb. OnRespCallback writes it before setting the response-received
        /// flag.
        /// </summary>
        public ResponseInfo GetResponseInfo()
        {
            return _responseInfo;
        }

        public void SetResponseInfo(ResponseInfo profile)
        {
            _responseInfo = profile;
        }

        public bool IsResponseReceived()
        {
            lock (lockOb)
            {
                return _responseReceived;
            }
        }

        public void SetResponseReceived(bool received)
        {
            lock (lockOb)
            {
                _responseReceived = received;
            }
        }

        public bool IsEndOfStream()
        {
            lock (lockOb)
            {
                return _endOfStream;
            }
        }

        public void SetEndOfStream(bool end)
        {
            lock (lockOb)
            {
                _endOfStream = end;
            }
        }

        public bool IsReading()
        {
            lock (lockOb)
            {
                return _reading;
            }
        }

        public void SetReading(bool reading)
        {
            lock (lockOb)
            {
                _reading = reading;
            }
        }

        public void AddHeader(string key, string value)
        {
            // HttpRequestHeader.UserAgent.ToString() is "UserAgent", without a hyphen. Only that
            // exact key takes this branch, and it stores the value through SetUserAgent.
            if (key == HttpRequestHeader.UserAgent.ToString())
            {
                SetUserAgent(value);
                return;
            }

            // A later value for the same key replaces an earlier one. Keys are compared
            // case-sensitively by the dictionary's default comparer.
            if (_requestHeaders.ContainsKey(key))
            {
                _requestHeaders[key] = value;
            }
            else
            {
                _requestHeaders.Add(key, value);
            }
        }

        /// <summary>
        /// Sets up and starts one request without blocking; completion arrives in OnRespCallback on
        /// another thread. Only the end-of-stream flag and the byte count are reset here, so the
        /// response-received and cancelled flags keep whatever values earlier calls left.
        /// </summary>
        public void StartDownload(string url)
        {
            SetEndOfStream(false);

            // WebRequest.Create picks the request type from the URL scheme. A type that is neither
            // HTTP nor FTP skips both branches and only receives the proxy step.
            _req = WebRequest.Create(url);

            if (_req is HttpWebRequest)
            {
                var httpReq = _req as HttpWebRequest;
                httpReq.UserAgent = GetUserAgent();
                httpReq.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                httpReq.CookieContainer = _formsAuthContainer;
                httpReq.Method = GetMethod() != null ? GetMethod() : WebRequestMethods.Http.Get;
                // The ServicePoint is shared by every request to the same host, so this limit
                // applies beyond this single request.
                httpReq.ServicePoint.ConnectionLimit = 20;

                if (GetReferer() != null && GetReferer().Length > 0)
                {
                    httpReq.Referer = GetReferer();
                }
                else if (IsAutoReferer())
                {
                    // Any exception while building the automatic referer is swallowed, and the
                    // request is sent without a Referer header.
                    try
                    {
                        Uri uri = null;

                        if (Uri.TryCreate(url, UriKind.Absolute, out uri))
                        {
                            if (uri.PathAndQuery != "/")
                            {
                                httpReq.Referer = string.Format("{0}://{1}", uri.Scheme, uri.Authority);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        
                    }
                }

                // A Range header is sent only when both ends are set and start is not above end.
                // AddRange is inclusive: 0..999 requests 1000 bytes, matching GetRangeLength. A
                // one-byte range with start equal to end requests that single byte.
                if (GetRangeStart() != null && GetRangeEnd() != null)
                {
                    if (GetRangeStart() <= GetRangeEnd())
                    {
                        httpReq.AddRange((long)GetRangeStart(), (long)GetRangeEnd());
                    }
                }

                PRINT(string.Format("Sending {0}", url));
                var cookieCon = _formsAuthContainer.List();

                foreach (Cookie c in cookieCon)
                {
                    PRINT(string.Format("Cookie {0} : {1} : {2}", c.Name, c.Value, c.Domain));
                }

                // For an HttpWebRequest, WebHeaderCollection rejects restricted names such as
                // Range or Content-Length with an ArgumentException. That exception leaves
                // StartDownload uncaught, so such values must go through the dedicated setters.
                foreach (var item in _requestHeaders)
                {
                    _req.Headers.Add(item.Key, item.Value);
                }

                // A raw "Cookie" header is also loaded into the container for the URL's host. It
                // is then sent through the container as well, and it appears in the cookies
                // BreakdownResponse collects.
                if (_requestHeaders.ContainsKey(HttpRequestHeader.Cookie.ToString()))
                {
                    Uri uri = null;

                    if (Uri.TryCreate(url, UriKind.Absolute, out uri))
                    {
                        _formsAuthContainer.SetFromHeader(_requestHeaders[HttpRequestHeader.Cookie.ToString()], uri.Host);
                    }
                }

                // With no user name, the process's default credentials are used. With one, a
                // NetworkCredential is set and a Basic Authorization header is added so the
                // credentials go out on the first request.
                if (GetUserName() == null || GetUserName().Length == 0)
                {
                    _req.Credentials = CredentialCache.DefaultCredentials;
                }
                else
                {
                    _req.Credentials = new NetworkCredential(GetUserName(), GetPassword());
                    AddBasicAuthHeader(_req, GetUserName(), GetPassword());
                }
            }
            else if (_req is FtpWebRequest)
            {
                var ftpReq = _req as FtpWebRequest;
                ftpReq.Method = GetMethod() != null ? GetMethod() : WebRequestMethods.Ftp.DownloadFile;

                // Only the start offset reaches the FTP server. A range end for FTP is enforced
                // solely by ReadCallback's capping.
                if (GetRangeStart() != null)
                {
                    ftpReq.ContentOffset = (long)GetRangeStart();
                }

                ftpReq.UsePassive = true;

                // With no user name, no credentials are assigned, so FtpWebRequest falls back to
                // its anonymous logon.
                if (GetUserName() != null && GetUserName().Length != 0)
                {
                    _req.Credentials = new NetworkCredential(GetUserName(), GetPassword());
                }
            }

            // Runs after both protocol branches, so the proxy choice from settings is the last
            // word on the request's proxy.
            PrepareRequest(url, ref _req);

            SetBytesDownloaded(0);
            // The request itself is passed as state, so the callback ends the response on this
            // exact request object.
            _req.BeginGetResponse(OnRespCallback, _req);
        }

        /// <summary>
        /// The body is empty, so every PRINT call in the class produces no output.
        /// </summary>
        private void PRINT(string log)
        {
        }

        /// <summary>
        /// On success it fills ResponseInfo and Info and opens the stream before setting the
        /// response-received flag, so a poller that sees the flag finds them ready. A WebException
        /// yields an error DownloadInfo, sets cancelled and sets the flag. Any other exception
        /// leaves both flags unchanged.
        /// </summary>
        private void OnRespCallback(IAsyncResult ar)
        {
            try
            {
                _resp = (ar.AsyncState as WebRequest).EndGetResponse(ar);

                SetResponseInfo(GetKeyValues(_resp));
                // Writes every response header to the console.
                showResponse(_resp);
                Info = BreakdownResponse(_resp);
                PRINT(string.Format("Response URI : {0}", _resp.ResponseUri.AbsoluteUri));

                getStream = _resp.GetResponseStream();

                foreach (var key in _resp.Headers)
                {
                    PRINT(string.Format(" H: {0}, V: {1}", key, _resp.Headers[key.ToString()]));
                }

                SetResponseReceived(true);
            }
            catch (WebException we)
            {
                HttpStatusCode? httpStatusCode = null;
                FtpStatusCode? ftpStatusCode = null;
                // The kind stays CONNECTION_FAILED unless an HttpWebResponse came back, which
                // switches it to HTTP. An FTP error response only records its status code.
                var prot = DownloadInfo.ErrorKind.CONNECTION_FAILED;

                if (we.Response is HttpWebResponse)
                {
                    var resp = we.Response as HttpWebResponse;

                    if (resp != null)
                    {
                        httpStatusCode = resp.StatusCode;
                        prot = DownloadInfo.ErrorKind.HTTP;
                    }
                }
                else if (we.Response is FtpWebResponse)
                {
                    var ftpResp = we.Response as FtpWebResponse;
                    ftpStatusCode = ftpResp.StatusCode;
                }

                // Closing the error response releases its connection; only its status code is
                // kept.
                if (we.Response != null) we.Response.Close();

                var inf = new DownloadInfo();
                inf.SetError(prot);
                inf.SetHttpStatusCode(httpStatusCode);
                inf.SetFtpStatusCode(ftpStatusCode);
                inf.SetErrorMessage(we.Message);
                Info = inf;
                SetCancelled(true);
                SetResponseReceived(true);
            }
            catch (Exception ex)
            {
                PRINT("OnRespCallback()" + ex.Message);
            }
        }

        /// <summary>
        /// Repeated header names and multi-valued headers keep only their first value; for example,
        /// with two Set-Cookie values only the first is stored.
        /// </summary>
        private static ResponseInfo GetKeyValues(WebResponse resp)
        {
            ResponseInfo httpProfile = new ResponseInfo();
            httpProfile.SetContentLength(resp.ContentLength);
            httpProfile.SetHeaders(new Dictionary<String, String>());
            var hProfile = httpProfile;

            if (resp is HttpWebResponse)
            {
                var response = resp as HttpWebResponse;
                hProfile.SetStatusCode(response.StatusCode);
            }
            else
            {
                hProfile.SetStatusCode(HttpStatusCode.OK);
            }

            for (var i = 0; i < resp.Headers.Count; i++)
            {
                var k = resp.Headers.GetKey(i);

                foreach (var t in resp.Headers.GetValues(i))
                {
                    if (!hProfile.GetHeaders().ContainsKey(k))
                    {
                        hProfile.GetHeaders().Add(k, t);
                    }
                }
            }

            return hProfile;
        }

        /// <summary>
        /// Runs on the I/O completion thread under lockOb. If the read would pass the range length,
        /// it is cut short. Example: range 0..999 gives length 1000; with 996 already counted and
        /// 100 read, only 4 are kept and end-of-stream is forced. A zero-byte read sets
        /// end-of-stream and publishes an empty array.
        /// </summary>
        private void ReadCallback(IAsyncResult ar)
        {
            try
            {
                lock (lockOb)
                {
                    // The reading flag is false while a read is pending and true once its callback
                    // has run; BeginReading clears it.
                    SetReading(true);

                    // Returns before EndRead once Dispose has cleared the stream, leaving data,
                    // counters and the event untouched.
                    if (getStream == null) return;

                    int bytesRead = getStream.EndRead(ar);

                    SetEndOfStream(bytesRead == 0);

                    if (GetRangeEnd() != null)
                    {
                        if ((GetBytesDownloaded() + bytesRead) > GetRangeLength())
                        {
                            bytesRead = (int)((long)GetRangeLength() - GetBytesDownloaded());
                            SetEndOfStream(true);
                        }
                    }

                    SetBytesDownloaded(GetBytesDownloaded() + bytesRead);

                    // The published array is exactly as long as the kept byte count, so callers
                    // use its length rather than the buffer size.
                    SetData(new byte[bytesRead]);
                    if (bytesRead > 0) System.Array.Copy(buffer, GetData(), bytesRead);

                    if (FinishEvt != null)
                    {
                        FinishEvt.Set();
                    }
                }
            }
            catch (Exception ex)
            {
                PRINT("ReadCallback() : " + ex.Message);
                SetData(new byte[0]);
                SetCancelled(true);
                SetEndOfStream(true);

                if (FinishEvt != null)
                {
                    FinishEvt.Set();
                }
            }
        }

        /// <summary>
        /// Starts exactly one read. Call it again only after the previous ReadCallback has
        /// signalled, because each call replaces the buffer that ReadCallback copies from. A
        /// WebException here is silently ignored. Other exceptions, including the one raised when
        /// no stream exists yet, go only to PRINT.
        /// </summary>
        public void BeginReading()
        {
            try
            {
                SetReading(false);

                buffer = new byte[4096];

                getStream.BeginRead(buffer, 0, buffer.Length, ReadCallback, getStream);
            }
            catch (WebException we)
            {

            }
            catch (Exception ex)
            {
                PRINT("BeginReading() : " + ex.Message);
            }
        }

        /// <summary>
        /// Closes the response, then the stream, and swallows any error. The completion event
        /// belongs to the caller and is not disposed here.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (_resp != null) _resp.Close();
                _resp = null;

                if (getStream != null) getStream.Dispose();
                getStream = null;
            }
            catch (Exception ex)
            {
                PRINT("Dispose() : " + ex.Message);
            }
        }

        /// <summary>
        /// Mean of the stored samples, rounded to two decimals. Samples 1000, 2000 and 3000 give
        /// 2000, and no samples give 0.
        /// </summary>
        public double DownloadRate
        {
            get
            {
                lock (rateLock)
                {
                    if (rateSamples.Count == 0) return 0;

                    var average = 0.0;

                    foreach (var item in rateSamples)
                    {
                        average += item;
                    }

                    average = (average / rateSamples.Count);
                    return Math.Round(average, 2);
                }
            }
        }

        /// <summary>
        /// Adds bytes to the current window. Once more than one second has passed, it stores bytes
        /// per second and starts a new window. Example: 3000 bytes over 1.5 s stores 2000. The
        /// first window starts when the object is constructed.
        /// </summary>
        public void RecordProgress(int i)
        {
            lock (rateLock)
            {
                bytesSinceSample += i;
                var secs = DateTime.UtcNow.Subtract(sampleStart).TotalSeconds;

                if (secs > 1)
                {
                    var r = bytesSinceSample / secs;
                    rateSamples.Add(Math.Round(r, 2));

                    while (rateSamples.Count > 5) rateSamples.RemoveAt(0);

                    sampleStart = DateTime.UtcNow;
                    bytesSinceSample = 0;
                }
            }
        }

        /// <summary>
        /// Encodes "user:pass" with Encoding.Default and then Base64; user "a" and password "b"
        /// give "Basic YTpi".
        /// </summary>
        public void AddBasicAuthHeader(WebRequest req, string user, string pass)
        {
            var authInfo = user + ":" + pass;
            authInfo = Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(authInfo));
            req.Headers.Add("Authorization", "Basic " + authInfo);
        }

        /// <summary>
        /// Applies the proxy of the settings (GetProxyConfig, as the media resolver reads it): Disabled
        /// connects directly, UseIE keeps the system proxy, HTTP goes through the address and port,
        /// with the user name and password when a user name is set.
        /// </summary>
        public void PrepareRequest(string url, ref WebRequest reqSender)
        {
            var proxy = AntSingleton<AntConfigManager>.Instance.GetProxyConfig();
            // && binds tighter than ||, so this returns, leaving the request's default proxy in
            // place, when there is no config, when the type is UseIE, or when the type is HTTP
            // with an empty address.
            if (proxy == null || proxy.ProxyType == AntProxyEntry.ProxyTypes.UseIE || proxy.ProxyType == AntProxyEntry.ProxyTypes.HTTP && string.IsNullOrEmpty(proxy.Address)) return;
            // Disabled sets a null proxy, meaning a direct connection. Any other type that reaches
            // this line gets a WebProxy, with credentials only when a user name is set.
            reqSender.Proxy = proxy.ProxyType == AntProxyEntry.ProxyTypes.Disabled ? null : new WebProxy(proxy.Address, proxy.Port)
            {
                Credentials = string.IsNullOrEmpty(proxy.Username) ? null : new NetworkCredential(proxy.Username, proxy.Password)
            };
        }

        public DownloadInfo CreateDownloadInfo(string u, string name, string pass)
        {
            return null;
        }

        /// <summary>
        /// Case-sensitive. Transfer-Encoding must be exactly "chunked". Failing that, Accept-Ranges
        /// is split on commas and spaces and needs a "bytes" token: "bytes" gives true, while
        /// "none" or a missing header gives false.
        /// </summary>
        protected static bool IsChunked(HttpWebResponse o)
        {
            bool chunked = o.Headers.Get("Transfer-Encoding") == "chunked";

            if (!chunked)
            {
                var acceptRanges = o.Headers.Get("Accept-Ranges");

                if (acceptRanges != null)
                {
                    var acceptRange = acceptRanges.Split(new [] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    return acceptRange.FirstOrDefault(a => a == "bytes") != null;
                }
            }

            return chunked;
        }

        /// <summary>
        /// Turns a successful response into a DownloadInfo with error kind OK. A response that is
        /// neither HTTP nor FTP yields only error kind UNKNOWN.
        /// </summary>
        private DownloadInfo BreakdownResponse(WebResponse resp)
        {
            if (resp is HttpWebResponse)
            {
                var httpResp = resp as HttpWebResponse;

                var isChunked = IsChunked(httpResp);

                // Both checks need the exact whole header value; "no-cache, no-store" does not
                // count as no-cache.
                var différentSession = resp.Headers.Get("X-Server") == "sessionid";
                var noCache = resp.Headers.Get("Cache-Control") == "no-cache";

                var location = resp.Headers.Get("Set-Cookie");
                var cType = resp.Headers.Get("Content-Type");
                var mode = GetTransferMode(cType);

                var html = resp.Headers.Get("Content-Disposition");
                DateTime? lastMod = null;

                // DateTime.MinValue is treated as "no date" and leaves the value null.
                if (httpResp.LastModified != DateTime.MinValue)
                {
                    lastMod = httpResp.LastModified;
                }

                if (resp.ResponseUri != null) location = resp.ResponseUri.AbsoluteUri;

                var auth = string.Empty;
                // Reads from the shared container, so the list includes cookies set by earlier
                // requests on this instance that match the response URI.
                var cookies = _formsAuthContainer.GetCookies(resp.ResponseUri);
                var cookieCol = new List<Cookie>();

                if (cookies != null)
                {
                    foreach (var c in cookies)
                    {
                        var co = c as Cookie;

                        if (co != null)
                        {
                            cookieCol.Add(co);
                        }
                    }
                }

                // The check ignores case, but the regex is case-sensitive and needs a quoted name.
                // attachment; filename="a.pdf" yields a.pdf, while filename=a.pdf or
                // FILENAME="a.pdf" leaves the empty string.
                if (html != null && html.ToLower().Contains("filename="))
                {
                    var re = new Regex("filename=\"(?<filename>[^\"]+)\";?");
                    var match = re.Match(html);

                    if (match.Success && match.Groups.Count > 1)
                    {
                        auth = match.Groups[1].Value;
                    }
                }

                var statusCode = HttpStatusCode.OK;
                string statusDescription = String.Empty;

                if (httpResp != null)
                {
                    statusCode = httpResp.StatusCode;
                    statusDescription = httpResp.StatusDescription;
                }

                var inf = new DownloadInfo();
                inf.SetSize(resp.ContentLength);
                inf.SetError(DownloadInfo.ErrorKind.OK);
                inf.SetServesSegments(isChunked);
                inf.SetDifferentSession(différentSession);
                inf.SetHttpStatusCode(statusCode);
                inf.SetStatusDescription(statusDescription);
                inf.SetNoCache(noCache);
                inf.Location = location;
                inf.SetContentType(cType);
                inf.SetTransferMode(mode);
                inf.SetFileName(auth);
                inf.SetCookies(cookieCol);
                inf.SetLastModified(lastMod);

                return inf;
            }
            else if (resp is FtpWebResponse)
            {
                // FTP responses are marked as serving segments, with no HTTP status, content type,
                // file name or cookies.
                var ftpResp = resp as FtpWebResponse;

                var statusCode = ftpResp.StatusCode;
                var statusDescription = ftpResp.StatusDescription;

                var location = string.Empty;
                if (resp.ResponseUri != null) location = resp.ResponseUri.AbsoluteUri;

                DateTime? lastMod = null;

                if (ftpResp.LastModified != DateTime.MinValue)
                {
                    lastMod = ftpResp.LastModified;
                }

                var inf = new DownloadInfo();
                inf.SetSize(resp.ContentLength);
                inf.SetError(DownloadInfo.ErrorKind.OK);
                inf.SetServesSegments(true);
                inf.SetDifferentSession(false);
                inf.SetHttpStatusCode(null);
                inf.SetStatusDescription(statusDescription);
                inf.SetNoCache(false);
                inf.Location = location;
                inf.SetContentType(null);
                inf.SetTransferMode(DownloadInfo.TransferMode.NONE);
                inf.SetFileName(null);
                inf.SetFtpStatusCode(statusCode);
                inf.SetLastModified(lastMod);
                inf.SetCookies((List<Cookie>)null);

                return inf;
            }

            var inf2 = new DownloadInfo();
            inf2.SetError(DownloadInfo.ErrorKind.UNKNOWN);
            return inf2;
        }

        /// <summary>
        /// Null when the Last-Modified header is missing, empty or not parseable by
        /// DateTime.TryParse under the current culture.
        /// </summary>
        private DateTime? GetModifiedDate(WebHeaderCollection headers)
        {
            var strLastMod = headers.Get("Last-Modified");

            if (strLastMod == null || strLastMod.Length == 0) return null;

            var date = DateTime.MinValue;
            if (DateTime.TryParse(strLastMod, out date)) return date;
            return null;
        }

        public static UriScheme GetScheme(string arg)
        {
            arg = arg.ToLower();

            if (arg.StartsWith("ftp")) return UriScheme.FTP;
            if (arg.StartsWith("http") || arg.StartsWith("https")) return UriScheme.HTTP;

            return UriScheme.UNKNOWN;
        }

        /// <summary>
        /// Case-insensitive: any Content-Type containing "digest" gives DIGEST, everything else
        /// NONE.
        /// </summary>
        private static DownloadInfo.TransferMode GetTransferMode(string header)
        {
            if (header == null || header.Length == 0) return DownloadInfo.TransferMode.NONE;

            header = header.ToLower();
            if (header.Contains("digest")) return DownloadInfo.TransferMode.DIGEST;

            return DownloadInfo.TransferMode.NONE;
        }

        private static void showResponse(WebResponse resp)
        {
            for (int i = 0; i < resp.Headers.Count; i++) Console.WriteLine("K: {0}, V: {1}", resp.Headers.GetKey(i), resp.Headers.Get(i));
        }

        /// <summary>
        /// Set by OnRespCallback's WebException path and by ReadCallback's failure path; within
        /// this class only SetCancelled clears it.
        /// </summary>
        public bool IsCancelled()
        {
            return _cancelled;
        }

        public void SetCancelled(bool cancelled)
        {
            _cancelled = cancelled;
        }

        /// <summary>
        /// May be null; reads then complete without any signal, and the caller must poll the flags
        /// instead.
        /// </summary>
        public System.Threading.AutoResetEvent GetCompletedEvent()
        {
            return FinishEvt;
        }

        public void SetCompletedEvent(System.Threading.AutoResetEvent finishEv)
        {
            FinishEvt = finishEv;
        }
    }
}
