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
            FileAssociationHelper.SHFILEINFO info;
            FileAssociationHelper.SHGetFileInfo(path, attributes, out info, (uint)Marshal.SizeOf(typeof(FileAssociationHelper.SHFILEINFO)), SHGFI_ICON | flags);
            if (info.hIcon == IntPtr.Zero)
                return null;
            var icon = (Icon)Icon.FromHandle(info.hIcon).Clone();
            DestroyIcon(info.hIcon);
            return icon;
        }
    }
}
