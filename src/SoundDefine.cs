/*
 * Property bag for one sound: identifier, name, resource type and path, looping, play volume,
 * priority.
 */
using UnityEngine;
public class SoundDefine
{
    public string id { get; set; }
    public string name { get; set; }
    public ResourceType resType { get; set; }
    public string path { get; set; }
    public bool loop { get; set; }
    public float volPlay { get; set; }
    public bool priority { get; set; }
}
