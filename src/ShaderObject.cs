/*
 * Serializable name-to-shader-name pairs, grouped into a list for Unity serialization.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class FixShaderInfoElement
{
    public string name;
    public string shaderName;
}

[System.Serializable]
public class FixShaderInfo
{
    public List<FixShaderInfoElement> arrayNode = new List<FixShaderInfoElement>();
}
