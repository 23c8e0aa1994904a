using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using easy.vpn.BO;
using lanlevex.api;
using lanlevex.BO;
using Newtonsoft.Json;
using Xunit;

namespace lanlevex.Tests
{
    // The browser add-on talks to port 35648 (the server's default); the tests point the server at
    // 127.0.0.1 and a free port, so that other runs on this machine do not get in the way.
    public class MonitorServerTests : IDisposable
    {
        const string Chrome = "Mozilla/5.0 (X11; Linux x86_64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/120.0 Safari/537.36";
        readonly AddDownloadMonitorServer server = new AddDownloadMonitorServer { IPAddress = "127.0.0.1", Port = FileServer.FreePort() };
        AddDownloadMonitorEventArgs seen;

        public MonitorServerTests()
        {
            server.Start();
            AddDownloadMonitorServer.OnAddDownload += Subscriber;
        }

        public void Dispose()
        {
            AddDownloadMonitorServer.OnAddDownload -= Subscriber;
            server.Stop();
        }

        void Subscriber(object sender, AddDownloadMonitorEventArgs e)
        {
            seen = e;
            // The main window lets the browser keep a download by answering Success = false.
            e.Response = new AntDownloadResponse { Success = false, Data = "kept" };
        }

        string Send(string request)
        {
            return Send(request, server.Port);
        }

        static string Send(string request, int port)
        {
            for (int i = 0; ; i++)
            {
                try
                {
                    using (var c = new TcpClient("127.0.0.1", port))
                    {
                        var s = c.GetStream();
                        var bytes = Encoding.UTF8.GetBytes(request);
                        s.Write(bytes, 0, bytes.Length);
                        return new StreamReader(s).ReadToEnd();
                    }
                }
                catch (SocketException) when (i < 50) { Thread.Sleep(50); }
            }
        }

        string Post(string body, string agent)
        {
            return Send("POST / HTTP/1.1\r\nHost: localhost\r\nUser-Agent: " + agent + "\r\nContent-Type: application/json\r\nContent-Length: "
                + Encoding.UTF8.GetByteCount(body) + "\r\n\r\n" + body);
        }

        const string TwoLinks = "{\"links\":[{\"url\":\"http://a.test/1.zip\",\"referer\":\"http://a.test/\",\"headers\":[{\"key\":\"Cookie\",\"value\":\"x=1\"}]},"
            + "{\"url\":\"http://a.test/2.zip\",\"filename\":\"two.zip\"}],\"UserInitiated\":true}";

        [Fact]
        public void PostedLinksReachTheSubscriberAndItsAnswerIsReturned()
        {
            string reply = Post(TwoLinks, Chrome);

            Assert.Equal(BrowserEnum.Chrome, seen.Browser);
            Assert.Equal("add", seen.Request.Command);
            Assert.True(seen.Request.UserInitiated);
            Assert.Equal(new[] { "http://a.test/1.zip", "http://a.test/2.zip" }, Array.ConvertAll(seen.Request.links, l => l.url));
            Assert.Equal("x=1", seen.Request.links[0].HeadersToDictionary()["Cookie"]);
            Assert.Equal("two.zip", seen.Request.links[1].filename);
            Assert.StartsWith("HTTP/1.0 200 OK\r\n", reply);
            Assert.Equal("{\"Success\":false,\"Data\":\"kept\"}", reply.Substring(reply.IndexOf("\r\n\r\n") + 4).Trim());
        }

        [Theory]
        [InlineData("Mozilla/5.0 (Windows NT 10.0) AppleWebKit/537.36 Chrome/120.0 Safari/537.36 OPR/105.0", BrowserEnum.Opera)]
        [InlineData("Mozilla/5.0 (X11; Linux x86_64; rv:121.0) Gecko/20100101 Firefox/121.0", BrowserEnum.Firefox)]
        [InlineData("Mozilla/4.0 (compatible; MSIE 8.0; Windows NT 6.1)", BrowserEnum.InternetExplorer)]
        [InlineData("curl/8.0", BrowserEnum.Unknown)]
        public void BrowserIsTakenFromTheUserAgent(string agent, BrowserEnum browser)
        {
            Post("{\"links\":[],\"Command\":\"check\"}", agent);
            Assert.Equal(browser, seen.Browser);
            Assert.Equal("check", seen.Request.Command);
        }

        [Fact]
        public void GetAnswersWithTheBanner()
        {
            string reply = Send("GET / HTTP/1.1\r\nHost: localhost\r\n\r\n");
            Assert.StartsWith("HTTP/1.0 200 OK\r\n", reply);
            Assert.EndsWith("(" + Misc.AppVersionFull + ")\r\n", reply);
        }

        [Theory]
        [InlineData("{\"links\":[{\"url\":")]
        [InlineData("")]
        public void MalformedBodyIsAnsweredWithAnErrorAndTheServerGoesOn(string body)
        {
            string reply = Post(body, Chrome);
            Assert.StartsWith("HTTP/1.0 400 ", reply);
            Assert.False(JsonConvert.DeserializeObject<AntDownloadResponse>(reply.Substring(reply.IndexOf("\r\n\r\n") + 4)).Success);
            Assert.Null(seen);

            Post(TwoLinks, Chrome);
            Assert.Equal(2, seen.Request.links.Length);
        }

        [Fact]
        public void ServerStopsAndStartsAgain()
        {
            Send("GET / HTTP/1.1\r\n\r\n");
            server.Stop();
            Assert.Throws<SocketException>(() => new TcpClient("127.0.0.1", server.Port).Close());
            server.Start();
            Assert.StartsWith("HTTP/1.0 200 OK", Send("GET / HTTP/1.1\r\n\r\n"));
        }

        [Fact]
        public void AddressThatDoesNotParseFallsBackToLocalhost()
        {
            var other = new AddDownloadMonitorServer { IPAddress = "no address", Port = FileServer.FreePort() };
            other.Start();
            try
            {
                Assert.StartsWith("HTTP/1.0 200 OK", Send("GET / HTTP/1.1\r\n\r\n", other.Port));
            }
            finally
            {
                other.Stop();
            }
        }
    }
}
