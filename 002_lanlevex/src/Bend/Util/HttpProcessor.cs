namespace Bend.Util {

    using System;
    using System.Collections;
    using System.IO;
    using System.Net.Sockets;
    using System.Text;

    /// <summary>
    /// Handles one client of HttpServer: reads the request line and headers, reads the body of a
    /// POST (Content-Length bytes) and hands the request to the server's GET or POST handler, which
    /// answers through outputStream after writeSuccess or writeFailure.
    /// </summary>
    public class HttpProcessor {

        public TcpClient socket;
        public HttpServer srv;

        private Stream inputStream;
        public StreamWriter outputStream;

        public String http_method;
        public String http_url;
        public String http_protocol_versionstring;

        /// <summary>
        /// Header names are matched without regard to case, as HTTP defines them.
        /// </summary>
        public Hashtable httpHeaders = new Hashtable(StringComparer.OrdinalIgnoreCase);

        public HttpProcessor(TcpClient s, HttpServer srv) {
            this.socket = s;
            this.srv = srv;
        }

        /// <summary>
        /// Reads one line byte by byte, so that the body after the headers stays in the stream.
        /// </summary>
        private string streamReadLine(Stream inputStream) {
            MemoryStream line = new MemoryStream();
            while (true) {
                int next_char = inputStream.ReadByte();
                if (next_char == '\n') { break; }
                if (next_char == '\r') { continue; }
                if (next_char == -1) {
                    if (line.Length == 0) { return null; }
                    break;
                }
                line.WriteByte((byte)next_char);
            }
            return Encoding.UTF8.GetString(line.ToArray());
        }

        public void process() {
            inputStream = new BufferedStream(socket.GetStream());
            outputStream = new StreamWriter(new BufferedStream(socket.GetStream()));
            outputStream.NewLine = "\r\n";
            try {
                parseRequest();
                readHeaders();
                if (http_method.Equals("GET")) {
                    srv.handleGETRequest(this);
                } else if (http_method.Equals("POST")) {
                    handlePOSTRequest();
                } else {
                    writeFailure();
                }
            } catch (Exception) {
                writeFailure();
            }
            try {
                outputStream.Flush();
            } catch (Exception) {
            }
            inputStream = null; outputStream = null;
            socket.Close();
        }

        public void parseRequest() {
            String request = streamReadLine(inputStream);
            string[] tokens = request == null ? new string[0] : request.Split(' ');
            if (tokens.Length != 3) {
                throw new Exception("invalid http request line");
            }
            http_method = tokens[0].ToUpper();
            http_url = tokens[1];
            http_protocol_versionstring = tokens[2];
        }

        public void readHeaders() {
            String line;
            while ((line = streamReadLine(inputStream)) != null) {
                if (line.Length == 0) {
                    return;
                }
                int separator = line.IndexOf(':');
                if (separator == -1) {
                    throw new Exception("invalid http header line: " + line);
                }
                String name = line.Substring(0, separator);
                String value = line.Substring(separator + 1).Trim();
                httpHeaders[name] = value;
            }
        }

        /// <summary>
        /// Reads the Content-Length bytes of the body into memory and passes them to the server
        /// as a UTF-8 reader.
        /// </summary>
        public void handlePOSTRequest() {
            MemoryStream ms = new MemoryStream();
            if (httpHeaders.ContainsKey("Content-Length")) {
                int content_len = Convert.ToInt32(httpHeaders["Content-Length"]);
                byte[] buf = new byte[4096];
                int to_read = content_len;
                while (to_read > 0) {
                    int numread = inputStream.Read(buf, 0, Math.Min(buf.Length, to_read));
                    if (numread == 0) {
                        throw new Exception("client disconnected during post");
                    }
                    to_read -= numread;
                    ms.Write(buf, 0, numread);
                }
                ms.Seek(0, SeekOrigin.Begin);
            }
            srv.handlePOSTRequest(this, new StreamReader(ms, Encoding.UTF8));
        }

        public void writeSuccess(string content_type = "text/html") {
            outputStream.WriteLine("HTTP/1.0 200 OK");
            outputStream.WriteLine("Content-Type: " + content_type);
            outputStream.WriteLine("Connection: close");
            outputStream.WriteLine("");
        }

        public void writeFailure() {
            outputStream.WriteLine("HTTP/1.0 400 Bad Request");
            outputStream.WriteLine("Connection: close");
            outputStream.WriteLine("");
        }
    }
}
