/*
 * Declares a JSON-serializable user model that converts itself to a dictionary and reports
 * IsAsSync.
 */
using System.Collections.Generic;
using UnityEngine;
using Reflection = System.Reflection;

public interface UserModel : JsonSerializer 
{
    Dictionary<string, object> ToDict();
    bool IsAsSync();
}
