/*
 * Describes a fixed set of known browsers and opens a URL in one of them. GetKnownBrowsers builds
 * the list afresh on each call. OpenWithBrowser picks the first entry matching the requested kind
 * and turns that entry's stored key into an executable path through WindowsAppPaths.Get. It then
 * starts that executable with the URL, and starts the URL itself when no entry or path is found.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using App.Views;
using BrowserKind = lanlevex.api.BrowserEnum;

namespace lanlevex.api
{
    public sealed class BrowserInfo
    {
        private string name;

        private string installLink;

        private BrowserKind browser;

        private string arguments;

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        public string InstallLink
        {
            get
            {
                return installLink;
            }
            set
            {
                installLink = value;
            }
        }

        public BrowserKind Browser
        {
            get
            {
                return browser;
            }
            set
            {
                browser = value;
            }
        }

        /// <summary>
        /// OpenWithBrowser uses this value as the key it passes to WindowsAppPaths.Get, not as
        /// command-line arguments.
        /// </summary>
        public string GetArguments()
        {
            return arguments;
        }

        public void SetArguments(string value)
        {
            arguments = value;
        }

        public static void OpenWithBrowser(string url, BrowserKind? targetBrowser, bool unused)
        {
            // Any exception from the lookup or from either start is swallowed, so the caller gets
            // no sign of a failed launch.
            try
            {
                // With no target kind, the first listed browser is taken, so the order in
                // GetKnownBrowsers decides the default.
                BrowserInfo browserInfo = GetKnownBrowsers().FirstOrDefault((BrowserInfo x) => !targetBrowser.HasValue || x.Browser == targetBrowser.Value);
                if (browserInfo != null)
                {
                    string fileName = WindowsAppPaths.Get(browserInfo.GetArguments());
                    // A null path skips to starting the URL directly.
                    if (fileName != null)
                    {
                        Process.Start(fileName, url);
                        return;
                    }
                }
                Process.Start(url);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns a new list on every call, so callers may change it freely. The first entry has
        /// no install link, and each of the other three gets one from the string table.
        /// </summary>
        public static List<BrowserInfo> GetKnownBrowsers()
        {
            List<BrowserInfo> list = new List<BrowserInfo>();
            BrowserInfo internetExplorer = new BrowserInfo
            {
                Name = StringTable.Get(-1412744535),
                Browser = BrowserKind.InternetExplorer,
                InstallLink = null
            };
            internetExplorer.SetArguments(StringTable.Get(-1412744575));
            list.Add(internetExplorer);
            BrowserInfo chrome = new BrowserInfo
            {
                Name = StringTable.Get(-1412744558),
                Browser = BrowserKind.Chrome,
                InstallLink = StringTable.Get(-1412744474)
            };
            chrome.SetArguments(StringTable.Get(-1412744948));
            list.Add(chrome);
            BrowserInfo firefox = new BrowserInfo
            {
                Name = StringTable.Get(-1412744929),
                Browser = BrowserKind.Firefox,
                InstallLink = StringTable.Get(-1412744843)
            };
            firefox.SetArguments(StringTable.Get(-1412744824));
            list.Add(firefox);
            BrowserInfo opera = new BrowserInfo
            {
                Name = StringTable.Get(-1412744806),
                Browser = BrowserKind.Opera,
                InstallLink = StringTable.Get(-1412744730)
            };
            opera.SetArguments(StringTable.Get(-1412745157));
            list.Add(opera);
            return list;
        }
    }
}
