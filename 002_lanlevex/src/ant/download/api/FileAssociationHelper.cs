/*
 * Looks up the shell's type description for a file extension, such as the text shown for a file
 * type, and caches each answer. GetShellFileInfo calls SHGetFileInfo with the use-file-attributes
 * flag, so the shell answers from the extension alone and no file has to exist.
 * GetFileTypeDescription puts a lock-guarded dictionary in front of that call.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace ant.download.api {
    internal class FileAssociationHelper {
        private const uint SHGFI_FILE_ATTRIBUTE_NORMAL = 0x80;
        private const uint SHGFI_USEFILEATTRIBUTES = 0x10;
        private const uint SHGFI_TYPENAME = 0x400;
        /// <summary>
        /// Keyed by the exact string passed in, so ".MP4" and ".mp4" are separate entries. Only
        /// successful lookups are stored, so a failed extension is asked again on every call.
        /// </summary>
        private static Dictionary<string, string> _associationCache = new Dictionary<string, string>();
        private static object _lock = new object();

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct SHFILEINFO {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            /// <summary>
            /// Fixed-size inline buffers, matching the native structure's layout so that
            /// Marshal.SizeOf gives the size the shell expects.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }

        [DllImport("shell32.dll", EntryPoint = "SHGetFileInfo", CharSet = CharSet.Unicode)]
        internal static extern IntPtr SHGetFileInfo(string pszPath, uint
            dwFileAttributes, out
            SHFILEINFO psfi, uint cbSizeFileInfo, uint uFlags);

        public static SHFILEINFO? GetShellFileInfo(string extention) {
            SHFILEINFO shinfo;
            // With the type-name flag, a nonzero return means success and szTypeName is filled.
            // Zero means failure, reported to the caller as null.
            if (SHGetFileInfo(extention, SHGFI_FILE_ATTRIBUTE_NORMAL, out shinfo, (uint)Marshal.SizeOf(typeof(SHFILEINFO)), SHGFI_USEFILEATTRIBUTES | SHGFI_TYPENAME) != System.IntPtr.Zero) {
                return shinfo;
            }
            return null;
        }

        public static string GetFileTypeDescription(string extention) {
            lock (_lock) {
                if (_associationCache.ContainsKey(extention)) {
                    return _associationCache[extention];
                }
            }

            // The shell call runs outside the lock, so two threads that miss the cache at once may
            // both query it. Both store the same value, and the second write simply replaces the
            // first.
            var info = GetShellFileInfo(extention);
            if (info != null) {
                lock (_lock) {
                    _associationCache[extention] = info.Value.szTypeName;
                }
                return info.Value.szTypeName;
            }

            return null;
        }
    }
}
