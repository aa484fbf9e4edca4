/*
 * Stores shown admin-message ids as JSON via JsonUtility; Deserialize overwrites this instance in
 * place.
 */
using System.Collections.Generic;
using UnityEngine;

public class AdminMessage
{
    public List<string> listShowMessage;

    public string Serialize()
    {
        return JsonUtility.ToJson(this);
    }
    public void Deserialize(string json)
    {
        JsonUtility.FromJsonOverwrite(json, this);
    }
}
