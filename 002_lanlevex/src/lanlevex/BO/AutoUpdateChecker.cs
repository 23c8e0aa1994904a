/*
 * Asks a remote update server for its latest stable and beta builds and turns the answer into a
 * VersionInfo that says whether an upgrade is available and where to get it. The request URL is
 * the update server address from AntConfigManager, with the caller's guid and the running assembly
 * version as query parameters. The JSON reply maps onto UpdateInfo. The stable version is compared
 * with Misc.AppVersionNumeric and the beta version with Misc.BetaBuild. Any failure is logged and
 * returned as null, so callers must check for null before use.
 */
using System;
using System.Net;
using Newtonsoft.Json;
using System.Reflection;
using ant.download.api;
using easy.vpn.BO;
using ninja;

namespace lanlevex.BO
{
    public class AutoUpdateChecker
    {
        public class VersionInfo
        {
            public string Version { get; set; }
            public string Url { get; set; }
            public bool IsNewer { get; set; }
            public bool IsBeta { get; set; }
        }

        public class UpdateInfo
        {
            /// <summary>
            /// Versions are doubles so they compare numerically. The Release values only decide
            /// whether the beta is more recent than the stable build.
            /// </summary>
            public double stableVersion { get; set; }
            public string stableUrl { get; set; }
            public long stableRelease { get; set; }
            public double betaVersion { get; set; }
            public string betaUrl { get; set; }
            public long betaRelease { get; set; }
        }

        /// <summary>
        /// Returns the assembly version (with Major.Minor.Build.Revision)
        /// </summary>
        public static string AssemblyVersion
        {
            get { 
                return Assembly.GetExecutingAssembly().GetName().Version.ToString(); 
            }
        }

        public static VersionInfo GetLatestVersion(string guid)
        {
            try
            {
                // Argument order differs from placeholder order: {2} is the server address,
                // version= gets the guid, and build= gets the assembly version.
                string url = string.Format("{2}?version={0}&build={1}", guid, Assembly.GetExecutingAssembly().GetName().Version, AntConfigManager.GetInstance().GetUpdateServer());

                WebClient wc = new WebClient();
                string content = wc.DownloadString(url);
                UpdateInfo updateInfo = JsonConvert.DeserializeObject<UpdateInfo>(content);

                double currentAppVersion = Misc.AppVersionNumeric;
                double currentBetaVersion = Misc.BetaBuild;
                // The stable result is the default. IsNewer is true only when the server value is
                // strictly greater, so 2.5 against a current 2.4 gives true, and 2.4 against 2.4
                // gives false.
                VersionInfo UpdateInformation = new VersionInfo()
                {
                    IsNewer = (updateInfo.stableVersion > currentAppVersion),
                    Url = updateInfo.stableUrl,
                    Version = updateInfo.stableVersion.ToString(),
                    IsBeta = false
                };

                // Offer beta upgrade?
                if (AntConfigManager.GetInstance().GetOfferBetaUpgrades() && updateInfo.betaRelease > updateInfo.stableRelease && updateInfo.betaVersion > currentBetaVersion)
                {
                    // The beta replaces the stable result only when beta offers are enabled,
                    // betaRelease is above stableRelease, and betaVersion is above the current
                    // beta build. IsNewer can be fixed at true because that last condition has
                    // already been checked.
                    UpdateInformation = new VersionInfo()
                    {
                        IsNewer = true,
                        Url = updateInfo.betaUrl,
                        Version = updateInfo.betaVersion.ToString(),
                        IsBeta = true
                    };
                }

                // Return
                return UpdateInformation;
            }
            catch (Exception exc)
            {
                // Network errors, unreadable JSON and a null reply all end here. The message is
                // logged at level 3 with the exception attached.
                LoggingBO.Instance.Log(string.Format("{1} ({0})", exc.Message, LanguageEngine.GetInstance().TranslationByKey("Log_AutoUpdateCheckFailed")), 3, exc);
                return null;
            }
        }
    }
}
