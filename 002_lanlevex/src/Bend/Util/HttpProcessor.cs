namespace Bend.Util {

    using System;
    using System.Collections;
    using System.IO;
    using System.Net.Sockets;
    using System.Text;

    /// <summary>
    /// One browser connection of HttpServer, run on its own thread: reads the request, hands a GET,
    /// or a POST with its body, to the server and closes the connection. The server's handler answers
    /// through outputStream after writeSuccess or writeFailure.
    /// </summary>
    public class HttpProcessor {

        private TcpClient client;
        private HttpServer server;

        /// <summary>The answer, sent to the browser when process ends.</summary>
        public StreamWriter outputStream;

        /// <summary>The request's headers by name, in any case (HTTP does not tell them apart).</summary>
        public Hashtable httpHeaders = new Hashtable(StringComparer.OrdinalIgnoreCase);

        public HttpProcessor(TcpClient s, HttpServer srv) {
            client = s;
            server = srv;
        }

        public void process() {
            try {
                Stream request = new BufferedStream(client.GetStream());
                outputStream = new StreamWriter(client.GetStream()) { NewLine = "\r\n" };
                try {
                    string method = readLine(request).Split(' ')[0];
                    for (string line = readLine(request); line.Length > 0; line = readLine(request)) {
                        int colon = line.IndexOf(':');
                        if (colon > 0) httpHeaders[line.Substring(0, colon)] = line.Substring(colon + 1).Trim();
                    }
                    if (method == "GET") {
                        server.handleGETRequest(this);
                    } else if (method == "POST") {
                        // The body is Content-Length bytes, none without the header.
                        byte[] body = new BinaryReader(request).ReadBytes(Convert.ToInt32(httpHeaders["Content-Length"]));
                        server.handlePOSTRequest(this, new StreamReader(new MemoryStream(body), Encoding.UTF8));
                    } else {
                        writeFailure();
                    }
                } catch (Exception) {
                    writeFailure();
                }
                outputStream.Flush();
            } catch (Exception) {
                // The browser has closed the connection: there is no one to answer.
            } finally {
                client.Close();
            }
        }

        /// <summary>
        /// One line of the request head without its line end; at the end of the stream, what was left.
        /// Read a byte at a time, so the body after the head stays in the stream.
        /// </summary>
        private static string readLine(Stream request) {
            MemoryStream line = new MemoryStream();
            for (int b = request.ReadByte(); b != -1 && b != '\n'; b = request.ReadByte()) {
                if (b != '\r') line.WriteByte((byte)b);
            }
            return Encoding.UTF8.GetString(line.ToArray());
        }

        /// <summary>Starts a successful answer; the handler writes its body after it.</summary>
        public void writeSuccess(string contentType = "text/html") {
            outputStream.Write("HTTP/1.0 200 OK\r\nContent-Type: " + contentType + "\r\n\r\n");
        }

        /// <summary>Starts the answer to a request that could not be served.</summary>
        public void writeFailure() {
            outputStream.Write("HTTP/1.0 400 Bad Request\r\n\r\n");
        }
    }
}
