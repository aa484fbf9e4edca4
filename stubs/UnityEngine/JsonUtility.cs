// Stand-in for the Unity engine (UnityEngine.JsonUtility): JSON of an object's serialized fields (public or
// [SerializeField] instance fields of serializable types, as Instantiate copies them), written and read by reflection
// with System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) { return ToJson(obj, false); }
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            using (MemoryStream ms = new MemoryStream())
            {
                using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = prettyPrint, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                    WriteObject(w, obj, 0);
                return Encoding.UTF8.GetString(ms.ToArray());
            }
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            object o = type.IsValueType ? Activator.CreateInstance(type) : CreateInstance(type);
            // Here malformed text makes JsonDocument.Parse throw a JsonException, which the
            // parse-error wrapping in ReadValue never sees. Unity throws an ArgumentException for
            // a JSON parse error.
            using (JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true }))
                o = ReadInto(o, doc.RootElement, 0);
            return o;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json) || objectToOverwrite == null) return;
            using (JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true }))
                ReadInto(objectToOverwrite, doc.RootElement, 0);
        }

        static object CreateInstance(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); }
        }

        static IEnumerable<FieldInfo> Fields(Type t)
        {
            if (typeof(Object).IsAssignableFrom(t)) return SerializedFields.Of(t);
            List<FieldInfo> list = new List<FieldInfo>();
            Stack<Type> chain = new Stack<Type>();
            for (Type x = t; x != null && x != typeof(object) && x != typeof(ValueType); x = x.BaseType) chain.Push(x);
            foreach (Type x in chain)
                foreach (FieldInfo f in x.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (SerializedFields.IsSerialized(f)) list.Add(f);
            return list;
        }

        static void WriteObject(Utf8JsonWriter w, object obj, int depth)
        {
            w.WriteStartObject();
            if (depth < 10)
                foreach (FieldInfo f in Fields(obj.GetType()))
                {
                    w.WritePropertyName(f.Name);
                    WriteValue(w, f.GetValue(obj), f.FieldType, depth + 1);
                }
            w.WriteEndObject();
        }

        static void WriteValue(Utf8JsonWriter w, object v, Type t, int depth)
        {
            if (typeof(Object).IsAssignableFrom(t))
            {
                w.WriteStartObject();
                w.WriteNumber("instanceID", v is Object o && o ? o.GetInstanceID() : 0);
                w.WriteEndObject();
                return;
            }
            if (t == typeof(string)) { w.WriteStringValue((string)v ?? ""); return; }
            if (t == typeof(bool)) { w.WriteBooleanValue((bool)v); return; }
            if (t.IsEnum) { w.WriteNumberValue(Convert.ToInt64(v)); return; }
            if (t == typeof(float)) { w.WriteNumberValue((float)v); return; }
            if (t == typeof(double)) { w.WriteNumberValue((double)v); return; }
            if (t == typeof(decimal)) { w.WriteNumberValue((decimal)v); return; }
            if (t == typeof(ulong)) { w.WriteNumberValue((ulong)v); return; }
            if (t == typeof(char)) { w.WriteNumberValue((int)(char)v); return; }
            if (t.IsPrimitive) { w.WriteNumberValue(Convert.ToInt64(v)); return; }
            if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                w.WriteStartArray();
                if (v != null) foreach (object e in (IEnumerable)v) WriteValue(w, e, et, depth);
                w.WriteEndArray();
                return;
            }
            if (v == null) v = t.IsValueType ? Activator.CreateInstance(t) : CreateInstance(t);
            WriteObject(w, v, depth);
        }

        static object ReadInto(object target, JsonElement e, int depth)
        {
            if (e.ValueKind != JsonValueKind.Object || depth > 10) return target;
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                JsonElement v;
                if (!e.TryGetProperty(f.Name, out v)) continue;
                if (typeof(Object).IsAssignableFrom(f.FieldType)) continue;
                f.SetValue(target, ReadValue(v, f.FieldType, f.GetValue(target), depth + 1));
            }
            return target;
        }

        static object ReadValue(JsonElement e, Type t, object existing, int depth)
        {
            try
            {
                if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.ValueKind == JsonValueKind.Null ? null : e.GetRawText();
                if (t == typeof(bool)) return e.ValueKind == JsonValueKind.True || (e.ValueKind == JsonValueKind.Number && e.GetDouble() != 0);
                if (t.IsEnum)
                {
                    if (e.ValueKind == JsonValueKind.String) return Enum.Parse(t, e.GetString(), true);
                    return Enum.ToObject(t, e.GetInt64());
                }
                if (t == typeof(char)) return (char)e.GetInt32();
                if (t.IsPrimitive || t == typeof(decimal))
                {
                    if (e.ValueKind == JsonValueKind.String) return Convert.ChangeType(e.GetString(), t, CultureInfo.InvariantCulture);
                    return Convert.ChangeType(e.GetDouble(), t, CultureInfo.InvariantCulture);
                }
                if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
                {
                    Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                    List<object> items = new List<object>();
                    if (e.ValueKind == JsonValueKind.Array)
                        foreach (JsonElement x in e.EnumerateArray()) items.Add(ReadValue(x, et, null, depth));
                    if (t.IsArray)
                    {
                        Array a = Array.CreateInstance(et, items.Count);
                        for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
                        return a;
                    }
                    IList l = (IList)Activator.CreateInstance(t);
                    foreach (object x in items) l.Add(x);
                    return l;
                }
                if (e.ValueKind != JsonValueKind.Object) return existing;
                object o = existing ?? (t.IsValueType ? Activator.CreateInstance(t) : CreateInstance(t));
                return ReadInto(o, e, depth);
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidOperationException || ex is OverflowException)
            {
                throw new ArgumentException("JSON parse error: " + ex.Message);
            }
        }
    }
}
