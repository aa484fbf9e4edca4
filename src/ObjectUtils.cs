/*
 * Copies dictionaries and lists into new containers. Each value that is a BaseModel is cloned
 * through `MemberClone`; any other value is copied as is. A null input returns null.
 */
using System.Collections.Generic;

public class ObjectUtils
{
    public static Dictionary<K, V> CloneDictionary<K, V>(Dictionary<K, V> dict)
    {
        Dictionary<K, V> result = null;
        if (dict != null)
        {
            result = new Dictionary<K, V>();
            foreach (KeyValuePair<K,V> pair in dict)
            {
                // Keys are reused, not cloned.
                result.Add(pair.Key, CloneObject<V>(pair.Value));
            }
        }
        return result;
    }

    public static List<T> CloneList<T>(List<T> list)
    {
        List<T> result = null;
        if (list != null)
        {
            result = new List<T>();
            foreach (T val in list)
            {
                result.Add(CloneObject<T>(val));
            }
        }
        return result;
    }

    /// <summary>
    /// Non-BaseModel reference types come back as the same instance, so the copy shares them with
    /// the original.
    /// </summary>
    public static T CloneObject<T>(T obj)
    {
        if (obj is BaseModel)
        {
            return (T)(obj as BaseModel).MemberClone();
        }
        return obj;
    }
}
