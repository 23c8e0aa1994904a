using System;
using System.IO;
using System.Reflection;

namespace DownLoad
{
    public static class Shortcut
    {
        /// <summary>
        /// 在桌面创建名为 name 的快捷方式，指向 targetPath。Windows 上为 .lnk（WScript.Shell），
        /// 其他系统上为 .desktop 文件
        /// </summary>
        public static string CreateDesktopShortcut(string targetPath, string name, string description, string iconLocation)
        {
            string desktop = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            Directory.CreateDirectory(desktop);
            string dir = Path.GetDirectoryName(targetPath);
            if (Environment.OSVersion.Platform != PlatformID.Unix)
            {
                string lnk = Path.Combine(desktop, name + ".lnk");
                object shell = Activator.CreateInstance(Type.GetTypeFromProgID("WScript.Shell"));
                object link = shell.GetType().InvokeMember("CreateShortcut", BindingFlags.InvokeMethod, null, shell, new object[] { lnk });
                Type t = link.GetType();
                t.InvokeMember("TargetPath", BindingFlags.SetProperty, null, link, new object[] { targetPath });
                t.InvokeMember("WorkingDirectory", BindingFlags.SetProperty, null, link, new object[] { dir });
                t.InvokeMember("Description", BindingFlags.SetProperty, null, link, new object[] { description });
                if (iconLocation.Length > 0)
                {
                    t.InvokeMember("IconLocation", BindingFlags.SetProperty, null, link, new object[] { iconLocation });
                }
                t.InvokeMember("Save", BindingFlags.InvokeMethod, null, link, null);
                return lnk;
            }
            string file = Path.Combine(desktop, name + ".desktop");
            File.WriteAllText(file, "[Desktop Entry]\nType=Application\nName=" + name + "\nComment=" + description
                + "\nExec=\"" + targetPath + "\"\nPath=" + dir + "\nIcon=" + iconLocation + "\n");
            return file;
        }
    }
}
