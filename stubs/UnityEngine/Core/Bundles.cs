// Stand-in for the Unity engine: AssetBundle (a folder under StreamingAssets; over http, that folder zipped), its
// manifest, WWW and Caching.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        internal static readonly List<AssetBundle> Open = new List<AssetBundle>();
        private readonly string folder;
        private readonly List<Object> loaded = new List<Object>();

        private AssetBundle(string folder)
        {
            this.folder = folder;
            name = Path.GetFileName(folder);
        }

        // Unity refuses a second load of a bundle that is still loaded.
        internal static AssetBundle OpenFolder(string folder)
        {
            string full = Path.GetFullPath(folder);
            if (Open.Exists(b => b.folder == full))
            {
                Debug.LogError("The AssetBundle '" + folder + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                return null;
            }
            var bundle = new AssetBundle(full);
            Open.Add(bundle);
            return bundle;
        }

        public T LoadAsset<T>(string name) where T : Object => (T)LoadAsset(name, typeof(T));

        internal Object LoadAsset(string name, Type type)
        {
            if (destroyed)
            {
                Debug.LogError("The AssetBundle has been unloaded.");
                return null;
            }
            string file = Assets.FindFile(folder, name, true);
            Object asset = file == null ? null : Assets.Convert(Assets.LoadFile(folder, file, type), type);
            if (asset != null && !loaded.Contains(asset))
            {
                loaded.Add(asset);
            }
            return asset;
        }

        /// <summary>
        /// Loads the asset at the call and returns a request that already holds it. Unity instead
        /// loads in the background and fills asset only when the load is done.
        /// </summary>
        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object => new AssetBundleRequest(LoadAsset(name, typeof(T)));

        public void Unload(bool unloadAllLoadedObjects)
        {
            Open.Remove(this);
            if (unloadAllLoadedObjects)
            {
                foreach (Object o in loaded)
                {
                    Assets.Forget(o);
                    Engine.DestroyNow(o);
                }
            }
            loaded.Clear();
            destroyed = true;
        }
    }

    public sealed class AssetBundleRequest : AsyncOperation
    {
        internal AssetBundleRequest(Object asset)
        {
            this.asset = asset;
        }

        public Object asset { get; }
    }

    // AssetBundleManifest.json in the manifest bundle's folder: {"bundle": ["direct dependency", ...], ...}.
    public sealed class AssetBundleManifest : Object
    {
        private readonly Dictionary<string, string[]> dependencies = new Dictionary<string, string[]>();

        internal AssetBundleManifest(JObject json)
        {
            foreach (JProperty p in json.Properties())
            {
                dependencies[p.Name] = p.Value.ToObject<string[]>();
            }
        }

        public string[] GetAllDependencies(string assetBundleName)
        {
            var all = new List<string>();
            var todo = new Queue<string>();
            todo.Enqueue(assetBundleName);
            while (todo.Count > 0)
            {
                if (!dependencies.TryGetValue(todo.Dequeue(), out string[] direct))
                {
                    continue;
                }
                foreach (string d in direct)
                {
                    if (d != assetBundleName && !all.Contains(d))
                    {
                        all.Add(d);
                        todo.Enqueue(d);
                    }
                }
            }
            return all.ToArray();
        }
    }

    // The cache keeps each downloaded bundle unpacked in the data folder, under its URL's path (the port of this
    // machine's server changes from start to start) and version, so it outlives the program.
    public static class Caching
    {
        public static bool enabled => true;
        public static bool ready => true;

        internal static string Folder(string url, int version)
        {
            string path = Uri.TryCreate(url, UriKind.Absolute, out Uri uri) ? Uri.UnescapeDataString(uri.AbsolutePath) : url.Split('?')[0];
            return Path.Combine(Application.persistentDataPath, "UnityCache", path.Trim('/'), version.ToString());
        }

        public static bool IsVersionCached(string url, int version) => Directory.Exists(Folder(url, version));
    }

    // file:// and jar:file://...!/assets/ read StreamingAssets files (a folder is a bundle); http(s) reaches this
    // machine only, other hosts fail like a phone offline. Done on a later frame than the request.
    public sealed class WWW : CustomYieldInstruction, IDisposable
    {
        private static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        private readonly int startFrame = Time.frame;
        private readonly Task<(byte[] data, string error, string folder)> fetch;
        private AssetBundle bundle;
        private bool bundleMade;

        public WWW(string url) : this(url, null)
        {
        }

        private WWW(string url, int? cacheVersion)
        {
            this.url = url;
            fetch = cacheVersion.HasValue ? FetchCached(url, Caching.Folder(url, cacheVersion.Value)) : Fetch(url);
        }

        // The cached bundle's folder, else the download unpacked into it.
        private static Task<(byte[], string, string)> FetchCached(string url, string folder)
        {
            if (Directory.Exists(folder))
            {
                return Task.FromResult((new byte[0], (string)null, folder));
            }
            return Fetch(url).ContinueWith(t =>
            {
                (byte[] data, string error, string local) = t.Result;
                if (error != null || local != null)
                {
                    return t.Result;
                }
                try
                {
                    string part = folder + ".part";
                    new ZipArchive(new MemoryStream(data)).ExtractToDirectory(part, true);
                    Directory.Move(part, folder);
                    return (data, (string)null, folder);
                }
                catch (InvalidDataException)
                {
                    return (data, "Not an asset bundle: " + url, (string)null);
                }
            });
        }

        public static WWW LoadFromCacheOrDownload(string url, int version) => new WWW(url, version);

        public string url { get; }
        // The game clock runs faster than real time, so a frame that finds the fetch unfinished waits for it.
        public bool isDone => Time.frame > startFrame && (fetch.IsCompleted || fetch.Wait(TimeSpan.FromSeconds(30)));
        public string error => isDone ? fetch.Result.error : null;
        public byte[] bytes => isDone ? fetch.Result.data ?? new byte[0] : new byte[0];

        // The downloaded bytes decoded into a new texture.
        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(2, 2);
                t.LoadImage(bytes);
                return t;
            }
        }
        public string text => Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF');

        public AssetBundle assetBundle
        {
            get
            {
                if (!bundleMade && isDone)
                {
                    bundleMade = true;
                    string folder = fetch.Result.folder;
                    bundle = folder == null ? null : AssetBundle.OpenFolder(folder);
                }
                return bundle;
            }
        }

        public override bool keepWaiting => !isDone;

        /// <summary>
        /// Does nothing in this stub. Unity's Dispose aborts a download that is still running and
        /// frees the request.
        /// </summary>
        public void Dispose()
        {
        }

        private static Task<(byte[], string, string)> Fetch(string url)
        {
            string path = null;
            if (url.StartsWith("jar:file://") && url.Contains("!/assets/"))
            {
                path = Path.Combine(Application.streamingAssetsPath, url.Substring(url.IndexOf("!/assets/") + 9));
            }
            else if (url.StartsWith("file://"))
            {
                path = Uri.UnescapeDataString(url.Substring(7));
            }
            if (path != null)
            {
                if (Directory.Exists(path))
                {
                    return Task.FromResult((new byte[0], (string)null, path));
                }
                return Task.FromResult(File.Exists(path)
                    ? (File.ReadAllBytes(path), (string)null, (string)null)
                    : (null, "Couldn't open file " + path, null));
            }
            // A host the game names answers from this machine where the host map (a setting, like a hosts file) says so.
            if (Uri.TryCreate(url, UriKind.Absolute, out Uri uri) && Engine.HostMap.TryGetValue(uri.Host, out string local))
            {
                uri = new Uri(new Uri(local), uri.PathAndQuery.TrimStart('/'));
            }
            if (uri != null && (uri.Scheme == "http" || uri.Scheme == "https")
                && (uri.IsLoopback || uri.Host == "localhost"))
            {
                return Task.Run(() => Get(uri));
            }
            return Task.FromResult(((byte[])null, "Cannot resolve destination host", (string)null));
        }

        private static (byte[], string, string) Get(Uri uri)
        {
            try
            {
                using (HttpResponseMessage response = Http.GetAsync(uri).GetAwaiter().GetResult())
                {
                    byte[] body = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                    string error = response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase;
                    return (body, error, null);
                }
            }
            catch (Exception)
            {
                return (null, "Cannot connect to destination host", null);
            }
        }
    }
}
