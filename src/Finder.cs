/*
 * Lookup contract for class types that implement JsonSerializer and have a public parameterless
 * constructor: by id, a single one, all as a map, or a count.
 */
using System.Collections.Generic;
using UnityEngine;

public interface Finder<T> where T : class, JsonSerializer, new()
{
    T FindById(string idl);
    T FindOne();
    Dictionary<string, T> GetAll();
    int Count();
}
