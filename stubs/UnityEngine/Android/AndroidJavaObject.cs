// Stand-in for Unity's Android bridge (UnityEngine.AndroidJavaObject, AndroidJavaClass,
// AndroidJavaRunnable): there is no Java device behind it. Each call or field read is logged and
// answers its type's default, except that a Java object is answered with an empty stand-in object,
// so that a chain of calls goes on to its end.
using System;

namespace UnityEngine
{
	public delegate void AndroidJavaRunnable();

	public class AndroidJavaObject : IDisposable
	{
		readonly string _className;

		public AndroidJavaObject(string className, params object[] args)
		{
			_className = className;
		}

		T Answer<T>(string what, string name)
		{
			Debug.Log("Android bridge: no device for " + _className + "." + name + " (" + what + "), answering " + typeof(T).Name + "'s default");
			if (typeof(T) == typeof(AndroidJavaObject))
			{
				return (T)(object)new AndroidJavaObject(_className + "." + name);
			}
			return default(T);
		}

		public void Call(string methodName, params object[] args)
		{
			Answer<object>("call", methodName);
		}

		public T Call<T>(string methodName, params object[] args)
		{
			return Answer<T>("call", methodName);
		}

		public void CallStatic(string methodName, params object[] args)
		{
			Answer<object>("static call", methodName);
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			return Answer<T>("static call", methodName);
		}

		public T Get<T>(string fieldName)
		{
			return Answer<T>("field", fieldName);
		}

		public T GetStatic<T>(string fieldName)
		{
			return Answer<T>("static field", fieldName);
		}

		public void Dispose()
		{
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}
}
