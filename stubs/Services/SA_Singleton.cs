// Stand-in for the Android native plugin's singleton accessor; a plain stand-in: one shared
// instance per type, made on first use. Tests may assign a fresh one to start over.
public static class SA_Singleton<T> where T : new()
{
	public static T instance = new T();
}
