using System;
using System.Runtime.InteropServices;

/// <summary>
/// Tells the shell that file associations changed, after ShellVerb writes under HKEY_CLASSES_ROOT.
/// </summary>
public static class SettingsSaver
{
    private const int SHCNE_ASSOCCHANGED = 0x08000000;
    private const uint SHCNF_IDLIST = 0x0000;

    [DllImport("shell32.dll")]
    private static extern void SHChangeNotify(int wEventId, uint uFlags, IntPtr dwItem1, IntPtr dwItem2);

    public static void Save()
    {
        SHChangeNotify(SHCNE_ASSOCCHANGED, SHCNF_IDLIST, IntPtr.Zero, IntPtr.Zero);
    }
}
