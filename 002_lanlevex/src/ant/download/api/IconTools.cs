using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace ant.download.api
{
    /// <summary>Size of a shell icon.</summary>
    public enum ShellIconSize
    {
        LargeIcon = 0,
        SmallIcon = 1
    }

    /// <summary>
    /// Shell icons for a file type or a path (SHGetFileInfo); null when the shell has none.
    /// </summary>
    static class IconTools
    {
        const uint SHGFI_ICON = 0x100, SHGFI_USEFILEATTRIBUTES = 0x10, FILE_ATTRIBUTE_NORMAL = 0x80;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        struct SHFILEINFO
        {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, uint uFlags);

        [DllImport("user32.dll")]
        static extern bool DestroyIcon(IntPtr hIcon);

        public static Icon GetIconForExtension(string extension, ShellIconSize size)
        {
            return Get(extension, FILE_ATTRIBUTE_NORMAL, SHGFI_USEFILEATTRIBUTES | (uint)size);
        }

        public static Icon GetIconForFile(string path, ShellIconSize size)
        {
            return Get(path, 0, (uint)size);
        }

        static Icon Get(string path, uint attributes, uint flags)
        {
            var info = new SHFILEINFO();
            SHGetFileInfo(path, attributes, ref info, (uint)Marshal.SizeOf(info), SHGFI_ICON | flags);
            if (info.hIcon == IntPtr.Zero)
                return null;
            var icon = (Icon)Icon.FromHandle(info.hIcon).Clone();
            DestroyIcon(info.hIcon);
            return icon;
        }
    }
}
