// Stand-in for the device's Java VM behind Unity's AndroidJava*/JNI calls. The Java class a.b.C is
// the C# class StandIn.Java.a.b.C in this folder (java.lang.String is a C# string); its public
// members are called by name, argument types and return type, else AndroidJavaException as on a
// device. Raw JNI pointers are handles into a table.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace StandIn
{
	static class JavaVM
	{
		const string Prefix = "StandIn.Java.";
		static readonly Dictionary<IntPtr, object> Handles = new Dictionary<IntPtr, object>();
		static readonly Dictionary<string, IntPtr> MethodIds = new Dictionary<string, IntPtr>();
		static long _next;

		internal static Type Class(string name)
		{
			Type type = name == "java.lang.String" ? typeof(string) : typeof(JavaVM).Assembly.GetType(Prefix + name);
			if (type == null)
				throw new AndroidJavaException("java.lang.ClassNotFoundException: " + name);
			return type;
		}

		internal static string Name(Type type)
		{
			return type == typeof(string) ? "java.lang.String" : type.FullName.StartsWith(Prefix) ? type.FullName.Substring(Prefix.Length) : type.FullName;
		}

		internal static object New(Type type, object[] args)
		{
			args = Unwrap(args);
			if (type == typeof(string) && args.Length == 1 && (args[0] == null || args[0] is string))
				return args[0];
			ConstructorInfo ctor = type.GetConstructors().FirstOrDefault(c => Fits(c.GetParameters(), args));
			if (ctor == null)
				throw new AndroidJavaException("java.lang.NoSuchMethodError: no constructor of " + Name(type) + " for " + args.Length + " arguments");
			return ctor.Invoke(BindingFlags.DoNotWrapExceptions, null, args, null);
		}

		/// <summary>A call through AndroidJavaObject: recorded in Android.Calls, then run.</summary>
		internal static object Call(Type type, object target, string name, object[] args, Type returns)
		{
			args = Unwrap(args);
			MethodInfo method = Find(type, target, name, args, returns);
			Android.Record(Name(type), name, args, type.IsDefined(typeof(LoggedAttribute)));
			return method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
		}

		static MethodInfo Find(Type type, object target, string name, object[] args, Type returns)
		{
			BindingFlags flags = BindingFlags.Public | (target == null ? BindingFlags.Static : BindingFlags.Instance);
			MethodInfo method = type.GetMethods(flags).FirstOrDefault(m => m.Name == name && m.DeclaringType.FullName.StartsWith(Prefix) && Fits(m.GetParameters(), args)
				&& (m.ReturnType == returns || returns == typeof(AndroidJavaObject) && !m.ReturnType.IsValueType));
			if (method == null)
				throw new AndroidJavaException("java.lang.NoSuchMethodError: no " + (target == null ? "static " : "") + "method \"" + name + "\" (" + args.Length + " arguments, returning " + returns.Name + ") in " + Name(type));
			return method;
		}

		static bool Fits(ParameterInfo[] parameters, object[] args)
		{
			if (parameters.Length != args.Length)
				return false;
			for (int i = 0; i < args.Length; i++)
				if (args[i] == null ? parameters[i].ParameterType.IsValueType : !parameters[i].ParameterType.IsInstanceOfType(args[i]))
					return false;
			return true;
		}

		static object[] Unwrap(object[] args)
		{
			return (args ?? new object[0]).Select(a => a is AndroidJavaObject o ? o.Instance : a).ToArray();
		}

		internal static T Return<T>(object value)
		{
			if (value == null)
				return default(T);
			if (typeof(T) == typeof(AndroidJavaObject))
				return (T)(object)new AndroidJavaObject(value.GetType(), value);
			if (value is T result)
				return result;
			throw new AndroidJavaException("java.lang.ClassCastException: " + Name(value.GetType()) + " is not " + typeof(T).Name);
		}

		internal static object GetStatic(Type type, string name)
		{
			FieldInfo field = type.GetField(name, BindingFlags.Public | BindingFlags.Static);
			if (field == null)
				throw new AndroidJavaException("java.lang.NoSuchFieldError: no static field \"" + name + "\" in " + Name(type));
			return field.GetValue(null);
		}

		internal static IntPtr Handle(object value)
		{
			if (value == null)
				return IntPtr.Zero;
			lock (Handles)
			{
				IntPtr handle = (IntPtr)(++_next);
				Handles[handle] = value;
				return handle;
			}
		}

		internal static object Deref(IntPtr handle)
		{
			lock (Handles)
			{
				if (handle == IntPtr.Zero)
					return null;
				if (!Handles.TryGetValue(handle, out object value))
					throw new AndroidJavaException("JNI ERROR: invalid reference " + handle);
				return value;
			}
		}

		internal static void Release(IntPtr handle)
		{
			lock (Handles)
				Handles.Remove(handle);
		}

		internal static IntPtr MethodId(Type type, string name, string signature)
		{
			lock (Handles)
			{
				// Unlike JNI, where a method ID names one exact overload, this ID keeps only the
				// class and the name. The signature just keys the cache, and each call picks the
				// first method that fits the arguments at run time.
				string key = type.FullName + "." + name + signature;
				if (!MethodIds.TryGetValue(key, out IntPtr id))
					MethodIds[key] = id = Handle(Tuple.Create(type, name));
				return id;
			}
		}

		/// <summary>A raw JNI call (not recorded); the result is a new local reference.</summary>
		internal static IntPtr CallMethodId(IntPtr obj, IntPtr methodId, jvalue[] args)
		{
			var method = (Tuple<Type, string>)Deref(methodId);
			object target = Deref(obj);
			object[] values = args.Select(a => Deref(a.l)).ToArray();
			return Handle(Find(method.Item1, target, method.Item2, values, typeof(AndroidJavaObject)).Invoke(target, BindingFlags.DoNotWrapExceptions, null, values, null));
		}
	}
}
