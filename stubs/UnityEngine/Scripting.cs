// Stand-in for Unity (UnityEngine): ScriptableObject, TextAsset, Resources, JsonUtility and Unity's field serialisation rules.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject o = (ScriptableObject)Activator.CreateInstance(type, true);
			o.name = "";
			Messages.Send(o, "Awake", null);
			Messages.Send(o, "OnEnable", null);
			return o;
		}
	}

	public class TextAsset : Object
	{
		readonly byte[] _bytes;
		public TextAsset(string text) { _bytes = Encoding.UTF8.GetBytes(text ?? ""); }
		internal TextAsset(byte[] bytes) { _bytes = bytes; }
		public string text { get { return Encoding.UTF8.GetString(_bytes); } }
		public byte[] bytes { get { return _bytes; } }
		public override string ToString() { return text; }
	}

	public static class Resources
	{
		static readonly string[] TextExtensions = { ".txt", ".json", ".bytes", ".xml", ".csv", ".html", ".htm", ".yaml" };

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		/// <summary>
		/// Looks for files in the folder named by Settings.ResourcesPath and gives null when that
		/// is unset or missing, unlike Unity, which loads the assets built from the project's
		/// Resources folders.
		/// </summary>
		public static Object Load(string path, Type systemTypeInstance)
		{
			string root = StandIn.Settings.ResourcesPath;
			if (string.IsNullOrEmpty(root) || !Directory.Exists(root)) return null;
			string dir = Path.GetDirectoryName(Path.Combine(root, path));
			if (!Directory.Exists(dir)) return null;
			foreach (string file in Directory.GetFiles(dir, Path.GetFileName(path) + ".*"))
			{
				bool isText = TextExtensions.Contains(Path.GetExtension(file).ToLowerInvariant());
				Object o = null;
				// A non-text file gives a new empty instance made by the type's parameterless
				// constructor, with nothing read from the file, unlike Unity, which loads the
				// asset's serialised content.
				if (isText && systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
					o = new TextAsset(File.ReadAllBytes(file));
				else if (!isText && systemTypeInstance != typeof(Object) && !systemTypeInstance.IsAbstract
					&& systemTypeInstance.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
					o = (Object)Activator.CreateInstance(systemTypeInstance, true);
				if (o == null) continue;
				o.name = Path.GetFileName(path);
				return o;
			}
			return null;
		}
		/// <summary>
		/// Does nothing in this stub, unlike Unity, which unloads the asset from memory.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload) { }
		/// <summary>
		/// Gives an operation that is already done, unlike Unity, where the unloading runs
		/// asynchronously over later frames.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
		public static Object[] FindObjectsOfTypeAll(Type type) { return Engine.FindObjects(type, true).ToArray(); }
	}

	public static class JsonUtility
	{
		public static string ToJson(object obj) { return ToJson(obj, false); }
		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null) return "";
			using (MemoryStream ms = new MemoryStream())
			{
				using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = prettyPrint }))
					Serialization.Write(w, obj, obj.GetType(), 0);
				return Encoding.UTF8.GetString(ms.ToArray());
			}
		}
		public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
		public static object FromJson(string json, Type type)
		{
			if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
			if (string.IsNullOrEmpty(json)) return null;
			object o = Serialization.New(type);
			FromJsonOverwrite(json, o);
			return o;
		}
		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			if (string.IsNullOrEmpty(json)) return;
			using (JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
			{
				if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
				Serialization.Fill(objectToOverwrite, doc.RootElement);
			}
		}
	}

	// Which fields Unity serialises (inspector values, Instantiate, JsonUtility): public or
	// [SerializeField], not static/readonly/[NonSerialized], of a serialisable type.
	internal static class Serialization
	{
		static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();
		static readonly HashSet<Type> s_stop = new HashSet<Type> { typeof(object), typeof(ValueType), typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject) };

		internal static FieldInfo[] Fields(Type type)
		{
			FieldInfo[] result;
			if (s_fields.TryGetValue(type, out result)) return result;
			List<FieldInfo> list = new List<FieldInfo>();
			List<Type> chain = new List<Type>();
			for (Type t = type; t != null && !s_stop.Contains(t); t = t.BaseType) chain.Insert(0, t);
			foreach (Type t in chain)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly && (f.Attributes & FieldAttributes.NotSerialized) == 0 && IsSerializable(f.FieldType))
						list.Add(f);
			return s_fields[type] = list.ToArray();
		}

		internal static bool IsSerializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType()) && !IsList(t.GetElementType());
			if (IsList(t)) return IsSerializable(t.GetGenericArguments()[0]) && !IsList(t.GetGenericArguments()[0]);
			if (t.IsAbstract || t.IsInterface || t.IsGenericType || t.IsPointer || typeof(Delegate).IsAssignableFrom(t)) return false;
			return t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly;
		}
		internal static bool IsList(Type t) { return t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)); }
		static Type ElementType(Type t) { return t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0]; }

		internal static object New(Type t)
		{
			if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
				return Activator.CreateInstance(t, true);
			return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
		}

		// Copies a serialised value as Unity does: objects are references (remapped), the rest deep.
		internal static object Copy(object value, Type type, Func<Object, Object> remap, int depth)
		{
			if (value == null) return null;
			if (value is Object o) return remap(o);
			if (type.IsPrimitive || type.IsEnum || value is string) return value;
			if (IsList(type))
			{
				Type et = ElementType(type);
				IList src = (IList)value;
				IList dst = type.IsArray ? (IList)Array.CreateInstance(et, src.Count) : (IList)Activator.CreateInstance(type);
				for (int i = 0; i < src.Count; i++)
				{
					object v = Copy(src[i], et, remap, depth + 1);
					if (type.IsArray) dst[i] = v; else dst.Add(v);
				}
				return dst;
			}
			if (depth > 10) return null;
			object copy = New(value.GetType());
			CopyFields(value, copy, remap, depth + 1);
			return copy;
		}
		internal static void CopyFields(object from, object to, Func<Object, Object> remap, int depth)
		{
			foreach (FieldInfo f in Fields(from.GetType()))
				f.SetValue(to, Copy(f.GetValue(from), f.FieldType, remap, depth));
		}

		internal static void Write(Utf8JsonWriter w, object value, Type type, int depth)
		{
			if (value is Object o && depth > 0)
			{
				w.WriteStartObject();
				w.WriteNumber("instanceID", Object.Dead(o) ? 0 : o.GetInstanceID());
				w.WriteEndObject();
				return;
			}
			if (value == null || depth > 10)
			{
				if (type == typeof(string)) w.WriteStringValue("");
				else if (IsList(type)) { w.WriteStartArray(); w.WriteEndArray(); }
				else { w.WriteStartObject(); w.WriteEndObject(); }
				return;
			}
			switch (value)
			{
				case string s: w.WriteStringValue(s); return;
				case bool b: w.WriteBooleanValue(b); return;
				case float f: w.WriteNumberValue(f); return;
				case double d: w.WriteNumberValue(d); return;
				case char c: w.WriteNumberValue(c); return;
			}
			if (type.IsEnum || type.IsPrimitive) { w.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture)); return; }
			if (IsList(type))
			{
				w.WriteStartArray();
				foreach (object item in (IEnumerable)value) Write(w, item, ElementType(type), depth + 1);
				w.WriteEndArray();
				return;
			}
			w.WriteStartObject();
			foreach (FieldInfo f in Fields(value.GetType()))
			{
				w.WritePropertyName(f.Name);
				Write(w, f.GetValue(value), f.FieldType, depth + 1);
			}
			w.WriteEndObject();
		}

		internal static void Fill(object target, JsonElement e)
		{
			foreach (FieldInfo f in Fields(target.GetType()))
			{
				JsonElement v;
				if (!e.TryGetProperty(f.Name, out v) || typeof(Object).IsAssignableFrom(f.FieldType)) continue;
				f.SetValue(target, Read(v, f.FieldType, f.GetValue(target)));
			}
		}

		static object Read(JsonElement e, Type t, object current)
		{
			if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.ValueKind == JsonValueKind.Null ? null : e.GetRawText();
			if (t == typeof(bool)) return e.ValueKind == JsonValueKind.True || (e.ValueKind == JsonValueKind.Number && e.GetDouble() != 0);
			if (t.IsEnum)
			{
				if (e.ValueKind == JsonValueKind.String) return Enum.Parse(t, e.GetString(), true);
				return Enum.ToObject(t, e.GetInt64());
			}
			if (t.IsPrimitive)
			{
				if (e.ValueKind == JsonValueKind.String) return Convert.ChangeType(e.GetString(), t, CultureInfo.InvariantCulture);
				if (e.ValueKind != JsonValueKind.Number) return current;
				return Convert.ChangeType(t == typeof(float) || t == typeof(double) ? (object)e.GetDouble() : e.GetDecimal(), t, CultureInfo.InvariantCulture);
			}
			if (IsList(t))
			{
				if (e.ValueKind != JsonValueKind.Array) return current;
				Type et = ElementType(t);
				List<object> items = e.EnumerateArray().Select(x => Read(x, et, null)).ToList();
				IList dst = t.IsArray ? (IList)Array.CreateInstance(et, items.Count) : (IList)Activator.CreateInstance(t);
				for (int i = 0; i < items.Count; i++) if (t.IsArray) dst[i] = items[i]; else dst.Add(items[i]);
				return dst;
			}
			if (e.ValueKind != JsonValueKind.Object) return current;
			object o = current ?? New(t);
			Fill(o, e);
			return o;
		}
	}
}
