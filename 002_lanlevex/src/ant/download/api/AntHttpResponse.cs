/*
 * Parses the header block of an HTTP response into a status code, a header map and a content
 * length. The constructor splits the text on CRLF, takes the status code from the second
 * space-separated token of the first line, and stores every later "Name: value" line, a repeated
 * name keeping its last value. The getters return a caller-supplied default when a header is
 * missing or won't parse.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace ant.download.api
{
    class AntHttpResponse
    {
        public Dictionary<String, String> Headers { get; set; }
        public int StatusCode { get; set; }
        public long ContentLength { get; set; }
        public bool IsChunked
        {
            get
            {
                // Names and values must match exactly, so "transfer-encoding" or "Chunked" is not
                // treated as chunked.
                return (Headers.ContainsKey("Transfer-Encoding") && Headers["Transfer-Encoding"] == "chunked");
            }
        }
        public bool IsGzip
        {
            get
            {
                return (Headers.ContainsKey("Content-Encoding") && Headers["Content-Encoding"] == "gzip");
            }
        }
        public AntHttpResponse(String responseHeader)
        {
            Headers = new Dictionary<string, string>();
            String[] lines = responseHeader.Split(new String[] { "\r\n" }, StringSplitOptions.None);
            if (lines.Length < 1)
                throw new Exception("Invalid response header");

            String[] parts = lines[0].Split(' ');
            // The status line needs at least three space-separated parts, as in "HTTP/1.1 200 OK";
            // "HTTP/1.1 200" throws.
            if (parts.Length < 3)
                throw new Exception("Invalid response header");

            int statusCode = 0;
            // A non-numeric code leaves StatusCode at 0 rather than throwing.
            if (int.TryParse(parts[1], out statusCode))
            {
                StatusCode = statusCode;
            }

            for (int i = 1; i < lines.Length; i++)
            {
                // Lines without ": ", such as trailing blank lines, are skipped; a value that
                // itself holds ": " is cut, e.g. "X: a: b" stores "a" for X.
                String[] head = lines[i].Split(new string[] { ": " }, StringSplitOptions.None);
                if (head.Length >= 2)
                {
                    if (Headers.ContainsKey(head[0]))
                    {
                        Headers[head[0]] = head[1];
                    }
                    else
                    {
                        Headers.Add(head[0], head[1]);
                    }
                }                        
            }

            // -1 means Content-Length was absent or not a number.
            ContentLength = GetHeaderLong("Content-Length", -1);
        }

        public long GetHeaderLong(string header, long def)
        {
            if (Headers.ContainsKey(header))
            {
                long val = 0;
                if (Int64.TryParse(Headers[header], out val))
                {
                    return val;
                }                
            }
            return def;
        }

        public string GetHeaderString(string header, string def)
        {
            if (Headers.ContainsKey(header))
            {
                return Headers[header];
            }
            return def;
        }

    }
}
