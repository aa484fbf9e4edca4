/*
 * Keeps one shared instance per type in a static dictionary keyed by the type's full name, with
 * shortcuts for BattleControl. When nothing is stored, Get returns a new T() each call without
 * storing it. Set keeps the first value for a type and ignores later calls until Remove or Reset
 * clears it.
 */
using UnityEngine;
using System.Collections.Generic;

public static class Ref
{
    static IDictionary<string, object> _cacheDict = new Dictionary<string, object>();
    public static void Reset()
    {
        _cacheDict.Clear();
    }
    public static T Get<T>()  where T : new ()
    {
        string name = typeof(T).ToString();
        if(_cacheDict.ContainsKey(name))
        {
            return (T)_cacheDict[name];
        }
        return new T(); 
    }
    public static void Set<T>(T t) where T : new ()
    {
        string name = typeof(T).ToString();
        if(_cacheDict.ContainsKey(name))
        {
            return;
        }
        _cacheDict.Add(name,t);
    }
    public static void Remove<T>() where T : new()
    {
        string name = typeof(T).ToString();
        _cacheDict.Remove(name);
    }

    public static Battle.BattleControl Battle()
    {
        return Get<Battle.BattleControl>();
    }

    public static void ClearBattle()
    {
        Remove<Battle.BattleControl>();
    }
}
