/*
 * Lazily creates one shared T on the first call, then returns it.
 */
using System;

public class Singleton<T> where T : class, new()
{
	private static T instance;

	public static T GetInstance()
	{
		if ((object)instance == null)
		{
			instance = (T)Activator.CreateInstance(typeof(T));
		}
		return instance;
	}
}
