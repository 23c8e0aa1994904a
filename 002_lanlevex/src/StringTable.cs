using System.Globalization;

/// <summary>
/// The program's hidden string table. Its data is not part of the sources, so a lookup answers the
/// key's own number as text; the two names are the call forms the callers use.
/// </summary>
public static class StringTable
{
	public static string Get(int id)
	{
		return id.ToString(CultureInfo.InvariantCulture);
	}

	public static string GetString(int id)
	{
		return Get(id);
	}
}

/// <summary>
/// Second name under which the callers reach the same hidden string table (one key space).
/// </summary>
public static class StringLookup
{
	public static string Get(int id)
	{
		return StringTable.Get(id);
	}
}
