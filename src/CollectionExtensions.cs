/*
 * Every reader passes its defaultValue through unchanged. When the caller gives none, the default
 * is null for strings, dictionaries and lists, and zero or false for the other types.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Extension forms of the JSON dictionary readers (each reads like the JsonParser method of the same
/// name), of null-skipping dictionary writes, and of the string helpers of PrimitiveHelper/ResourceHelper.
/// </summary>
public static class CollectionExtensions
{
    public static string GetString(this Dictionary<string, object> data, string key, string defaultValue = null)
    {
        return JsonParser.GetString(data, key, defaultValue);
    }

    public static int GetInt(this Dictionary<string, object> data, string key, int defaultValue = 0)
    {
        return JsonParser.GetInt(data, key, defaultValue);
    }

    public static long GetLong(this Dictionary<string, object> data, string key, long defaultValue = 0)
    {
        return JsonParser.GetLong(data, key, defaultValue);
    }

    public static byte GetByte(this Dictionary<string, object> data, string key, byte defaultValue = 0)
    {
        return JsonParser.GetByte(data, key, defaultValue);
    }

    public static float GetFloat(this Dictionary<string, object> data, string key, float defaultValue = 0f)
    {
        return JsonParser.GetFloat(data, key, defaultValue);
    }

    public static bool GetBool(this Dictionary<string, object> data, string key, bool defaultValue = false)
    {
        return JsonParser.GetBool(data, key, defaultValue);
    }

    public static Dictionary<string, object> GetDict(this Dictionary<string, object> data, string key, Dictionary<string, object> defaultValue = null)
    {
        return JsonParser.GetDict(data, key, defaultValue);
    }

    public static List<object> GetListDict(this Dictionary<string, object> data, string key, List<object> defaultValue = null)
    {
        return JsonParser.GetListDict(data, key, defaultValue);
    }

    public static List<T> GetListEnum<T>(this Dictionary<string, object> data, string key, List<T> defaultValue = null) where T : struct
    {
        return JsonParser.GetListEnum<T>(data, key, defaultValue);
    }

    /// <summary>Adds the entry unless the value is null or the key is already there.</summary>
    public static void AddNotNull(this IDictionary<string, object> dict, string key, object value)
    {
        // A null dictionary is ignored too. An existing key keeps its first value, so a second
        // call with the same key changes nothing.
        if (dict != null && value != null && !dict.ContainsKey(key))
        {
            dict.Add(key, value);
        }
    }

    /// <summary>Sets the entry unless the value is null.</summary>
    public static void AddOrReplaceNotNull(this IDictionary<string, object> dict, string key, object value)
    {
        // Unlike AddNotNull this overwrites an existing entry, but a null value never clears one.
        if (dict != null && value != null)
        {
            dict[key] = value;
        }
    }

    public static int StringToInt(this string value)
    {
        return PrimitiveHelper.StringToInt(value);
    }

    public static T ToEnum<T>(this string value, T defaultValue)
    {
        return PrimitiveHelper.ToEnum<T>(value, defaultValue);
    }

    /// <summary>
    /// This goes to JsonParser, whereas ToEnum goes to PrimitiveHelper with a fallback the caller
    /// chooses.
    /// </summary>
    public static T ParseEnum<T>(this string value) where T : struct
    {
        return JsonParser.ParseEnum<T>(value);
    }

    public static bool IsValideId(this string id)
    {
        // Blank and zero ids fail after trimming: " 0 " trims to "0" and fails, and "   " trims to
        // empty and fails. "01" passes, because only the exact string 0 is excluded.
        return !string.IsNullOrEmpty(id) && id.Trim().Length > 0 && id.Trim() != "0";
    }

    public static void SetLayer(this GameObject obj, int layer)
    {
        GameUtil.SetLayer(obj, layer);
    }
}
