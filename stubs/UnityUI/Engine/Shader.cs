// Stand-in for the Unity engine (UnityEngine.Shader): a named placeholder. Shader.Find returns one shader object per
// name (created on first request); nothing is compiled or drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_ByName = new Dictionary<string, Shader>();

        Shader()
        {
        }

        Shader(string name)
        {
            this.name = name;
        }

        public static Shader Find(string name)
        {
            if (name == null) return null;
            Shader s;
            if (!s_ByName.TryGetValue(name, out s) || s == null)
            {
                s = new Shader(name);
                s_ByName[name] = s;
            }
            return s;
        }
    }
}
