using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Typed reads from MiniJSON dictionaries, as static calls or extensions. A null dictionary, a
/// missing key or a value of another kind gives the default, so parsers never throw on partial data.
/// </summary>
public static class DictionaryUtils
{
	/// <summary>
	/// Empty when absent; a number or bool is given as its invariant text.
	/// </summary>
	public static string GetString(this Dictionary<string, object> data, string key)
	{
		object value = GetValue(data, key);
		if (value == null)
		{
			return string.Empty;
		}
		return Convert.ToString(value, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// MiniJSON gives whole numbers as long and others as double; a double is truncated, numeric
	/// text is parsed, and anything else gives 0.
	/// </summary>
	public static long GetLong(this Dictionary<string, object> data, string key)
	{
		object value = GetValue(data, key);
		long result = 0;
		if (value is double)
		{
			return (long)(double)value;
		}
		if (value is string)
		{
			long.TryParse((string)value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result);
			return result;
		}
		if (value is IConvertible && !(value is bool))
		{
			try
			{
				result = Convert.ToInt64(value, CultureInfo.InvariantCulture);
			}
			catch (OverflowException)
			{
				result = 0;
			}
		}
		return result;
	}

	public static bool GetBool(Dictionary<string, object> data, string key, bool defaultValue)
	{
		object value = GetValue(data, key);
		bool result;
		if (value is bool)
		{
			return (bool)value;
		}
		if (value is string && bool.TryParse((string)value, out result))
		{
			return result;
		}
		return defaultValue;
	}

	/// <summary>
	/// Null when absent or not an object.
	/// </summary>
	public static Dictionary<string, object> GetDictionary(Dictionary<string, object> data, string key)
	{
		return GetValue(data, key) as Dictionary<string, object>;
	}

	private static object GetValue(Dictionary<string, object> data, string key)
	{
		object value;
		if (data == null || key == null || !data.TryGetValue(key, out value))
		{
			return null;
		}
		return value;
	}
}
