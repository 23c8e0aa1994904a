using System;
using System.IO;
using System.Linq;
using ant.download.api;

namespace easy.vpn.BO
{
    public static partial class Misc
    {
        /// <summary>What a copied link asks for (see ClipboardLinkAction).</summary>
        public enum ClipboardLink { None, AddMedia, AddDownload }

        /// <summary>
        /// What the clipboard monitor does with a copied text. While MonitorClipboard is set, a link
        /// to one of the ClipboardMediaSites opens the add-media screen (while EnableMediaParsing is
        /// set), and a link to a file with one of the ClipboardMonitorExtensions opens the add screen;
        /// url gets the link found in the text.
        /// </summary>
        public static ClipboardLink ClipboardLinkAction(string text, out string url)
        {
            AntConfigManager config = AntSingleton<AntConfigManager>.Instance;
            url = GetUrl(text);
            Uri uri;
            if (!config.GetMonitorClipboard() || url == string.Empty || !Uri.TryCreate(url, UriKind.Absolute, out uri))
                return ClipboardLink.None;

            string link = url;
            string extension = Path.GetExtension(uri.AbsolutePath).TrimStart('.');
            if (config.GetEnableMediaParsing() && InList(config.GetClipboardMediaSites(), site => link.IndexOf(site, StringComparison.OrdinalIgnoreCase) >= 0))
                return ClipboardLink.AddMedia;
            if (InList(config.GetClipboardMonitorExtensions(), ext => MatchesKeyword(extension, ext)))
                return ClipboardLink.AddDownload;
            return ClipboardLink.None;
        }

        /// <summary>True when an entry of a list split on spaces, commas and semicolons matches.</summary>
        internal static bool InList(string list, Func<string, bool> match)
        {
            return (list ?? string.Empty).Split(new[] { ' ', ',', ';' }, StringSplitOptions.RemoveEmptyEntries).Any(match);
        }
    }
}
