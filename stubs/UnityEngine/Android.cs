// Stands in for UnityEngine's Android Java bridge. No Java runs here: on Android the answers are those of a
// plain phone (not a TV); on any other platform, as in the engine, there is no Java and making an object throws.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		static readonly Dictionary<string, object> answers = new Dictionary<string, object>
		{
			{ "UI_MODE_TYPE_TELEVISION", 4 },
			{ "getCurrentModeType", 1 }
		};

		public AndroidJavaObject(string className, params object[] args)
		{
			if (Application.platform != RuntimePlatform.Android)
				throw new Exception("AndroidJavaObject " + className + ": no Java on " + Application.platform);
		}

		public T GetStatic<T>(string fieldName) { return Answer<T>(fieldName); }
		public T Get<T>(string fieldName) { return Answer<T>(fieldName); }
		public T Call<T>(string methodName, params object[] args) { return Answer<T>(methodName); }
		public void Call(string methodName, params object[] args) { }
		public IntPtr GetRawObject() { return IntPtr.Zero; }
		public void Dispose() { }

		static T Answer<T>(string name)
		{
			object v;
			if (answers.TryGetValue(name, out v) && v is T)
				return (T)v;
			return typeof(AndroidJavaObject).IsAssignableFrom(typeof(T)) ? (T)(object)new AndroidJavaObject(name) : default(T);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}

#pragma warning disable CS8981
	public struct jvalue
	{
	}

	public static class AndroidJNI
	{
		public static IntPtr FindClass(string name) { return IntPtr.Zero; }
		public static IntPtr CallObjectMethod(IntPtr obj, IntPtr methodID, jvalue[] args) { return IntPtr.Zero; }
		public static string CallStringMethod(IntPtr obj, IntPtr methodID, jvalue[] args) { return null; }
	}

	public static class AndroidJNIHelper
	{
		public static IntPtr GetMethodID(IntPtr javaClass, string methodName, string signature) { return IntPtr.Zero; }
	}
}
