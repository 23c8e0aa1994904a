using System;
using System.IO;
using System.Runtime.InteropServices;

namespace ant.download.api
{
    public enum FolderKind
    {
        Downloads
    }

    /// <summary>Known user folders (SHGetKnownFolderPath); off Windows the folder under the user's home.</summary>
    public static class FolderPaths
    {
        static readonly Guid DownloadsId = new Guid("374DE290-123F-4565-9164-39C4925E467B");

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        static extern int SHGetKnownFolderPath([MarshalAs(UnmanagedType.LPStruct)] Guid id, uint flags, IntPtr token, out string path);

        public static string GetFolder(FolderKind kind)
        {
            string path;
            try
            {
                if (SHGetKnownFolderPath(DownloadsId, 0, IntPtr.Zero, out path) == 0)
                    return path;
            }
            catch (DllNotFoundException)
            {
            }
            catch (EntryPointNotFoundException)
            {
            }
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads");
        }
    }
}
