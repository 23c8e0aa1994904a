using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using ant.download.api;
using Microsoft.Win32;

namespace easy.vpn.BO
{
    /// <summary>
    /// Small shared helpers: version strings, URL and path checks, list clean-up, auto-start.
    /// The members that open windows or read the clipboard are in Misc.Wpf.cs.
    /// </summary>
    public static partial class Misc
    {
        const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";

        static Version AppVersion
        {
            get { return Assembly.GetExecutingAssembly().GetName().Version; }
        }

        /// <summary>Full assembly version, e.g. "1.2.3.4".</summary>
        public static string AppVersionFull
        {
            get { return AppVersion.ToString(); }
        }

        /// <summary>Major.Minor as a number, compared with the stable version the update server reports.</summary>
        public static double AppVersionNumeric
        {
            get { return double.Parse(AppVersion.Major + "." + AppVersion.Minor, CultureInfo.InvariantCulture); }
        }

        /// <summary>The build part of the version, compared with the beta version the update server reports.</summary>
        public static double BetaBuild
        {
            get { return AppVersion.Build; }
        }

        /// <summary>Date the program file was written (its build date).</summary>
        public static string AppBuildDate
        {
            get { return File.GetLastWriteTime(Assembly.GetExecutingAssembly().Location).ToString("yyyy-MM-dd"); }
        }

        public static string Platform
        {
            get { return Environment.Is64BitProcess ? "x64" : "x86"; }
        }

        /// <summary>The command line written to the Run key: the quoted program path.</summary>
        public static string AutoStartPath
        {
            get { return "\"" + Assembly.GetEntryAssembly().Location + "\""; }
        }

        /// <summary>string.Format that gives the format text back when the arguments do not fit it
        /// (a translation with wrong placeholders must not break the caller).</summary>
        public static string Format(string format, params object[] args)
        {
            try
            {
                return string.Format(format, args);
            }
            catch (FormatException)
            {
                return format;
            }
        }

        /// <summary>Bytes as text in B, KB, MB, GB or TB with one decimal; perSecond adds "/s".</summary>
        public static string FormatSize(double bytes, bool perSecond)
        {
            string[] units = { "B", "KB", "MB", "GB", "TB" };
            int unit = 0;
            while (Math.Abs(bytes) >= 1024 && unit < units.Length - 1)
            {
                bytes /= 1024;
                unit++;
            }
            string text = unit == 0 ? string.Format("{0:0} {1}", bytes, units[unit]) : string.Format("{0:0.0} {1}", bytes, units[unit]);
            return perSecond ? text + "/s" : text;
        }

        /// <summary>True when host is domain itself or one of its sub-domains ("dl.example.com" in "example.com").</summary>
        public static bool IsSubDomain(string host, string domain)
        {
            if (string.IsNullOrEmpty(host) || string.IsNullOrEmpty(domain))
                return false;
            return host.Equals(domain, StringComparison.OrdinalIgnoreCase)
                || host.EndsWith("." + domain.TrimStart('.'), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>True when s is the keyword of a filter list ("mp3", ".mp3" and "*.mp3" all match "mp3");
        /// a part of a keyword does not match ("rar" is not "ra").</summary>
        public static bool MatchesKeyword(string s, string keyword)
        {
            if (s == null || keyword == null)
                return false;
            return s.Equals(keyword.TrimStart('*', '.'), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>True for an absolute http, https or ftp address.</summary>
        public static bool IsValidUrl(string url)
        {
            Uri uri;
            if (string.IsNullOrWhiteSpace(url) || !Uri.TryCreate(url.Trim(), UriKind.Absolute, out uri))
                return false;
            return uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps || uri.Scheme == Uri.UriSchemeFtp;
        }

        /// <summary>Trims the text and adds "http://" when it has no scheme; true when the result is a valid URL
        /// (then url holds it).</summary>
        public static bool GetValidUrl(ref string url)
        {
            if (string.IsNullOrWhiteSpace(url))
                return false;
            string candidate = url.Trim();
            if (!Regex.IsMatch(candidate, @"^[a-zA-Z][a-zA-Z0-9+.-]*://"))
                candidate = "http://" + candidate;
            if (!IsValidUrl(candidate))
                return false;
            url = candidate;
            return true;
        }

        /// <summary>First http, https or ftp address in a text, or "" when there is none.</summary>
        public static string GetUrl(string text)
        {
            if (string.IsNullOrEmpty(text))
                return string.Empty;
            foreach (Match m in Regex.Matches(text, @"(https?|ftp)://[^\s""'<>]+", RegexOptions.IgnoreCase))
            {
                if (IsValidUrl(m.Value))
                    return m.Value;
            }
            return string.Empty;
        }

        public static string DirectoryFromPath(string path)
        {
            try { return Path.GetDirectoryName(path); }
            catch (Exception) { return string.Empty; }
        }

        public static string FilenameFromPath(string path)
        {
            try { return Path.GetFileName(path); }
            catch (Exception) { return string.Empty; }
        }

        /// <summary>True when the text holds a character Windows does not allow in a file name.</summary>
        public static bool HasInvalidSystemFilenameChars(string name)
        {
            return name != null && name.IndexOfAny(InvalidFilenameChars) >= 0;
        }

        static readonly char[] InvalidFilenameChars = Path.GetInvalidFileNameChars().Union(new[] { '<', '>', ':', '"', '/', '\\', '|', '?', '*' }).ToArray();

        /// <summary>The file name with every character Windows does not allow replaced by '_'.</summary>
        public static string SafeFilename(string name)
        {
            if (name == null)
                return null;
            return new string(name.Select(c => InvalidFilenameChars.Contains(c) ? '_' : c).ToArray());
        }

        /// <summary>Full path with "." and ".." resolved.</summary>
        public static string getNormalPath(string path)
        {
            return Path.GetFullPath(path);
        }

        /// <summary>The part of path below baseFolder ("" when path is baseFolder, path itself when it is not below it).</summary>
        public static string getRelativePathFrom(string baseFolder, string path)
        {
            string b = getNormalPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            string p = getNormalPath(path);
            if (p.Equals(b, StringComparison.OrdinalIgnoreCase))
                return string.Empty;
            if (p.StartsWith(b + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                return p.Substring(b.Length + 1);
            return path;
        }

        public static string ProgramFilesx86()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
        }

        /// <summary>Extension list as "mp3 zip exe": split on spaces, commas and semicolons, leading "*" and "." dropped,
        /// lower case, duplicates removed.</summary>
        public static string CleanExtensions(string list)
        {
            return CleanList(list, s => s.TrimStart('*', '.'));
        }

        /// <summary>Site list as "example.com video.org": scheme, "www." and any path dropped, lower case.</summary>
        public static string CleanWebsites(string list)
        {
            return CleanList(list, s =>
            {
                s = Regex.Replace(s, @"^[a-z][a-z0-9+.-]*://", "");
                if (s.StartsWith("www.")) s = s.Substring(4);
                int slash = s.IndexOf('/');
                return slash >= 0 && !s.Contains("?") ? s.Substring(0, slash) : s;
            });
        }

        static string CleanList(string list, Func<string, string> clean)
        {
            if (list == null)
                return string.Empty;
            var items = list.ToLowerInvariant().Split(new[] { ' ', ',', ';', '\r', '\n', '\t' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(clean).Where(s => s.Length > 0).Distinct();
            return string.Join(" ", items);
        }

        public static bool IsAutoStart()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RunKey))
            {
                return key != null && key.GetValue("lanlevex") != null;
            }
        }

        public static void SetAutoStart(string name, string path)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RunKey))
            {
                key.SetValue(name, path);
            }
        }

        public static void UnSetAutoStart(string name)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RunKey, true))
            {
                if (key != null)
                    key.DeleteValue(name, false);
            }
        }
    }
}
