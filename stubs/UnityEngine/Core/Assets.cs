// Stand-in for the Unity engine: asset files (Resources, asset bundle folders): data assets, prefabs, text, art.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json.Linq;

namespace UnityEngine.StandIn
{
    // Files: <path>.prefab.json (a GameObject tree), <path>.asset.json or <path>.json (serialized fields of a
    // ScriptableObject, type from "$type" or the requested type), <path>.txt/.bytes (TextAsset), and any
    // other <path>.<ext> (art: a blank placeholder of the requested type named after the file).
    internal static class Assets
    {
        private static readonly string[] Suffixes = { ".prefab.json", ".asset.json", ".json", ".txt", ".bytes", "" };
        private static readonly Dictionary<string, Object> Loaded = new Dictionary<string, Object>();
        private static string root;

        // UNITY_ASSETS_PATH, else the folder "assets" found walking up from the current and the program directory.
        internal static string Root
        {
            get
            {
                string env = Environment.GetEnvironmentVariable("UNITY_ASSETS_PATH");
                if (!string.IsNullOrEmpty(env))
                {
                    return env;
                }
                return root ??= Walk(Directory.GetCurrentDirectory()) ?? Walk(AppContext.BaseDirectory)
                    ?? Path.Combine(Directory.GetCurrentDirectory(), "assets");
            }
        }

        private static string Walk(string dir)
        {
            for (DirectoryInfo d = new DirectoryInfo(dir); d != null; d = d.Parent)
            {
                string candidate = Path.Combine(d.FullName, "assets");
                if (Directory.Exists(candidate))
                {
                    return candidate;
                }
            }
            return null;
        }

        internal static void Clear()
        {
            Loaded.Clear();
            root = null;
            AssetBundle.Open.Clear();
        }

        private static string Match(string[] entries, string name) =>
            Array.Find(entries, e => string.Equals(Path.GetFileName(e), name, StringComparison.OrdinalIgnoreCase));

        // Case-insensitive folder under root for a '/' separated path.
        internal static string FindDirectory(string rootDir, string path)
        {
            string dir = rootDir;
            foreach (string part in path.Split(new[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries))
            {
                dir = Directory.Exists(dir) ? Match(Directory.GetDirectories(dir), part) : null;
                if (dir == null)
                {
                    return null;
                }
            }
            return dir;
        }

        internal static string FindFile(string rootDir, string path, bool anyDepth)
        {
            path = path.Replace('\\', '/');
            int slash = path.LastIndexOf('/');
            string dir = FindDirectory(rootDir, slash < 0 ? string.Empty : path.Substring(0, slash));
            string name = path.Substring(slash + 1);
            if (dir != null)
            {
                string[] files = Directory.GetFiles(dir);
                Array.Sort(files, StringComparer.Ordinal);
                // Suffixes are tried in order, with case ignored. For "Logo" that is
                // Logo.prefab.json, then .asset.json, .json, .txt, .bytes and a bare Logo. After
                // those comes the first file, in ordinal order, whose name starts with "Logo.",
                // such as Logo.png.
                foreach (string suffix in Suffixes)
                {
                    string f = Match(files, name + suffix);
                    if (f != null)
                    {
                        return f;
                    }
                }
                string art = Array.Find(files, f => Path.GetFileName(f).StartsWith(name + ".", StringComparison.OrdinalIgnoreCase));
                if (art != null)
                {
                    return art;
                }
            }
            if (anyDepth && slash < 0 && Directory.Exists(rootDir))
            {
                foreach (string sub in Directory.GetDirectories(rootDir, "*", SearchOption.AllDirectories))
                {
                    string f = FindFile(sub, name, false);
                    if (f != null)
                    {
                        return f;
                    }
                }
            }
            return null;
        }

        internal static Object Load(string rootDir, string path, Type type, bool anyDepth)
        {
            string file = FindFile(rootDir, path, anyDepth);
            return file == null ? null : Convert(LoadFile(rootDir, file, type), type);
        }

        internal static Object Convert(Object o, Type type)
        {
            if (o is GameObject go && typeof(Component).IsAssignableFrom(type))
            {
                return go.GetComponent(type);
            }
            return o != null && type.IsInstanceOfType(o) ? o : null;
        }

        internal static Object LoadFile(string rootDir, string file, Type type)
        {
            string lower = file.ToLowerInvariant();
            string stem = Path.GetFileName(file);
            stem = stem.IndexOf('.') > 0 ? stem.Substring(0, stem.IndexOf('.')) : stem;
            bool json = lower.EndsWith(".json");
            string kind = type == typeof(TextAsset) || !json && type == typeof(Object) ? "text"
                : json && (lower.EndsWith(".prefab.json") || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) ? "prefab"
                : type == typeof(AssetBundleManifest) ? "manifest"
                : json ? "data"
                : "art:" + type.FullName;
            string key = file + "|" + kind;
            // The cache is keyed by file and kind, so one file can be cached as both text and
            // data. The bool test on Object fails for a destroyed asset, which is then loaded
            // afresh.
            if (Loaded.TryGetValue(key, out Object cached) && cached)
            {
                return cached;
            }
            Object result;
            switch (kind)
            {
                case "text":
                    result = new TextAsset(File.ReadAllBytes(file));
                    break;
                case "prefab":
                    result = LoadPrefab(rootDir, JObject.Parse(File.ReadAllText(file)));
                    break;
                case "manifest":
                    result = new AssetBundleManifest(JObject.Parse(File.ReadAllText(file)));
                    break;
                case "data":
                    JObject data = JObject.Parse(File.ReadAllText(file));
                    Type t = data["$type"] != null ? Types.Find((string)data["$type"]) : type;
                    if (t == null || t.IsAbstract || !typeof(Object).IsAssignableFrom(t))
                    {
                        Debug.LogError("Asset " + file + ": cannot make an object of type " + (string)data["$type"]);
                        return null;
                    }
                    result = (Object)Fields.New(t);
                    result.name = stem;
                    Loaded[key] = result;
                    new JsonReader(rootDir, null).Fill(result, data);
                    if (result is ScriptableObject so)
                    {
                        Engine.AwakeAsset(so);
                    }
                    return result;
                default:
                    // An art file becomes a blank object of the requested type. Requests that
                    // could not be built that way get null: an abstract type, Object, GameObject,
                    // a component, a ScriptableObject, or a .meta file.
                    if (type.IsAbstract || type == typeof(Object) || type == typeof(GameObject) || lower.EndsWith(".meta")
                        || typeof(Component).IsAssignableFrom(type) || typeof(ScriptableObject).IsAssignableFrom(type))
                    {
                        return null;
                    }
                    result = (Object)Fields.New(type);
                    break;
            }
            if (result != null)
            {
                result.name = stem;
                Loaded[key] = result;
            }
            return result;
        }

        internal static void Forget(Object o)
        {
            foreach (KeyValuePair<string, Object> pair in new List<KeyValuePair<string, Object>>(Loaded))
            {
                if (pair.Value == (object)o)
                {
                    Loaded.Remove(pair.Key);
                }
            }
        }

        // Builds the template tree: {name, active, tag, layer, components: [{"$type": ..., fields}], children: [...]}.
        private static GameObject LoadPrefab(string rootDir, JObject json)
        {
            var pending = new List<(object target, JObject fields)>();
            GameObject go = Build(json, null, pending);
            var reader = new JsonReader(rootDir, go);
            foreach ((object target, JObject fields) in pending)
            {
                reader.Fill(target, fields);
            }
            return go;
        }

        private static GameObject Build(JObject node, Transform parent, List<(object, JObject)> pending)
        {
            var go = new GameObject((string)node["name"] ?? "GameObject", true)
            {
                selfActive = (bool?)node["active"] ?? true,
                tag = (string)node["tag"] ?? "Untagged",
                layer = (int?)node["layer"] ?? 0
            };
            go.transformRef.Attach(parent);
            if (node["components"] is JArray components)
            {
                foreach (JObject c in components)
                {
                    Type type = Types.Find((string)c["$type"] ?? string.Empty);
                    if (type == null || !typeof(Component).IsAssignableFrom(type))
                    {
                        Debug.LogError("Prefab " + go.name + ": unknown component type " + (string)c["$type"]);
                        continue;
                    }
                    pending.Add((go.AddRaw(type, false), c));
                }
            }
            if (node["children"] is JArray children)
            {
                foreach (JObject child in children)
                {
                    Build(child, go.transformRef, pending);
                }
            }
            return go;
        }
    }
}

namespace UnityEngine
{
    using UnityEngine.StandIn;

    public class TextAsset : Object
    {
        private readonly byte[] data;

        internal TextAsset(byte[] data)
        {
            this.data = data;
        }

        public string text => Encoding.UTF8.GetString(data).TrimStart('\uFEFF');
    }

    public static class Resources
    {
        private static string Folder => Path.Combine(Assets.Root, "Resources");

        /// <summary>
        /// Loads with type Object, so a non-JSON file comes back as a TextAsset and a plain .json
        /// file as a data object, where Unity returns the asset under its own type.
        /// </summary>
        public static Object Load(string path) => Assets.Load(Folder, path, typeof(Object), false);

        public static T Load<T>(string path) where T : Object => (T)Assets.Load(Folder, path, typeof(T), false);

        // Every asset of the type in the folder at path (or the single asset at path).
        public static T[] LoadAll<T>(string path) where T : Object
        {
            var result = new List<T>();
            string dir = Assets.FindDirectory(Folder, path);
            if (dir == null)
            {
                T single = Load<T>(path);
                if (single != null)
                {
                    result.Add(single);
                }
                return result.ToArray();
            }
            string[] files = Directory.GetFiles(dir);
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string file in files)
            {
                if (Assets.Convert(Assets.LoadFile(Folder, file, typeof(T)), typeof(T)) is T asset)
                {
                    result.Add(asset);
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Unloads nothing and leaves the Loaded cache as it is, where Unity frees assets that are
        /// no longer referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
    }
}
