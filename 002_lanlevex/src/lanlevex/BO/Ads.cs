/*
 * Downloads a JSON ad list asynchronously with WebClient and hands it to subscribers of the
 * OnAdsDownloaded delegate. The callback is invoked on success and on each failure path, with Ads
 * left null when the request or parse fails. Subscribers must therefore treat a null Ads as "no
 * ads".
 */
using Newtonsoft.Json;
using System;
using System.Net;

namespace lanlevex.BO
{
    public class Ads
    {
        public class AdsDownloadedEventArgs : EventArgs
        {
            public AdsInfo Ads { get; set; }
        }

        public EventHandler<AdsDownloadedEventArgs> OnAdsDownloaded;

        public void GetAds()
        {
            

            // Created before the request so every path, including the synchronous catch below,
            // passes the same args object.
            AdsDownloadedEventArgs eventInfo = new AdsDownloadedEventArgs();
            try
            {

                WebClient client = new WebClient();
                client.DownloadStringCompleted += (s, e) =>
                {
                    try
                    {
                        // e.Result throws when the download failed or was cancelled. That sends
                        // control to the catch below while Ads is still null.
                        string result = e.Result;
                        eventInfo.Ads = JsonConvert.DeserializeObject<AdsInfo>(result);
                        if (OnAdsDownloaded != null)
                            OnAdsDownloaded(this, eventInfo);

                    }
                    catch (Exception)
                    {
                        if (OnAdsDownloaded != null)
                            OnAdsDownloaded(this, eventInfo);

                    }
                };

                client.DownloadStringAsync(new Uri("https://ads-host.example/manager/ads"));

            }
            catch (Exception)
            {
                if (OnAdsDownloaded != null)
                    OnAdsDownloaded(this, eventInfo);
            }
        }


    }

    public class AdsInfo
    {

        public class Ad
        {
            public string banner { get; set; }

            public string link { get; set; }
        }

        public Ad[] ads { get; set; }
    }
}
