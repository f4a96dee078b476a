// Stand-in for UnityEngine: AndroidJavaObject and AndroidJavaClass; a desktop player has no Java VM, so every call reaches nothing and answers the default value.
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args)
		{
			Debug.Log("AndroidJavaObject " + className + ": no Java VM in a desktop player");
		}

		public void Call(string methodName, params object[] args)
		{
		}

		public T Call<T>(string methodName, params object[] args)
		{
			return default(T);
		}

		public void CallStatic(string methodName, params object[] args)
		{
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			return default(T);
		}

		public T GetStatic<T>(string fieldName)
		{
			return default(T);
		}

		/// <summary>
		/// Does nothing in this stub, whereas in Unity Dispose releases the reference to the Java
		/// object.
		/// </summary>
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
