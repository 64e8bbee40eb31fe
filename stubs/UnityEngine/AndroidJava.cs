// Stand-in for Unity (UnityEngine): AndroidJavaObject, AndroidJavaClass, AndroidJavaException,
// AndroidJNI, AndroidJNIHelper and jvalue. Every call goes to the C# stand-in of the Java class
// (stubs/Android, StandIn.JavaVM); raw pointers and method ids are handles in its table.
using System;
using StandIn;

namespace UnityEngine
{
	public class AndroidJavaException : Exception
	{
		public AndroidJavaException(string message) : base(message)
		{
		}
	}

	public class AndroidJavaObject : IDisposable
	{
		internal readonly Type JavaClass;
		internal readonly object Instance;
		IntPtr _raw, _rawClass;

		public AndroidJavaObject(string className, params object[] args)
		{
			JavaClass = JavaVM.Class(className);
			Instance = JavaVM.New(JavaClass, args);
		}

		internal AndroidJavaObject(Type javaClass, object instance)
		{
			JavaClass = javaClass;
			Instance = instance;
		}

		public void Call(string methodName, params object[] args) { JavaVM.Call(JavaClass, Instance, methodName, args, typeof(void)); }
		public T Call<T>(string methodName, params object[] args) { return JavaVM.Return<T>(JavaVM.Call(JavaClass, Instance, methodName, args, typeof(T))); }
		public void CallStatic(string methodName, params object[] args) { JavaVM.Call(JavaClass, null, methodName, args, typeof(void)); }
		public T CallStatic<T>(string methodName, params object[] args) { return JavaVM.Return<T>(JavaVM.Call(JavaClass, null, methodName, args, typeof(T))); }
		public T GetStatic<T>(string fieldName) { return JavaVM.Return<T>(JavaVM.GetStatic(JavaClass, fieldName)); }

		public IntPtr GetRawObject()
		{
			if (_raw == IntPtr.Zero)
				_raw = JavaVM.Handle(Instance);
			return _raw;
		}

		public IntPtr GetRawClass()
		{
			if (_rawClass == IntPtr.Zero)
				_rawClass = JavaVM.Handle(JavaClass);
			return _rawClass;
		}

		public void Dispose()
		{
			JavaVM.Release(_raw);
			JavaVM.Release(_rawClass);
			_raw = _rawClass = IntPtr.Zero;
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(JavaVM.Class(className), null)
		{
		}
	}

#pragma warning disable CS8981 // Unity's name
	/// <summary>
	/// Only the object field l is declared here, while Unity's jvalue also has the fields z, b, c,
	/// s, i, j, f and d for primitives.
	/// </summary>
	public struct jvalue
	{
		public IntPtr l;
	}

	public static class AndroidJNIHelper
	{
		public static IntPtr GetMethodID(IntPtr javaClass, string methodName, string signature)
		{
			return JavaVM.MethodId((Type)JavaVM.Deref(javaClass), methodName, signature);
		}

		public static jvalue[] CreateJNIArgArray(object[] args)
		{
			jvalue[] values = new jvalue[args.Length];
			for (int i = 0; i < args.Length; i++)
				values[i].l = args[i] is AndroidJavaObject o ? o.GetRawObject() : JavaVM.Handle(args[i]);
			return values;
		}
	}

	public static class AndroidJNI
	{
		public static IntPtr CallObjectMethod(IntPtr obj, IntPtr methodID, jvalue[] args)
		{
			return JavaVM.CallMethodId(obj, methodID, args);
		}
	}
}
