/// <summary>
/// Other names the callers use for Singleton&lt;T&gt;. Both inherit its static holder, so
/// Singleton&lt;T&gt;, AntSingleton&lt;T&gt; and SingletonHolder&lt;T&gt; hand out the same one T.
/// </summary>
public class AntSingleton<T> : Singleton<T> where T : class, new()
{
	public static T Instance
	{
		get { return GetInstance(); }
	}
}

public class SingletonHolder<T> : Singleton<T> where T : class, new()
{
}
