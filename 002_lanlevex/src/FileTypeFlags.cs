using System;

/// <summary>
/// The EditFlags value of a file type key under HKEY_CLASSES_ROOT (read and written by ShellVerb).
/// </summary>
[Flags]
public enum FileTypeFlags : uint
{
    None = 0
}
