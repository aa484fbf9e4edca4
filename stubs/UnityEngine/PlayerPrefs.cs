// Stand-in for the Unity engine (UnityEngine.PlayerPrefs): string/int/float preferences kept in a JSON file
// (playerprefs.json) under Application.DataFolder. Changes are kept in memory; Save (and Application.Quit) writes the
// file, as the engine does.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        /// <summary>
        /// Every call takes this lock, so any thread may use the prefs here, whereas Unity throws
        /// when PlayerPrefs is called off the main thread.
        /// </summary>
        static readonly object s_Lock = new object();
        static Dictionary<string, object> s_Values;
        static string s_File;
        static bool s_Dirty;

        static string FilePath { get { return Path.Combine(Application.DataFolder, "playerprefs.json"); } }

        internal static void Reload()
        {
            lock (s_Lock)
            {
                if (s_Dirty && s_Values != null) { try { Write(); } catch (IOException) { } }
                s_Values = null; s_File = null; s_Dirty = false;
            }
        }

        static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values != null) return s_Values;
                s_File = FilePath;
                Dictionary<string, object> d = new Dictionary<string, object>();
                try
                {
                    if (File.Exists(s_File))
                    {
                        using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(s_File)))
                            foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                            {
                                // stored as {"t":"s|i|f","v":...}
                                string t = p.Value.GetProperty("t").GetString();
                                JsonElement v = p.Value.GetProperty("v");
                                if (t == "i") d[p.Name] = v.GetInt32();
                                else if (t == "f") d[p.Name] = (float)v.GetDouble();
                                else d[p.Name] = v.GetString();
                            }
                    }
                }
                catch (Exception e) { Console.Out.WriteLine("[PlayerPrefs] could not read " + s_File + ": " + e.Message); }
                s_Values = d;
                return d;
            }
        }

        static void Write()
        {
            Dictionary<string, object> d = Values;
            using (MemoryStream ms = new MemoryStream())
            {
                using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = true }))
                {
                    w.WriteStartObject();
                    foreach (var p in d)
                    {
                        w.WritePropertyName(p.Key);
                        w.WriteStartObject();
                        if (p.Value is int i) { w.WriteString("t", "i"); w.WriteNumber("v", i); }
                        else if (p.Value is float f) { w.WriteString("t", "f"); w.WriteNumber("v", f); }
                        else { w.WriteString("t", "s"); w.WriteString("v", (string)p.Value); }
                        w.WriteEndObject();
                    }
                    w.WriteEndObject();
                }
                string file = s_File ?? FilePath;
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                string tmp = file + ".tmp";
                File.WriteAllBytes(tmp, ms.ToArray());
                File.Move(tmp, file, true);
            }
        }

        static void Set(string key, object value)
        {
            if (key == null) throw new ArgumentNullException("key");
            lock (s_Lock) { Values[key] = value; s_Dirty = true; }
        }

        static T Get<T>(string key, T defaultValue)
        {
            if (key == null) return defaultValue;
            lock (s_Lock)
            {
                object v;
                if (Values.TryGetValue(key, out v) && v is T t) return t;
                return defaultValue;
            }
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static int GetInt(string key) { return Get(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static float GetFloat(string key) { return Get(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static string GetString(string key) { return Get(key, ""); }
        public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
        public static bool HasKey(string key) { lock (s_Lock) return key != null && Values.ContainsKey(key); }
        public static void DeleteKey(string key) { lock (s_Lock) { if (key != null && Values.Remove(key)) s_Dirty = true; } }
        public static void DeleteAll() { lock (s_Lock) { Values.Clear(); s_Dirty = true; } }
        public static void Save() { lock (s_Lock) { Write(); s_Dirty = false; } }
        internal static void SaveIfDirty() { lock (s_Lock) { if (s_Dirty) { Write(); s_Dirty = false; } } }
    }
}
