/*
 * Runs a small HTTP listener that browsers post JSON download requests to, works out which browser
 * sent each request from its User-Agent header, and passes the request to subscribers of
 * OnAddDownload. A GET only answers with a status line naming the app version. Subscribers can
 * replace or clear the response object on the event args, and whatever is left is serialized back
 * as JSON. Any exception while reading or handling a POST ends in a failure status and a JSON body
 * with Success set to false.
 */
using System;
using System.Linq;
using Bend.Util;
using System.IO;
using Newtonsoft.Json;
using lanlevex.api;
using easy.vpn.BO;

namespace lanlevex.BO
{
    public class AddDownloadMonitorHandler : HttpServer
    {
        public event EventHandler<AddDownloadMonitorEventArgs> OnAddDownload;

        public AddDownloadMonitorHandler(int port, string ipaddress)
            : base(port, ipaddress)
        {
        }

        public override void handleGETRequest(HttpProcessor p)
        {
            p.writeSuccess();
            p.outputStream.WriteLine(string.Format("Ninja Download Manager browser listening service ({0})", Misc.AppVersionFull));
        }

        public override void handlePOSTRequest(HttpProcessor p, StreamReader inputData)
        {
            try
            {
                string content = inputData.ReadToEnd();
                AddDownloadRequest request = JsonConvert.DeserializeObject<AddDownloadRequest>(content);
                // A missing or empty Command becomes "add". If the body is the JSON literal null,
                // request itself is null, and the property access throws into the catch below.
                if (request.Command == null || request.Command.Length == 0)
                    request.Command = "add";

                // Determine Request Origin Browser
                BrowserEnum browser = BrowserEnum.Unknown;
                if (p.httpHeaders.Contains("User-Agent"))
                {
                    string agent = p.httpHeaders["User-Agent"] as string;
                    if (agent != null)
                    {
                        agent = agent.ToLower();
                        // The checks run in order and the first match wins, so an agent string
                        // holding both "opr/" and "chrome" is reported as Opera, not Chrome.
                        if (agent.Contains("opr/") || agent.Contains("opera")) browser = BrowserEnum.Opera;
                        else if (agent.Contains("firefox")) browser = BrowserEnum.Firefox;
                        else if (agent.Contains("chrome")) browser = BrowserEnum.Chrome;
                        else if (agent.Contains("msie")) browser = BrowserEnum.InternetExplorer;
                    }
                }

                // Success is set to true before any handler runs, so the caller still gets a
                // success reply when nobody has subscribed.
                AddDownloadMonitorEventArgs args = new AddDownloadMonitorEventArgs() { Request = request, Response = new AntDownloadResponse() { Success = true }, Browser = browser };
                // Handlers run synchronously on the request thread before the status line is
                // written, so their changes to args.Response are what gets sent.
                if (OnAddDownload != null) OnAddDownload(this, args);
                p.writeSuccess("text/html");
                // A handler that set Response to null leaves a success status with no body.
                if (args.Response != null) p.outputStream.WriteLine(JsonConvert.SerializeObject(args.Response));
            }
            catch (Exception)
            {
                // Writing the failure reply has its own try, so an error here, such as a dropped
                // connection, is swallowed rather than escaping the handler.
                try
                {
                    AntDownloadResponse resp = new AntDownloadResponse() { Success = false };
                    p.writeFailure();
                    p.outputStream.WriteLine(JsonConvert.SerializeObject(resp));
                }
                catch { }
            }
        }
    }
}
