using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using MiniJSON;

/// <summary>
/// Typed reads from MiniJSON dictionaries. Values come as long, double, string, bool, List&lt;object&gt;
/// or Dictionary&lt;string, object&gt; (or any number type when a dictionary was built in code). A missing
/// key, a null value or a value that cannot be converted gives the default passed in.
/// </summary>
public class JsonParser
{
	public JsonParser()
	{
	}

	private static bool TryGetValue(IDictionary<string, object> data, string key, out object value)
	{
		value = null;
		if (data == null || key == null)
		{
			return false;
		}
		if (!data.TryGetValue(key, out value))
		{
			return false;
		}
		return value != null;
	}

	private static bool TryToDouble(object value, out double result)
	{
		result = 0;
		if (value == null)
		{
			return false;
		}
		if (value is string)
		{
			string s = ((string)value).Trim();
			if (s.Length == 0)
			{
				return false;
			}
			return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out result);
		}
		if (value is bool)
		{
			result = (bool)value ? 1 : 0;
			return true;
		}
		if (value is Enum)
		{
			result = Convert.ToInt64(value, CultureInfo.InvariantCulture);
			return true;
		}
		if (value is IConvertible)
		{
			try
			{
				result = Convert.ToDouble(value, CultureInfo.InvariantCulture);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}
		return false;
	}

	private static bool TryToLong(object value, out long result)
	{
		result = 0;
		if (value is long)
		{
			result = (long)value;
			return true;
		}
		if (value is int)
		{
			result = (int)value;
			return true;
		}
		if (value is string)
		{
			string s = ((string)value).Trim();
			if (long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
			{
				return true;
			}
		}
		double d;
		if (!TryToDouble(value, out d) || double.IsNaN(d) || double.IsInfinity(d))
		{
			return false;
		}
		if (d >= long.MaxValue)
		{
			result = long.MaxValue;
		}
		else if (d <= long.MinValue)
		{
			result = long.MinValue;
		}
		else
		{
			result = (long)d;
		}
		return true;
	}

	public static string GetString(IDictionary<string, object> data, string key, string defaultValue = null)
	{
		object value;
		if (!TryGetValue(data, key, out value))
		{
			return defaultValue;
		}
		if (value is string)
		{
			return (string)value;
		}
		if (value is bool)
		{
			return (bool)value ? "true" : "false";
		}
		if (value is IDictionary || (value is IList && !(value is string)))
		{
			return Json.Serialize(value);
		}
		if (value is double)
		{
			return ((double)value).ToString("R", CultureInfo.InvariantCulture);
		}
		if (value is float)
		{
			return ((float)value).ToString("R", CultureInfo.InvariantCulture);
		}
		return Convert.ToString(value, CultureInfo.InvariantCulture);
	}

	public static int GetInt(IDictionary<string, object> data, string key, int defaultValue = 0)
	{
		object value;
		long result;
		if (!TryGetValue(data, key, out value) || !TryToLong(value, out result))
		{
			return defaultValue;
		}
		return unchecked((int)result);
	}

	public static long GetLong(IDictionary<string, object> data, string key, long defaultValue = 0)
	{
		object value;
		long result;
		if (!TryGetValue(data, key, out value) || !TryToLong(value, out result))
		{
			return defaultValue;
		}
		return result;
	}

	public static ushort GetUshort(IDictionary<string, object> data, string key, ushort defaultValue = 0)
	{
		object value;
		long result;
		if (!TryGetValue(data, key, out value) || !TryToLong(value, out result))
		{
			return defaultValue;
		}
		return unchecked((ushort)result);
	}

	public static byte GetByte(IDictionary<string, object> data, string key, byte defaultValue = 0)
	{
		object value;
		long result;
		if (!TryGetValue(data, key, out value) || !TryToLong(value, out result))
		{
			return defaultValue;
		}
		return unchecked((byte)result);
	}

	public static float GetFloat(IDictionary<string, object> data, string key, float defaultValue = 0f)
	{
		object value;
		double result;
		if (!TryGetValue(data, key, out value) || !TryToDouble(value, out result))
		{
			return defaultValue;
		}
		return (float)result;
	}

	public static double GetDouble(IDictionary<string, object> data, string key, double defaultValue = 0d)
	{
		object value;
		double result;
		if (!TryGetValue(data, key, out value) || !TryToDouble(value, out result))
		{
			return defaultValue;
		}
		return result;
	}

	public static bool GetBool(IDictionary<string, object> data, string key, bool defaultValue = false)
	{
		object value;
		if (!TryGetValue(data, key, out value))
		{
			return defaultValue;
		}
		if (value is bool)
		{
			return (bool)value;
		}
		if (value is string)
		{
			string s = ((string)value).Trim();
			if (string.Equals(s, "true", StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}
			if (string.Equals(s, "false", StringComparison.OrdinalIgnoreCase))
			{
				return false;
			}
		}
		double d;
		if (TryToDouble(value, out d))
		{
			return d != 0;
		}
		return defaultValue;
	}

	/// <summary>
	/// A nested object; a value that is a JSON text of an object is parsed.
	/// </summary>
	public static Dictionary<string, object> GetDict(IDictionary<string, object> data, string key, Dictionary<string, object> defaultValue = null)
	{
		object value;
		if (!TryGetValue(data, key, out value))
		{
			return defaultValue;
		}
		Dictionary<string, object> dict = value as Dictionary<string, object>;
		if (dict != null)
		{
			return dict;
		}
		if (value is string)
		{
			dict = Json.Deserialize((string)value) as Dictionary<string, object>;
			if (dict != null)
			{
				return dict;
			}
		}
		else if (value is IDictionary<string, object>)
		{
			return new Dictionary<string, object>((IDictionary<string, object>)value);
		}
		return defaultValue;
	}

	private static IList GetRawList(IDictionary<string, object> data, string key)
	{
		object value;
		if (!TryGetValue(data, key, out value))
		{
			return null;
		}
		if (value is string)
		{
			return Json.Deserialize((string)value) as IList;
		}
		return value as IList;
	}

	/// <summary>
	/// A list of objects (each a Dictionary&lt;string, object&gt;), as MiniJSON gives it.
	/// </summary>
	public static List<object> GetListDict(IDictionary<string, object> data, string key, List<object> defaultValue = null)
	{
		IList list = GetRawList(data, key);
		if (list == null)
		{
			return defaultValue;
		}
		List<object> result = list as List<object>;
		if (result != null)
		{
			return result;
		}
		result = new List<object>();
		foreach (object item in list)
		{
			result.Add(item);
		}
		return result;
	}

	// The lists of plain values below give an empty list for a missing key when no default is given: their callers
	// (e.g. UserInfo's group list check) count the result at once.
	public static List<string> GetListString(IDictionary<string, object> data, string key, List<string> defaultValue = null)
	{
		IList list = GetRawList(data, key);
		if (list == null)
		{
			return defaultValue ?? new List<string>();
		}
		List<string> result = new List<string>();
		foreach (object item in list)
		{
			if (item == null)
			{
				result.Add(null);
			}
			else if (item is string)
			{
				result.Add((string)item);
			}
			else
			{
				result.Add(Convert.ToString(item, CultureInfo.InvariantCulture));
			}
		}
		return result;
	}

	public static List<int> GetListInt(IDictionary<string, object> data, string key, List<int> defaultValue = null)
	{
		IList list = GetRawList(data, key);
		if (list == null)
		{
			return defaultValue ?? new List<int>();
		}
		List<int> result = new List<int>();
		foreach (object item in list)
		{
			long l;
			if (TryToLong(item, out l))
			{
				result.Add(unchecked((int)l));
			}
		}
		return result;
	}

	public static List<long> GetListLong(IDictionary<string, object> data, string key, List<long> defaultValue = null)
	{
		IList list = GetRawList(data, key);
		if (list == null)
		{
			return defaultValue ?? new List<long>();
		}
		List<long> result = new List<long>();
		foreach (object item in list)
		{
			long l;
			if (TryToLong(item, out l))
			{
				result.Add(l);
			}
		}
		return result;
	}

	/// <summary>
	/// Each element is an enum name (or number); elements that name no member are left out.
	/// </summary>
	public static List<T> GetListEnum<T>(IDictionary<string, object> data, string key, List<T> defaultValue = null) where T : struct
	{
		IList list = GetRawList(data, key);
		if (list == null)
		{
			return defaultValue ?? new List<T>();
		}
		List<T> result = new List<T>();
		foreach (object item in list)
		{
			T value;
			if (TryToEnum<T>(item, out value))
			{
				result.Add(value);
			}
		}
		return result;
	}

	public static T GetEnum<T>(IDictionary<string, object> data, string key, T defaultValue = default(T)) where T : struct
	{
		object value;
		T result;
		if (!TryGetValue(data, key, out value) || !TryToEnum<T>(value, out result))
		{
			return defaultValue;
		}
		return result;
	}

	/// <summary>
	/// A nested object read into a new T; null when the key holds no object.
	/// </summary>
	public static T Get<T>(IDictionary<string, object> data, string key) where T : class, JsonSerializer, new()
	{
		Dictionary<string, object> dict = GetDict(data, key, null);
		if (dict == null)
		{
			return null;
		}
		T item = new T();
		item.Deserialize(dict);
		return item;
	}

	/// <summary>
	/// A list of nested objects, each read into a new T; an empty list when the key holds no list.
	/// </summary>
	public static List<T> GetList<T>(IDictionary<string, object> data, string key) where T : class, JsonSerializer, new()
	{
		List<T> result = new List<T>();
		IList list = GetRawList(data, key);
		if (list == null)
		{
			return result;
		}
		foreach (object obj in list)
		{
			Dictionary<string, object> dict = obj as Dictionary<string, object>;
			if (dict == null)
			{
				continue;
			}
			T item = new T();
			item.Deserialize(dict);
			result.Add(item);
		}
		return result;
	}

	private static bool TryToEnum<T>(object value, out T result) where T : struct
	{
		result = default(T);
		if (value == null)
		{
			return false;
		}
		if (value is T)
		{
			result = (T)value;
			return true;
		}
		if (value is string)
		{
			string s = ((string)value).Trim();
			if (s.Length == 0)
			{
				return false;
			}
			if (!Enum.TryParse<T>(s, true, out result))
			{
				result = default(T);
				return false;
			}
			// Enum.TryParse accepts any number; only a defined member counts.
			if (char.IsDigit(s[0]) || s[0] == '-')
			{
				return Enum.IsDefined(typeof(T), result);
			}
			return true;
		}
		long l;
		if (TryToLong(value, out l))
		{
			result = (T)Enum.ToObject(typeof(T), l);
			return Enum.IsDefined(typeof(T), result);
		}
		return false;
	}

	/// <summary>
	/// The enum member named by value (case ignored); throws when it names none.
	/// </summary>
	public static T ParseEnum<T>(string value) where T : struct
	{
		T result;
		if (value == null || !TryToEnum<T>(value, out result))
		{
			throw new ArgumentException(string.Format("'{0}' is not a member of {1}", value, typeof(T).Name));
		}
		return result;
	}

	/// <summary>
	/// The enum member named by value, or defaultValue when it names none.
	/// </summary>
	public static T ParseEnum<T>(string value, T defaultValue) where T : struct
	{
		T result;
		if (!TryToEnum<T>(value, out result))
		{
			return defaultValue;
		}
		return result;
	}

	/// <summary>
	/// The enum member named by value, or the enum's default (its 0 member) when it names none.
	/// </summary>
	public static T ParseEnumDefault<T>(string value) where T : struct
	{
		return ParseEnum<T>(value, default(T));
	}

	/// <summary>
	/// Milliseconds since 1970-01-01 UTC as a UTC DateTime.
	/// </summary>
	public static DateTime DateTimeFromJavaTimestamp(long timestamp)
	{
		return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(timestamp);
	}

	/// <summary>
	/// Escapes control characters left raw inside a JSON text (new lines, tabs...) so that the text
	/// parses; quotes and backslashes are left as they are.
	/// </summary>
	public static string EscapeJsonString(string value)
	{
		if (string.IsNullOrEmpty(value))
		{
			return value;
		}
		StringBuilder sb = new StringBuilder(value.Length);
		foreach (char c in value)
		{
			switch (c)
			{
				case '\n':
					sb.Append("\\n");
					break;
				case '\r':
					sb.Append("\\r");
					break;
				case '\t':
					sb.Append("\\t");
					break;
				case '\b':
					sb.Append("\\b");
					break;
				case '\f':
					sb.Append("\\f");
					break;
				default:
					if (c < ' ')
					{
						sb.AppendFormat("\\u{0:x4}", (int)c);
					}
					else
					{
						sb.Append(c);
					}
					break;
			}
		}
		return sb.ToString();
	}
}
