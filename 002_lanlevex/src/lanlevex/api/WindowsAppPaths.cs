using Microsoft.Win32;
using System;

namespace lanlevex.api
{
    public class WindowsAppPaths
    {

        public bool IsInstalled(string exe)
        {
            try
            {
                return Get(exe) != null;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Gets the path to an app.
        /// </summary>
        /// <param name="exe">The name of the executable including .exe.</param>
        /// <returns>Returns null if it can't find it, otherwise returns full path.</returns>
        public static string Get(string exe)
        {
            try
            {
                // Example: "chrome.exe" reads HKLM\Software\Microsoft\Windows\CurrentVersion\App
                // Paths\chrome.exe.
                string subKey = string.Format("Software\\Microsoft\\Windows\\CurrentVersion\\App Paths\\{0}", exe);
                RegistryKey key = Registry.LocalMachine.OpenSubKey(subKey);
                if (key == null)
                    return null;

                // The empty name reads the key's default value, which holds the full executable
                // path.
                return key.GetValue("") as string;
            }
            catch (Exception)
            {
                return null;
            }
        }


    }
}
