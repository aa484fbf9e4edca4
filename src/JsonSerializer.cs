/*
 * Contract for an object with a string id that serializes to JSON text and deserializes from text
 * or a dictionary; Finder requires it of its element type.
 */
using System.Collections.Generic;
using UnityEngine;

public interface JsonSerializer
{
    string GetId();
    string Serialize();
    void Deserialize(string json);
    void Deserialize(Dictionary<string, object> dict);
    void ResetRef();
}
