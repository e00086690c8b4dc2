// Stand-in for UnityEngine's Resources, Sprite, AudioClip, RuntimeAnimatorController and SceneManager (Unity engine, not
// available here): assets are read from the output folder's Resources/; prefabs are this stand-in's own JSON format.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public class Sprite : Object
    {
        public Rect rect;
    }

    public class AudioClip : Object
    {
        public float length;
    }

    public class RuntimeAnimatorController : Object
    {
        internal string[] states = new string[0];
        // A state's clip length and its animation events (method, time in the clip), for the states whose line names them.
        internal readonly Dictionary<string, Tuple<float, List<Tuple<string, float>>>> clips = new Dictionary<string, Tuple<float, List<Tuple<string, float>>>>();

        // One state a line: its name, then optionally its clip's length and events as "Method@time", e.g. "Run 0.5 PlayStepSound@0.125".
        internal static RuntimeAnimatorController Read(string file)
        {
            var lines = File.ReadAllLines(file).Select(l => l.Split(' ', StringSplitOptions.RemoveEmptyEntries)).Where(w => w.Length > 0).ToList();
            var controller = new RuntimeAnimatorController { states = lines.Select(w => w[0]).ToArray() };
            foreach (string[] w in lines.Where(w => w.Length > 1))
                controller.clips[w[0]] = Tuple.Create(Number(w[1]), w.Skip(2).Select(e => e.Split('@')).Select(e => Tuple.Create(e[0], Number(e[1]))).ToList());
            return controller;
        }

        private static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        private static readonly Dictionary<string, Type> componentTypes = new Dictionary<string, Type>();
        private static readonly string[] extensions = { ".prefab", ".png", ".wav", ".controller" };

        static Resources() { Host.ResetHooks += cache.Clear; }

        private static string Root { get { return Path.Combine(Host.DataPath, "Resources"); } }

        public static Object Load(string path) { return Load<Object>(path); }

        public static T Load<T>(string path) where T : Object
        {
            foreach (string ext in extensions)
            {
                string file = Path.Combine(Root, path + ext);
                if (File.Exists(file) && LoadFile(file) is T asset) return asset;
            }
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir)) return new T[0];
            return Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal)
                .Where(f => extensions.Contains(Path.GetExtension(f))).Select(LoadFile).OfType<T>().ToArray();
        }

        private static Object LoadFile(string file)
        {
            if (cache.TryGetValue(file, out Object cached)) return cached;
            string name = Path.GetFileNameWithoutExtension(file);
            Object asset;
            switch (Path.GetExtension(file))
            {
                case ".prefab": asset = BuildPrefab(file); break;
                case ".png":
                    byte[] png = File.ReadAllBytes(file);
                    // Only the size is read, from the width and height fields of the PNG header;
                    // no texture is loaded, unlike Unity, whose Sprite also has one, and rect's x
                    // and y stay 0.
                    asset = new Sprite { rect = new Rect { width = BigEndian(png, 16), height = BigEndian(png, 20) } };
                    break;
                // Unlike Unity, which reads the clip's samples, the length is the file size less a
                // fixed 44-byte header, divided by the byte rate at offset 28. For example, an
                // 88,244-byte file at 44,100 bytes a second gives 2 seconds. Any extra chunks
                // count as sound, and a zero byte rate gives 0.
                case ".wav": asset = new AudioClip { length = WavLength(file) }; break;
                default:
                    asset = RuntimeAnimatorController.Read(file);
                    break;
            }
            // A prefab keeps the name from its JSON, or "GameObject" when none is given, where
            // Unity names a prefab asset after its file; every other asset takes the file name.
            if (!(asset is GameObject)) asset.name = name;
            return cache[file] = asset;
        }

        private static int BigEndian(byte[] b, int at) { return b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3]; }

        private static float WavLength(string file)
        {
            byte[] b = File.ReadAllBytes(file);
            int byteRate = BitConverter.ToInt32(b, 28);
            return byteRate > 0 ? (b.Length - 44) / (float)byteRate : 0;
        }

        private static GameObject BuildPrefab(string file)
        {
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
            {
                Host.BuildingAsset = true;
                try
                {
                    var fields = new List<Tuple<Component, JsonElement>>();
                    GameObject root = BuildObject(doc.RootElement, null, fields);
                    foreach (var f in fields)
                        foreach (JsonProperty p in f.Item2.EnumerateObject())
                            Host.Set(f.Item1, p.Name, Convert(p.Value, Host.MemberType(f.Item1, p.Name), root));
                    return root;
                }
                finally { Host.BuildingAsset = false; }
            }
        }

        private static GameObject BuildObject(JsonElement e, Transform parent, List<Tuple<Component, JsonElement>> fields)
        {
            JsonElement v;
            var types = new List<Type>();
            if (e.TryGetProperty("components", out JsonElement comps))
                foreach (JsonElement c in comps.EnumerateArray()) types.Add(ComponentType(c.GetProperty("type").GetString()));
            var g = new GameObject(e.TryGetProperty("name", out v) ? v.GetString() : "GameObject", types.Where(t => typeof(Transform).IsAssignableFrom(t)).ToArray());
            if (e.TryGetProperty("layer", out v)) g.layer = v.GetInt32();
            if (e.TryGetProperty("tag", out v)) g.tag = v.GetString();
            if (e.TryGetProperty("active", out v)) g.active = v.GetBoolean();
            if (parent != null) g.transform.SetParent(parent, false);
            if (e.TryGetProperty("position", out v)) g.transform.localPosition = (Vector3)Convert(v, typeof(Vector3), null);
            if (e.TryGetProperty("rotation", out v)) g.transform.localRotation = Quaternion.Euler((Vector3)Convert(v, typeof(Vector3), null));
            if (e.TryGetProperty("scale", out v)) g.transform.localScale = (Vector3)Convert(v, typeof(Vector3), null);
            if (e.TryGetProperty("components", out comps))
                foreach (JsonElement c in comps.EnumerateArray())
                {
                    Type t = ComponentType(c.GetProperty("type").GetString());
                    Component comp = typeof(Transform).IsAssignableFrom(t) ? g.transform : g.GetComponent(t) != null && !types.Contains(t) ? g.GetComponent(t) : g.AddComponent(t);
                    types.Remove(t);
                    if (c.TryGetProperty("enabled", out v) && comp is Behaviour b) b.isEnabled = v.GetBoolean();
                    if (c.TryGetProperty("fields", out v)) fields.Add(Tuple.Create(comp, v));
                }
            if (e.TryGetProperty("children", out v))
                foreach (JsonElement child in v.EnumerateArray()) BuildObject(child, g.transform, fields);
            return g;
        }

        private static Type ComponentType(string name)
        {
            if (!componentTypes.TryGetValue(name, out Type type))
            {
                type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
                    .Where(t => typeof(Component).IsAssignableFrom(t) && (t.FullName == name || t.Name == name))
                    .OrderBy(t => t.FullName == name ? 0 : 1).FirstOrDefault();
                componentTypes[name] = type ?? throw new TypeLoadException("No component type " + name);
            }
            return type;
        }

        // A prefab's field value, converted to the field's type.
        internal static object Convert(JsonElement v, Type type, GameObject root)
        {
            if (v.ValueKind == JsonValueKind.Null) return null;
            if (type == typeof(string)) return v.GetString();
            if (type == typeof(bool)) return v.GetBoolean();
            if (type.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(type, v.GetString()) : Enum.ToObject(type, v.GetInt32());
            if (type.IsPrimitive) return System.Convert.ChangeType(v.GetDouble(), type);
            if (type == typeof(Vector2) || type == typeof(Vector3) || type == typeof(Vector4) || type == typeof(Color) || type == typeof(Quaternion))
            {
                float[] f = v.EnumerateArray().Select(x => x.GetSingle()).Concat(new float[4]).ToArray();
                if (type == typeof(Vector2)) return new Vector2(f[0], f[1]);
                if (type == typeof(Vector3)) return new Vector3(f[0], f[1], f[2]);
                // A quaternion is written as three Euler angles passed to Quaternion.Euler, where
                // Unity serializes its four components.
                if (type == typeof(Quaternion)) return Quaternion.Euler(f[0], f[1], f[2]);
                if (type == typeof(Vector4)) return new Vector4(f[0], f[1], f[2], f[3]);
                return new Color(f[0], f[1], f[2], v.GetArrayLength() > 3 ? f[3] : 1f);
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                // An object field holds either a path under Resources/ or "#" plus a path under
                // the prefab's root ("#" alone is the root), where Unity stores object references
                // by file ID and GUID.
                string path = v.GetString();
                if (!path.StartsWith("#")) return typeof(Resources).GetMethods().First(m => m.Name == "Load" && m.IsGenericMethod).MakeGenericMethod(type == typeof(Object) ? typeof(Object) : type).Invoke(null, new object[] { path });
                Transform t = path.Length == 1 ? root.transform : root.transform.Find(path.Substring(1));
                return type == typeof(GameObject) ? t.gameObject : (object)t.gameObject.GetComponent(type);
            }
            if (type.IsArray)
            {
                Type et = type.GetElementType();
                Array a = Array.CreateInstance(et, v.GetArrayLength());
                int i = 0;
                foreach (JsonElement x in v.EnumerateArray()) a.SetValue(Convert(x, et, root), i++);
                return a;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (System.Collections.IList)Activator.CreateInstance(type);
                foreach (JsonElement x in v.EnumerateArray()) list.Add(Convert(x, type.GetGenericArguments()[0], root));
                return list;
            }
            object obj = Activator.CreateInstance(type);
            foreach (JsonProperty p in v.EnumerateObject()) Host.Set(obj, p.Name, Convert(p.Value, Host.MemberType(obj, p.Name), root));
            return obj;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { Host.RequestScene(sceneName); }
        public static Scene GetActiveScene() { return new Scene { name = Host.ActiveScene }; }
    }
}
