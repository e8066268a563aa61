// Stand-in for the UnityEngine engine: Resources (files beside the program, prefabs in XML), TextAsset, AudioClip, PlayerPrefs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        // <resourcesPath>/<path>.prefab, .xml, .txt or .wav; a missing path gives null.
        public static Object Load(string path)
        {
            Object o;
            if (cache.TryGetValue(path, out o)) return o;
            string file = Path.Combine(EngineHost.resourcesPath, path);
            string name = Path.GetFileName(path);
            if (File.Exists(file + ".prefab"))
            {
                var doc = new XmlDocument();
                doc.Load(file + ".prefab");
                o = ParseGameObject(doc.DocumentElement, name);
            }
            else if (File.Exists(file + ".xml")) o = new TextAsset(File.ReadAllText(file + ".xml")) { name = name };
            else if (File.Exists(file + ".txt")) o = new TextAsset(File.ReadAllText(file + ".txt")) { name = name };
            else if (File.Exists(file + ".wav")) o = new AudioClip(name, WavLength(File.ReadAllBytes(file + ".wav")));
            if (o != null) cache[path] = o;
            return o;
        }

        /// <summary>
        /// Only the first file found for the path is tried, so a file of another kind at that path
        /// gives null here, where Unity would look for an asset of type T at the path.
        /// </summary>
        public static T Load<T>(string path) where T : Object { return Load(path) as T; }

        // Done on the next frame.
        public static ResourceRequest LoadAsync(string path)
        {
            var r = new ResourceRequest { path = path, frame = EngineHost.frame };
            EngineHost.requests.Add(r);
            return r;
        }

        // A prefab is a template: not in the scene, no messages; Instantiate makes live copies.
        static GameObject ParseGameObject(XmlElement e, string defaultName)
        {
            var go = new GameObject(e.HasAttribute("name") ? e.GetAttribute("name") : defaultName, true);
            if (e.HasAttribute("tag")) go.tag = e.GetAttribute("tag");
            Transform t = go.transform;
            if (e.HasAttribute("position")) t.localPosition = (Vector3)Parse(e.GetAttribute("position"), typeof(Vector3));
            if (e.HasAttribute("rotation")) t.localEulerAngles = (Vector3)Parse(e.GetAttribute("rotation"), typeof(Vector3));
            if (e.HasAttribute("scale")) t.localScale = (Vector3)Parse(e.GetAttribute("scale"), typeof(Vector3));
            foreach (XmlNode n in e.ChildNodes)
            {
                if (!(n is XmlElement c)) continue;
                if (c.Name == "GameObject")
                {
                    ParseGameObject(c, "GameObject").transform.SetParent(t, false);
                    continue;
                }
                Type type = typeof(Object).Assembly.GetType("UnityEngine." + c.Name);
                if (type == null || !typeof(Component).IsAssignableFrom(type))
                {
                    Debug.LogWarning("Prefab " + defaultName + ": no component type " + c.Name);
                    continue;
                }
                Component comp = go.AddComponent(type, false);
                foreach (XmlAttribute a in c.Attributes) SetMember(comp, a.Name, a.Value);
            }
            return go;
        }

        static void SetMember(object target, string name, string value)
        {
            Type t = target.GetType();
            FieldInfo f = t.GetField(name, BindingFlags.Public | BindingFlags.Instance);
            PropertyInfo p = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
            if (f != null) f.SetValue(target, Parse(value, f.FieldType));
            else if (p != null && p.GetSetMethod() != null) p.SetValue(target, Parse(value, p.PropertyType));
            else Debug.LogWarning("Prefab: " + t.Name + " has no member " + name);
        }

        // Numbers, true/false, text, enum names, and "x,y,z" / "x,y" vectors.
        static object Parse(string s, Type type)
        {
            CultureInfo inv = CultureInfo.InvariantCulture;
            if (type == typeof(Vector3) || type == typeof(Vector2))
            {
                string[] p = s.Split(',');
                float[] v = new float[3];
                for (int i = 0; i < p.Length && i < 3; i++) v[i] = float.Parse(p[i].Trim(), inv);
                return type == typeof(Vector3) ? (object)new Vector3(v[0], v[1], v[2]) : new Vector2(v[0], v[1]);
            }
            if (type.IsEnum) return Enum.Parse(type, s, true);
            return Convert.ChangeType(s, type, inv);
        }

        // Seconds of sound in a PCM wave file; 0 for a blank placeholder.
        static float WavLength(byte[] b)
        {
            if (b.Length < 44 || Encoding.ASCII.GetString(b, 0, 4) != "RIFF") return 0;
            int byteRate = BitConverter.ToInt32(b, 28);
            for (int i = 12; i + 8 <= b.Length; i += 8 + BitConverter.ToInt32(b, i + 4))
            {
                if (Encoding.ASCII.GetString(b, i, 4) == "data") return byteRate > 0 ? (float)BitConverter.ToInt32(b, i + 4) / byteRate : 0;
            }
            return 0;
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; private set; }
    }

    public class AudioClip : Object
    {
        // Stand-in's own constructor (the engine makes clips from files).
        public AudioClip(string name, float length = 0)
        {
            this.name = name;
            this.length = length;
        }

        public float length { get; private set; }
    }

    // Kept in an XML file at EngineHost.prefsPath: read on first use and when the path is set, written by Save.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> data;
        static bool dirty;

        static Dictionary<string, object> Data
        {
            get
            {
                if (data == null) Load();
                return data;
            }
        }

        internal static void Load()
        {
            data = new Dictionary<string, object>();
            dirty = false;
            if (!File.Exists(EngineHost.prefsPath)) return;
            var doc = new XmlDocument();
            doc.Load(EngineHost.prefsPath);
            CultureInfo inv = CultureInfo.InvariantCulture;
            foreach (XmlNode n in doc.DocumentElement.ChildNodes)
            {
                if (!(n is XmlElement e)) continue;
                string k = e.GetAttribute("key"), v = e.GetAttribute("value");
                if (e.Name == "int") data[k] = int.Parse(v, inv);
                else if (e.Name == "float") data[k] = float.Parse(v, inv);
                else data[k] = v;
            }
        }

        /// <summary>
        /// The prefs file is written only by this call here; Unity also writes PlayerPrefs to
        /// storage on its own when the application quits.
        /// </summary>
        public static void Save()
        {
            if (!dirty) return;
            var doc = new XmlDocument();
            XmlElement root = doc.CreateElement("prefs");
            doc.AppendChild(root);
            foreach (var kv in Data)
            {
                XmlElement e = doc.CreateElement(kv.Value is int ? "int" : kv.Value is float ? "float" : "string");
                e.SetAttribute("key", kv.Key);
                e.SetAttribute("value", kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture));
                root.AppendChild(e);
            }
            string dir = Path.GetDirectoryName(Path.GetFullPath(EngineHost.prefsPath));
            Directory.CreateDirectory(dir);
            doc.Save(EngineHost.prefsPath);
            dirty = false;
        }

        static T Get<T>(string key, T defaultValue)
        {
            object v;
            return Data.TryGetValue(key, out v) && v is T t ? t : defaultValue;
        }

        static void Set(string key, object value)
        {
            Data[key] = value;
            dirty = true;
        }

        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
        public static float GetFloat(string key, float defaultValue = 0) { return Get(key, defaultValue); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
    }
}
