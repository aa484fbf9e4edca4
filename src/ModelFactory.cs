/*
 * Returns default(T) for a null or empty dictionary and otherwise returns t unchanged, without
 * reading the dictionary's entries.
 */
using System.Collections.Generic;
using UnityEngine;

public class ModelFactory
{
    public ModelFactory()
    {
    }

    public static T GetModelByDict<T>(Dictionary<string, object> data1, T t)
    {
        if (data1 == null || data1.Count == 0)
            return default;

        return t;
    }
}
