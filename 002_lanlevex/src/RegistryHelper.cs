/*
 * Reads and writes one file-type key under HKEY_CLASSES_ROOT, given as a backslash-separated path
 * relative to that root. ShellVerb's public getters and setters forward to protected Read and
 * Write methods, most of which first require the key to exist and throw otherwise; plain values go
 * through RegistryAccess, which walks the path one segment at a time, and most writes then call
 * SettingsSaver.Save. AddEntry rebuilds the key from scratch: delete, create, then description,
 * flags and the Shell subkeys holding each handler's Command. IconReference holds an icon path
 * plus index, and HandlerEntry a named command.
 */
using System;
using Microsoft.Win32;

public sealed class ShellVerb
{
    protected string keyPath;

    private RegistryAccess _regProvider = new RegistryAccess();

    public ShellVerb(string path)
    {
        keyPath = path;
    }

    /// <summary>
    /// True when the key carries the ICustomDownloaderFileType marker value, whatever its data;
    /// throws if the key does not exist.
    /// </summary>
    public bool GetEnabled()
    {
        return HasValue();
    }

    public void SetEnabled(bool value)
    {
        SetEnabledValue(value);
    }

    public string Description
    {
        get { return ReadDescription(); }
        set { WriteDescription(value); }
    }

    public FileTypeFlags GetFlags()
    {
        return ReadFlags();
    }

    public void SetFlags(FileTypeFlags value)
    {
        WriteFlags(value);
    }

    public IconReference GetIcon()
    {
        return ReadIcon();
    }

    public void SetIcon(IconReference value)
    {
        WriteIcon(value);
    }

    public HandlerEntry[] GetHandlers()
    {
        return ReadHandlers();
    }

    public void SetHandlers(HandlerEntry[] value)
    {
        WriteHandlers(value);
    }

    public string GetKeyPath()
    {
        return keyPath;
    }

    public bool Exists()
    {
        RegistryKey root = Microsoft.Win32.Registry.ClassesRoot;
        try
        {
            // An empty path returns false before the registry is touched; any exception while
            // opening is printed and treated as a missing key.
            if (keyPath == string.Empty)
                return false;

            RegistryKey reg = root.OpenSubKey(keyPath);
            if (reg == null)
                return false;
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.ToString());
            return false;
        }
        return true;
    }

    public void Create()
    {
        if (Exists())
            return;

        RegistryKey rootKey = Microsoft.Win32.Registry.ClassesRoot;
        // CreateSubKey creates every missing segment of a nested path.
        rootKey.CreateSubKey(keyPath);
    }

    public ShellVerb AddHandler(HandlerEntry handlerToAdd)
    {
        return AddEntry(string.Empty, FileTypeFlags.None, new HandlerEntry[] { handlerToAdd });
    }

    public ShellVerb AddHandlers(HandlerEntry[] handlersToAdd)
    {
        return AddEntry(string.Empty, FileTypeFlags.None, handlersToAdd);
    }

    public ShellVerb AddNamedHandler(string description, HandlerEntry handlerToAdd)
    {
        return AddEntry(description, FileTypeFlags.None, new HandlerEntry[] { handlerToAdd });
    }

    public ShellVerb AddNamedHandlers(string description, HandlerEntry[] handlersToAdd)
    {
        return AddEntry(description, FileTypeFlags.None, handlersToAdd);
    }

    public ShellVerb AddEntryWithFlags(string description, FileTypeFlags flags, HandlerEntry handlerToAdd)
    {
        return AddEntry(description, flags, new HandlerEntry[] { handlerToAdd });
    }

    /// <summary>
    /// Replaces any existing key wholesale, so values and subkeys not rewritten here are lost. An
    /// empty description or FileTypeFlags.None is skipped, while handlers are written on every
    /// call; a null handler array makes WriteHandlers throw after the key has already been
    /// recreated.
    /// </summary>
    public ShellVerb AddEntry(string description, FileTypeFlags flags, HandlerEntry[] handlersToAdd)
    {
        if (Exists())
            Delete();

        Create();

        if (description != string.Empty)
            Description = description;

        if (flags != FileTypeFlags.None)
            SetFlags(flags);
        
        SetHandlers(handlersToAdd);

        return this;
    }

    protected bool HasValue()
    {
        if (Exists() == false)
            throw new Exception("File type not defined");

        RegistryKey rootKey = Microsoft.Win32.Registry.ClassesRoot;
        RegistryKey key = rootKey.OpenSubKey(keyPath);
        // The fallback NO is returned when the value is absent, so a stored value whose text is
        // exactly NO also reads as disabled.
        object val = key.GetValue("ICustomDownloaderFileType", "NO");

        if (val.ToString() == "NO")
            return false;

        return true;
    }

    protected void SetEnabledValue(bool value)
    {
        if (Exists() == false)
            throw new Exception("File type not defined");

        // Enabling writes the marker as an empty string, which HasValue reads as present;
        // disabling deletes it, and deleting an absent value is not an error.
        if (value == true)
            _regProvider.WriteValue(keyPath, "ICustomDownloaderFileType", string.Empty);
        else
            _regProvider.DeleteValue(keyPath, "ICustomDownloaderFileType");

        SettingsSaver.Save();
    }

    protected string ReadDescription()
    {
        if (Exists() == false)
            throw new Exception("File type not defined");

        // An empty value name addresses the key's default value.
        object val = _regProvider.ReadValue(keyPath, string.Empty);

        if (val == null)
            return string.Empty;

        return val.ToString();
    }

    protected void WriteDescription(string value)
    {
        if (Exists() == false)
            throw new Exception("File type not defined");

        _regProvider.WriteValue(keyPath, string.Empty, value);

        SettingsSaver.Save();
    }

    protected FileTypeFlags ReadFlags()
    {
        if (Exists() == false)
            throw new Exception("File type not defined");

        object val = _regProvider.ReadValue(keyPath, "EditFlags");

        if (val == null)
            return FileTypeFlags.None;

        // Flags may be stored as a DWORD or as binary data; binary is converted to an int first.
        // On a little-endian machine the bytes 01 00 00 00 become 1.
        if (val is byte[])
        {
            int tmp;

            if (ByteToInt32((byte[])val, out tmp))
                val = tmp;
            else
                return FileTypeFlags.None;
        }

        try
        {
            // Anything Convert.ToUInt32 cannot take, such as a negative int from four bytes with
            // the top bit set, is printed and falls through to None.
            return (FileTypeFlags)Convert.ToUInt32(val);
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.ToString());
        }

        return FileTypeFlags.None;
    }

    protected void WriteFlags(FileTypeFlags value)
    {
        if (Exists() == false)
            throw new Exception("File type not defined");

        // Passed as the enum, so RegistryAccess keeps the stored kind: a DWORD when the value is
        // new or already a DWORD, four little-endian bytes when binary, a 0x-prefixed hex string
        // when a string.
        _regProvider.WriteValue(keyPath, "EditFlags", value);

        SettingsSaver.Save();
    }

    protected IconReference ReadIcon()
    {
        if (Exists() == false)
            throw new Exception("File type not defined");

        object val = _regProvider.ReadValue(keyPath, "OpenWithProgids");

        // An absent value yields the shared Empty instance; otherwise IconReference.Parse reads
        // the text and throws if the index part is not an integer.
        if (val == null)
            return IconReference.Empty;

        return IconReference.Parse(val.ToString());
    }

    protected void WriteIcon(IconReference value)
    {
        if (Exists() == false)
            throw new Exception("File type not defined");

        // Writing Empty leaves any stored icon in place and skips the save.
        if (value != IconReference.Empty)
        {
            _regProvider.WriteValue(keyPath, "OpenWithProgids", value.ToString());

            SettingsSaver.Save();
        }
    }

    protected HandlerEntry[] ReadHandlers()
    {
        if (Exists() == false)
            throw new Exception("File type not defined");

        RegistryKey tempKey, tempKey2, tempKey3;

        RegistryKey rootKey = Microsoft.Win32.Registry.ClassesRoot;

        tempKey = rootKey.OpenSubKey(keyPath);

        System.Collections.Generic.List<HandlerEntry> actions = new System.Collections.Generic.List<HandlerEntry>();

        // Each Shell subkey that has a Command subkey becomes one entry named after that subkey,
        // with the command's default value read unexpanded so environment references come back
        // exactly as stored. Subkeys without Command are skipped, and a key with no Shell subkey
        // yields an empty array.
        tempKey = tempKey.OpenSubKey("Shell", false);
        if (tempKey != null)
        {
            string[] actionNames = tempKey.GetSubKeyNames();
            foreach (string name in actionNames)
            {
                tempKey2 = tempKey.OpenSubKey(name);
                if (tempKey2 != null)
                {
                    tempKey3 = tempKey2.OpenSubKey("Command");
                    if (tempKey3 != null)
                    {
                        string command = (string)tempKey3.GetValue(string.Empty, string.Empty, RegistryValueOptions.DoNotExpandEnvironmentNames);
                        actions.Add(new HandlerEntry(name, command));
                    }
                }
            }
            tempKey.Close();
        }
        rootKey.Close();

        return actions.ToArray();
    }

    protected void WriteHandlers(HandlerEntry[] value)
    {
        if (Exists() == false)
            throw new Exception("File type not defined");

        RegistryKey rootKey = Microsoft.Win32.Registry.ClassesRoot;
        RegistryKey thisKey = rootKey.OpenSubKey(keyPath, true);
        RegistryKey keyShell = thisKey.OpenSubKey("Shell", true);

        // The whole Shell subtree is deleted and rebuilt, so handlers absent from the array are
        // removed.
        if (keyShell != null)
            thisKey.DeleteSubKeyTree("Shell");

        keyShell = thisKey.CreateSubKey("Shell");

        foreach (HandlerEntry action in value)
        {
            // Names are lower-cased; since registry key names ignore case, two entries differing
            // only in case land in one subkey holding the later command.
            RegistryKey actionKey = keyShell.CreateSubKey(action.Name.ToLower());
            RegistryKey commandKey = actionKey.CreateSubKey("Command");
            // Stored as an expandable string so environment references expand when the command is
            // used.
            commandKey.SetValue(string.Empty, action.GetCommand(), RegistryValueKind.ExpandString);
            commandKey.Close();
            actionKey.Close();
        }

        SettingsSaver.Save();
    }

    /// <summary>
    /// Adds or replaces a single handler and leaves the others alone; unlike WriteHandlers it keeps
    /// the name's case and does not check Exists first.
    /// </summary>
    protected void PersistHandler(HandlerEntry value)
    {
        RegistryKey rootKey = Microsoft.Win32.Registry.ClassesRoot;
        RegistryKey shellKey = rootKey.OpenSubKey(keyPath).OpenSubKey("Shell", true);
        if (shellKey == null)
            shellKey = rootKey.OpenSubKey(keyPath, true).CreateSubKey("Shell");

        RegistryKey actionKey = shellKey.OpenSubKey(value.Name, true);
        if (actionKey == null)
            actionKey = shellKey.CreateSubKey(value.Name);

        // shellKey is reused for the action key, and the Command key is opened or created beneath
        // it.
        shellKey = actionKey;

        RegistryKey commandKey = shellKey.OpenSubKey("Command", true);
        if (commandKey == null)
            commandKey = shellKey.CreateSubKey("Command");

        commandKey.SetValue(string.Empty, value.GetCommand(), RegistryValueKind.ExpandString);
        commandKey.Close();

        shellKey.Close();

        rootKey.Close();

        SettingsSaver.Save();
    }

    protected void DeleteHandler(string actionToRemove)
    {
        RegistryKey tempKey;

        RegistryKey rootKey = Microsoft.Win32.Registry.ClassesRoot;

        tempKey = rootKey.OpenSubKey(keyPath);
        tempKey = tempKey.OpenSubKey("Shell", true);

        if (tempKey == null)
            throw new RegistryException("No Action to Remove!");

        string[] actions = tempKey.GetSubKeyNames();
        foreach (string action in actions)
        {
            // Case-sensitive match, so a handler that WriteHandlers stored under a lower-cased
            // name is found only if the given name is lower-case too. No match removes nothing but
            // still saves.
            if (action == actionToRemove)
            {
                tempKey.DeleteSubKeyTree(actionToRemove);
                break;
            }
        }
        tempKey.Close();
        rootKey.Close();

        SettingsSaver.Save();
    }

    public void Delete()
    {
        if (Exists() == false)
            throw new Exception(StringTable.GetString(-1412741117));

        RegistryKey rootKey = Microsoft.Win32.Registry.ClassesRoot;
        // Removes the key with all its subkeys; like Create, it does not call SettingsSaver.Save.
        rootKey.DeleteSubKeyTree(keyPath);
    }

    public void WriteHandler(HandlerEntry value)
    {
        PersistHandler(value);
    }

    public void RemoveHandler(HandlerEntry actionToRemove)
    {
        // A null entry throws NullReferenceException explicitly instead of failing on the Name
        // access.
        if (actionToRemove == null)
            throw new NullReferenceException();

        RemoveHandlerNamed(actionToRemove.Name);
    }

    public void RemoveHandlerNamed(string actionName)
    {
        DeleteHandler(actionName);
    }

    private bool ByteToInt32(byte[] byteValue, out int value)
    {
        try
        {
            // Zero bytes reports failure with -1; one byte is taken as its unsigned value; two or
            // three bytes make BitConverter throw, which is caught and reported as failure with 0;
            // four or more read the first four bytes in machine byte order.
            if (byteValue.Length == 0)
            {
                value = -1;
                return false;
            }
            else if (byteValue.Length == 1)
            {
                value = byteValue[0];
            }
            else
            {
                value = BitConverter.ToInt32(byteValue, 0);
            }

            return true;
        }
        catch
        {
        }

        value = 0;
        return false;
    }
}

public sealed class IconReference
{
    private string _path;

    private int _index;

    public IconReference(string path, int index)
    {
        _path = path;

        _index = index;
    }

    public IconReference(string path)
    {
        _path = path;

        _index = 0;
    }

    public IconReference()
    {
        _path = string.Empty;

        _index = 0;
    }

    /// <summary>
    /// Shared instance with an empty path and index 0. Equality is by value, so Parse of an empty
    /// string returns an equal object.
    /// </summary>
    public static readonly IconReference Empty = new IconReference();

    public int GetIndex()
    {
        return _index;
    }

    public void SetIndex(int value)
    {
        _index = value;
    }

    public string GetPath()
    {
        return _path;
    }

    public void SetPath(string value)
    {
        _path = value;
    }

    public override string ToString()
    {
        // Uses the same separator string that Parse splits on, so ToString and Parse round-trip a
        // path without that separator.
        return _path + StringTable.GetString(-1412740877) + _index.ToString();
    }

    public static IconReference Parse(string value)
    {
        if (value == string.Empty)
            return new IconReference(string.Empty);

        // When the text starts and ends with the same table string and is longer than three
        // characters, its first and last characters are removed.
        if (value.StartsWith(StringTable.GetString(-1412740869)) && value.EndsWith(StringTable.GetString(-1412740869)) && value.Length > 3)
            value = value.Substring(1, value.Length - 2);

        string iconPath;
        int iconIndex = 0;
        // Splits at the first separator; everything after it must parse as an int or int.Parse
        // throws. With no separator, for example a plain file path, the whole text is the path and
        // the index is 0.
        int separator = value.IndexOf(StringTable.GetString(-1412740877));

        if (separator == -1)
            separator = value.Length;
        else
            iconIndex = int.Parse(value.Substring(separator + 1));

        iconPath = value.Substring(0, separator);

        return new IconReference(iconPath, iconIndex);
    }

    public static bool operator ==(IconReference left, IconReference right)
    {
        // Value equality on path and index; two nulls are equal and a null never equals a
        // non-null.
        if ((object)left == null && (object)right == null)
            return true;

        if ((object)left == null || (object)right == null)
            return false;

        if (left._path == right._path && left._index == right._index)
            return true;

        return false;
    }

    public static bool operator !=(IconReference left, IconReference right)
    {
        return !(left == right);
    }

    public override bool Equals(object obj)
    {
        return this == obj as IconReference;
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }
}

/// <summary>
/// Name is the Shell subkey name and GetCommand the default value of its Command subkey, as
/// ReadHandlers builds them.
/// </summary>
public sealed class HandlerEntry
{
    private string _command;

    private string _key;

    public HandlerEntry(string key, string command)
    {
        _key = key;

        _command = command;
    }

    public string GetCommand()
    {
        return _command;
    }

    public string Name
    {
        get { return _key; }
    }
}

internal sealed class RegistryAccess
{
    public RegistryAccess()
    {
    }

    public object ReadValue(string subKey, string value)
    {
        RegistryKey root = Microsoft.Win32.Registry.ClassesRoot; //HKEY_CLASSES_ROOT

        // Opens the path one segment at a time from HKEY_CLASSES_ROOT, read-only, and returns the
        // named value from the last segment unexpanded, or null if any segment or the value is
        // missing.
        string[] subKeys = subKey.Split(new char[] { '\\' });
        if (subKeys == null || subKeys.Length == 0)
            return null;

        for (int i = 0; i < subKeys.Length; ++i)
        {
            root = root.OpenSubKey(subKeys[i]);
            if (root == null)
                return null;

            if (i == subKeys.Length - 1)
                return root.GetValue(value, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
        }

        return null;
    }

    public void WriteValue(string subKey, string value, object oValue)
    {
        RegistryKey root = Microsoft.Win32.Registry.ClassesRoot; //HKEY_CLASSES_ROOT

        RegistryKey parent = root;

        string[] subKeys = subKey.Split(new char[] { '\\' });
        if (subKeys == null || subKeys.Length == 0)
            return;

        for (int i = 0; i < subKeys.Length; ++i)
        {
            // Each segment is opened writable and created under the previous key when missing, so
            // the whole path exists afterwards.
            root = root.OpenSubKey(subKeys[i], true);
            if (root == null)
            {
                root = parent.CreateSubKey(subKeys[i]);
            }

            if (i == subKeys.Length - 1)
            {
                // Strings are written as REG_SZ and Guids in braced form; any other type is
                // ignored. A uint or enum follows the kind already stored, and an existing value
                // of any kind other than DWORD, binary or string is left unchanged.
                if (oValue is string)
                {
                    root.SetValue(value, oValue.ToString());
                }
                else if (oValue is uint || oValue.GetType().IsEnum)
                {
                    object o = root.GetValue(value, null);
                    if (o == null)
                    {
                        root.SetValue(value, oValue, RegistryValueKind.DWord);
                    }
                    else
                    {
                        RegistryValueKind valueKind = root.GetValueKind(value);
                        if (valueKind == RegistryValueKind.DWord)
                        {
                            root.SetValue(value, oValue, RegistryValueKind.DWord);
                        }
                        else if (valueKind == RegistryValueKind.Binary)
                        {
                            uint temp = (uint)oValue;

                            byte[] datas = new byte[4];
                            // Little-endian split: 0x12345678 is stored as the bytes 78 56 34 12.
                            datas[0] = (byte)(temp & 0xff);
                            datas[1] = (byte)((temp & 0xff00) >> 8);
                            datas[2] = (byte)((temp & 0xff0000) >> 16);
                            datas[3] = (byte)((temp & 0xff000000) >> 24);

                            root.SetValue(value, datas, RegistryValueKind.Binary);
                        }
                        else if (valueKind == RegistryValueKind.String)
                        {
                            // Example: 255 is written as the text 0x000000ff.
                            root.SetValue(value, "0x" + ((uint)oValue).ToString("x8"));
                        }
                    }
                }
                else if (oValue is System.Guid)
                {
                    root.SetValue(value, ((System.Guid)oValue).ToString("B", null));
                }
            }

            parent = root;
        }

        if (root != null)
            root.Close();
    }

    public void DeleteValue(string subKey, string value)
    {
        RegistryKey root = Microsoft.Win32.Registry.ClassesRoot; //HKEY_CLASSES_ROOT

        string[] subKeys = subKey.Split(new char[] { '\\' });
        if (subKeys == null || subKeys.Length == 0)
            return;

        for (int i = 0; i < subKeys.Length; ++i)
        {
            // A missing segment or missing value ends the call quietly without an error.
            root = root.OpenSubKey(subKeys[i], true);
            if (root == null)
                return;

            if (i == subKeys.Length - 1)
                root.DeleteValue(value, false);
        }
    }
}

public sealed class RegistryException : System.ApplicationException
{
    public RegistryException()
    {
    }

    public RegistryException(string message)
        : base(message)
    {
    }

    public RegistryException(string message, Exception innerException)
        : base(message, innerException)
    {
    }
}
