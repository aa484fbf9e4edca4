/*
 * Holds one shared instance per key in a static dictionary guarded by a single lock. Entries are
 * created lazily on first request and initialised when they implement IService.
 */
using System;
using System.Collections.Generic;
using BriteLix;

public static class SF
{
    /// <summary>
    /// Keys are full type names from typeof(T).ToString(), or caller-given strings in the string
    /// overloads.
    /// </summary>
    private static IDictionary<string, object> serviceDict = new Dictionary<string, object>();
    private static object syncLock = new object();

    public static void Reset()
    {
        lock (syncLock)
        {
            serviceDict.Clear();
        }
    }

    /// <summary>
    /// Replaces any instance already registered under the same type name.
    /// </summary>
    public static void Set<T>(object service)
    {
        lock (syncLock)
        {
            string className = typeof(T).ToString();
            if (serviceDict.ContainsKey(className))
            {
                serviceDict[className] = service;
            }
            else
            {
                serviceDict.Add(className, service);
            }
        }
    }

    /// <summary>
    /// On a cache miss, builds the instance with new T() and runs Init before caching it. C# lock
    /// is reentrant, so Init may call SF on the same thread.
    /// </summary>
    public static T Get<T>() where T : new()
    {
        lock (syncLock)
        {
            string className = typeof(T).ToString();
            if (serviceDict.ContainsKey(className))
            {
                return (T)serviceDict[className];
            }

            T o = new T();
            if (o is IService)
            {
                (o as IService).Init();
            }
            
            // Init may already have registered this key through a reentrant Set or Get. In that
            // case the earlier entry is kept and the new object is still returned.
            if (!serviceDict.ContainsKey(className))
            {
                serviceDict.Add(className, o);
            }

            return o;
        }
    }

    /// <summary>
    /// Unlike Get&lt;T&gt;(), this caches the instance before calling Init, so a reentrant lookup
    /// of the same key during Init returns that instance.
    /// </summary>
    public static T Get<T>(string typeString) where T : new()
    {
        lock (syncLock)
        {
            if (serviceDict.ContainsKey(typeString))
            {
                return (T)serviceDict[typeString];
            }

            T o = new T();
            if (!serviceDict.ContainsKey(typeString))
            {
                serviceDict.Add(typeString, o);
            }

            if (o is IService)
            {
                (o as IService).Init();
            }

            return o;
        }
    }

    public static object Get(string typeString)
    {
        lock (syncLock)
        {
            if (serviceDict.ContainsKey(typeString))
            {
                return serviceDict[typeString];
            }

            // Returns null when Type.GetType cannot resolve the name. Nothing is cached in that
            // case.
            Type t = Type.GetType(typeString);
            if (t != null)
            {
                object o = Activator.CreateInstance(t);
                serviceDict.Add(typeString, o);

                if (o is IService)
                {
                    (o as IService).Init();
                }

                return serviceDict[typeString];
            }

            return null;
        }

    }
}
