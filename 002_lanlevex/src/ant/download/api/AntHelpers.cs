using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ant.download.api
{
    /// <summary>
    /// The user's data folder (settings, languages, themes) and the protection of stored passwords.
    /// </summary>
    public static class AntHelpers
    {
        static string userDataFolder;

        /// <summary>%APPDATA%\LanleVex unless set to another folder.</summary>
        public static string UserDataFolder
        {
            get { return userDataFolder ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "LanleVex"); }
            set { userDataFolder = value; }
        }

        /// <summary>Encrypts the text for the current Windows user (DPAPI), as base64.</summary>
        public static string Protect(string text)
        {
            return Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(text), null, DataProtectionScope.CurrentUser));
        }

        public static string Unprotect(string protectedText)
        {
            return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(protectedText), null, DataProtectionScope.CurrentUser));
        }
    }
}
