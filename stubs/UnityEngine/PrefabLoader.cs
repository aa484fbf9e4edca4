// Stand-in for the Unity engine's prefab assets: a prefab is a JSON view file
//   {"name":"X","rect":true,"active":true,"tag":"Untagged","layer":5,"components":["TypeName","UnityEngine.CanvasGroup"],
//    "children":[{"name":"...","components":[...],"children":[...]}]}
// (component names are full or simple type names of any loaded assembly; "rect" makes RectTransforms, inherited by
// children unless they say otherwise; "fields":{"TypeName":{"field":value}} sets plain serialized values of a component,
// an array of child paths fills an array or list field of objects or components, a string path ("" = itself, ".." = its parent,
// "../x" = a sibling) fills a reference field, null keeps a reference field null (no placeholder), a JSON object (or an array of them) fills a serialized class's fields,
// "a.b" names field b of the serialized object in field a, "enabled":false leaves a Behaviour disabled, and a UnityEvent field takes persistent listeners as
// [{"target":"<path>","component":"<Type>","method":"<Name>"}]: the method of that component (or of the GameObject when
// "component" is left out) on the object at the path ("" itself), called by Invoke with the event's arguments, or with one
// object argument given as "argument":"<path>","argumentComponent":"<Type>"). It loads as an inactive template: not in the scene, no Awake, ready for Instantiate.
using System;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PrefabLoader
    {
        const System.Reflection.BindingFlags Fields = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;

        /// <summary>Reads a prefab file into a template GameObject (null and an error log when unreadable).</summary>
        public static GameObject Load(string file, string defaultName)
        {
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
                    return FromJson(doc.RootElement, defaultName, false, null);
            }
            catch (Exception e)
            {
                Debug.LogError("Prefab file " + file + " could not be read: " + e.Message);
                return null;
            }
        }

        /// <summary>Builds a template GameObject from JSON text in the prefab format.</summary>
        public static GameObject FromJsonText(string json, string defaultName)
        {
            using (JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
                return FromJson(doc.RootElement, defaultName, false, null);
        }

        static GameObject FromJson(JsonElement e, string defaultName, bool parentRect, Transform parent)
        {
            string name = Str(e, "name") ?? defaultName ?? "GameObject";
            bool rect = Bool(e, "rect") ?? parentRect;
            GameObject go = new GameObject(name, rect, true);
            if (parent != null)
            {
                go.m_Transform.m_Parent = parent;
                parent.m_Children.Add(go.m_Transform);
            }
            go.m_ActiveSelf = Bool(e, "active") ?? true;
            string tag = Str(e, "tag");
            if (tag != null) go.tag = tag;
            JsonElement v;
            if (e.TryGetProperty("layer", out v) && v.ValueKind == JsonValueKind.Number) go.layer = v.GetInt32();
            if (rect && go.m_Transform is RectTransform rt)
            {
                Vector2? size = Vec2(e, "size");
                if (size.HasValue) rt.sizeDelta = size.Value;
                Vector2? amin = Vec2(e, "anchorMin"), amax = Vec2(e, "anchorMax"), piv = Vec2(e, "pivot");
                if (amin.HasValue) rt.anchorMin = amin.Value;
                if (amax.HasValue) rt.anchorMax = amax.Value;
                if (piv.HasValue) rt.pivot = piv.Value;
            }
            if (e.TryGetProperty("components", out v) && v.ValueKind == JsonValueKind.Array)
            {
                foreach (JsonElement c in v.EnumerateArray())
                {
                    string tn = c.ValueKind == JsonValueKind.String ? c.GetString() : null;
                    if (string.IsNullOrEmpty(tn)) continue;
                    Type t = EngineLoop.ResolveType(tn);
                    if (t == null || !typeof(Component).IsAssignableFrom(t))
                    {
                        Debug.LogWarning("Prefab " + name + ": unknown component type '" + tn + "'");
                        continue;
                    }
                    go.AddComponent(t);
                }
            }
            if (e.TryGetProperty("children", out v) && v.ValueKind == JsonValueKind.Array)
            {
                foreach (JsonElement ch in v.EnumerateArray())
                {
                    FromJson(ch, "GameObject", rect, go.m_Transform);
                }
            }
            if (e.TryGetProperty("fields", out v) && v.ValueKind == JsonValueKind.Object)
                foreach (JsonProperty comp in v.EnumerateObject())
                {
                    Component c = Array.Find(go.m_Components.ToArray(), x => x.GetType().Name == comp.Name || x.GetType().FullName == comp.Name);
                    if (c == null || comp.Value.ValueKind != JsonValueKind.Object) continue;
                    foreach (JsonProperty f in comp.Value.EnumerateObject())
                    {
                        // "a.b" reaches field b of the serialized object in field a.
                        if (f.Name == "enabled" && c is Behaviour b && f.Value.ValueKind == JsonValueKind.False) { b.m_Enabled = false; continue; }
                        object owner = c;
                        string[] parts = f.Name.Split('.');
                        for (int i = 0; i < parts.Length - 1 && owner != null; i++)
                            owner = owner.GetType().GetField(parts[i], Fields)?.GetValue(owner);
                        System.Reflection.FieldInfo fi = owner?.GetType().GetField(parts[parts.Length - 1], Fields);
                        if (fi == null) { Debug.LogWarning("Prefab " + name + ": no field " + comp.Name + "." + f.Name); continue; }
                        if (f.Value.ValueKind == JsonValueKind.Null && owner == c) { (c.m_KeepNull ??= new System.Collections.Generic.HashSet<string>()).Add(fi.Name); continue; }
                        SetField(go, owner, fi, f.Value);
                    }
                }
            return go;
        }

        // One serialized value: a reference path for an object or component field, child paths or JSON objects (a
        // serialized class's fields) for an array or list, else a plain value.
        static void SetField(GameObject go, object owner, System.Reflection.FieldInfo fi, JsonElement value)
        {
            if (value.ValueKind == JsonValueKind.String && (fi.FieldType == typeof(GameObject) || typeof(Component).IsAssignableFrom(fi.FieldType)))
            {
                fi.SetValue(owner, Ref(go, value.GetString(), fi.FieldType));
                return;
            }
            if (value.ValueKind == JsonValueKind.Array && typeof(Events.UnityEventBase).IsAssignableFrom(fi.FieldType))
            {
                Events.UnityEventBase ev = (Events.UnityEventBase)(fi.GetValue(owner) ?? Activator.CreateInstance(fi.FieldType, true));
                foreach (JsonElement l in value.EnumerateArray())
                {
                    string comp = Str(l, "component");
                    Type t = comp == null ? typeof(GameObject) : EngineLoop.ResolveType(comp);
                    Object target = t == null ? null : Ref(go, Str(l, "target") ?? "", t) as Object;
                    if (target == null) Debug.LogWarning("Prefab " + go.name + ": no listener target " + Str(l, "target") + " " + comp);
                    string argPath = Str(l, "argument"), argComp = Str(l, "argumentComponent");
                    Type at = argComp == null ? typeof(GameObject) : EngineLoop.ResolveType(argComp);
                    Object arg = argPath == null || at == null ? null : Ref(go, argPath, at) as Object;
                    ev.AddPersistentListener(target, Str(l, "method"), arg);
                }
                fi.SetValue(owner, ev);
                return;
            }
            if (value.ValueKind == JsonValueKind.Array)
            {
                fi.SetValue(owner, ChildRefs(go, fi.FieldType, value));
                return;
            }
            if (value.ValueKind == JsonValueKind.Object)
            {
                fi.SetValue(owner, NewSerialized(go, fi.FieldType, value));
                return;
            }
            object val = value.ValueKind == JsonValueKind.String ? value.GetString()
                : value.ValueKind == JsonValueKind.Number ? (object)value.GetDouble()
                : (object)(value.ValueKind == JsonValueKind.True);
            fi.SetValue(owner, fi.FieldType.IsEnum ? Enum.Parse(fi.FieldType, val.ToString()) : Convert.ChangeType(val, fi.FieldType, System.Globalization.CultureInfo.InvariantCulture));
        }

        // A new object of a serialized class, its fields set from a JSON object.
        static object NewSerialized(GameObject go, Type t, JsonElement fields)
        {
            object o = Activator.CreateInstance(t, true);
            foreach (JsonProperty p in fields.EnumerateObject())
            {
                System.Reflection.FieldInfo fi = t.GetField(p.Name, Fields);
                if (fi == null) { Debug.LogWarning("Prefab " + go.name + ": no field " + t.Name + "." + p.Name); continue; }
                SetField(go, o, fi, p.Value);
            }
            return o;
        }

        // An array or List<T> field of GameObjects or components, filled from child paths of the object ("a/b"), of serialized
        // objects (JSON objects) or of numbers.
        static object ChildRefs(GameObject go, Type fieldType, JsonElement paths)
        {
            Type item = fieldType.IsArray ? fieldType.GetElementType() : fieldType.GetGenericArguments()[0];
            System.Collections.IList list = (System.Collections.IList)Activator.CreateInstance(typeof(System.Collections.Generic.List<>).MakeGenericType(item));
            foreach (JsonElement p in paths.EnumerateArray())
            {
                if (p.ValueKind == JsonValueKind.Object) { list.Add(NewSerialized(go, item, p)); continue; }
                if (p.ValueKind == JsonValueKind.Number) { list.Add(Convert.ChangeType(p.GetDouble(), item, System.Globalization.CultureInfo.InvariantCulture)); continue; }
                object r = Ref(go, p.GetString(), item);
                if (r == null) Debug.LogWarning("Prefab " + go.name + ": no child " + p.GetString());
                list.Add(r);
            }
            if (!fieldType.IsArray) return list;
            Array a = Array.CreateInstance(item, list.Count);
            list.CopyTo(a, 0);
            return a;
        }

        // The object or component of the given type at a path from go ("" itself, ".." its parent, "a/b" a child).
        static object Ref(GameObject go, string path, Type type)
        {
            Transform t = go.m_Transform;
            foreach (string seg in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
                t = t == null ? null : seg == ".." ? t.m_Parent : t.Find(seg);
            if (t == null) return null;
            if (type == typeof(GameObject)) return t.m_GameObject;
            if (type == typeof(Transform) || type == typeof(RectTransform)) return t;
            return t.m_GameObject.GetComponent(type);
        }

        static string Str(JsonElement e, string p)
        {
            JsonElement v;
            return e.TryGetProperty(p, out v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;
        }

        static bool? Bool(JsonElement e, string p)
        {
            JsonElement v;
            if (!e.TryGetProperty(p, out v)) return null;
            if (v.ValueKind == JsonValueKind.True) return true;
            if (v.ValueKind == JsonValueKind.False) return false;
            return null;
        }

        static Vector2? Vec2(JsonElement e, string p)
        {
            JsonElement v;
            if (!e.TryGetProperty(p, out v) || v.ValueKind != JsonValueKind.Array || v.GetArrayLength() < 2) return null;
            return new Vector2((float)v[0].GetDouble(), (float)v[1].GetDouble());
        }
    }
}
