/*
 * Loads asset bundles and assets from them, caches both, and tells observers when each load
 * finishes. An asset request enters through LoadAsset, which asks LoadAssetBundle for the bundle.
 * Bundle downloads run one at a time under _isLoadingBundle. Requests that arrive during a
 * download wait in a queue, and the manifest's dependencies are loaded before their bundle. When a
 * bundle is ready, its callback (a KoAssetLoadingRequest) comes back into LoadAsset, which serves
 * the cached asset, queues the request behind a load already in progress, or starts
 * LoadAssetAsync. LoadManifest must run first, because bundle loads wait until the manifest is
 * set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Quavarel.Extensions;
using Quavarel.Net;

namespace PrideLin
{
    public class KoAssetBundleLoader : KoSingletonPrefab<KoAssetBundleLoader>
    {
        // Persistent assetbundles are used for assetbundles that are expected to never get unloaded
        private HashSet<AssetBundle> persistentAssetBundles = new HashSet<AssetBundle>();
        // Assetbundles that are loaded
        private Dictionary<string, AssetBundle> _loadedBundles = new Dictionary<string, AssetBundle>();
        /// <summary>
        /// Represents assets and bundles that were not loaded because they are already loaded
        /// </summary>
        private Dictionary<AssetBundle, Dictionary<string, UnityEngine.Object>> _loadedAssets = new Dictionary<AssetBundle, Dictionary<string, UnityEngine.Object>>();
        /// <summary>
        /// Bundle requests that arrived while another download held _isLoadingBundle; each finished
        /// top-level download starts at most one of them.
        /// </summary>
        private Queue<KoAssetBundleLoadingRequest> _assetBundlesToLoad = new Queue<KoAssetBundleLoadingRequest>();
        private List<KoIAssetBundleObserver> _assetBundleObservers = new List<KoIAssetBundleObserver>();
        private List<KoILoadedAssetObserver> _loadedAssetsObservers = new List<KoILoadedAssetObserver>();
        /// <summary>
        /// True while a top-level download runs; dependency downloads leave it set for their parent
        /// to clear.
        /// </summary>
        private bool _isLoadingBundle = false;
        private AssetBundleManifest _manifest;
        /// <summary>
        /// Set by LoadManifest; DownloadAndCache uses this prefix plus the bundle name when no
        /// remote URL is known.
        /// </summary>
        private string _bundlesPath;
        /// <summary>
        /// Requests waiting for an asset whose load has already started, keyed by the bundle's
        /// string form plus the asset name.
        /// </summary>
        private Dictionary<string, Queue> _assetsToLoad = new Dictionary<string, Queue>();

        /// <summary>
        /// Returns local path or jar:file:// for Android, which has a different file location for StreamingAssets
        /// </summary>
        /// <value>The location of the bundles local URL/</value>
        public string BundlesLocalPath 
        { 
            get 
            {
                return Application.platform == RuntimePlatform.Android ? string.Format("jar:file://{0}!/assets/", Application.dataPath) : string.Format("file://{0}/", Application.streamingAssetsPath);
            }
        }

        void Start()
        {
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (_loadedAssets != null)
            {
                // Unload(true) destroys each bundle together with every asset loaded from it.
                ExtendedDictionary.ForEachKey(_loadedAssets, bundle => bundle.Unload(true));
            }

            if (_loadedBundles != null)
            {
                ExtendedDictionary.ForEachValue(_loadedBundles, bundle => bundle.Unload(true));
            }

            _loadedAssets = null;
            _loadedBundles = null;
            _assetBundleObservers = null;
            _loadedAssetsObservers = null;
            _assetsToLoad = null;
        }

        public bool IsAssetBundleLoaded(string assetBundleName)
        {
            return _loadedBundles.ContainsKey(assetBundleName);
        }

        public void RegisterAssetBundleObserver(KoIAssetBundleObserver pBundleObserver)
        {
            _assetBundleObservers.Add(pBundleObserver);
        }

        public void UnregisterAssetBundleObserver(KoIAssetBundleObserver pBundleObserver)
        {
            _assetBundleObservers.Remove(pBundleObserver);
        }

        public void RegisterLoadedAssetObserver(KoILoadedAssetObserver pAssetLoadedObserver)
        {
            _loadedAssetsObservers.Add(pAssetLoadedObserver);
        }

        public void UnregisterLoadedAssetObserver(KoILoadedAssetObserver pAssetLoadedObserver)
        {
            _loadedAssetsObservers.Remove(pAssetLoadedObserver);
        }

        /// <summary>
        /// Stores pPath as the local bundle prefix, then reads the manifest bundle at pPath plus
        /// pManifestName. LoadAssetBundle calls wait until this sets _manifest. On a load error it
        /// logs and stops with _manifest still unset.
        /// </summary>
        public IEnumerator LoadManifest(string pPath, string pManifestName)
        {
            _bundlesPath = pPath;
            // Try to load manifest
            using (WWW www = new WWW(_bundlesPath + pManifestName))
            {
                yield return www;
                if (!string.IsNullOrEmpty(www.error))
                {
                    Debug.LogError(string.Format("Failed to load AssetBundle manifest {0}: {1}", pManifestName, www.error));
                    yield break;
                }

                // The manifest object outlives its bundle, since Unload(false) below frees the
                // bundle data but not objects already loaded from it.
                _manifest = www.assetBundle.LoadAsset<AssetBundleManifest>("AssetBundleManifest");
                yield return null;

                // Unload previous assetbundle so the manifest can be loaded again later
                www.assetBundle.Unload(false);
            }
        }

        /// <summary>
        /// Replays a queued request through the public overload, so it goes through the cache and
        /// busy checks again.
        /// </summary>
        private IEnumerator LoadAssetBundle(KoAssetBundleLoadingRequest pRequest)
        {
            yield return StartCoroutine(LoadAssetBundle(pRequest.BundleName, pRequest.Callback));
        }

        /// <summary>
        /// Waits for the end of the frame and for the manifest, then takes one of three paths. A
        /// cached bundle is handed to pCallback with false for "new". An idle loader downloads the
        /// bundle. A busy loader queues the request for a later download to resume.
        /// </summary>
        public IEnumerator LoadAssetBundle(string pBundleName, System.Action<AssetBundle, bool> pCallback)
        {
            yield return new WaitForEndOfFrame();
            
            while (_manifest == null) {
				yield return null;
			}

            if(_loadedBundles.ContainsKey(pBundleName))
            {
                pCallback(_loadedBundles[pBundleName], false);
                
                // A cache hit starts no download, so the next queued request is started here to
                // keep the queue moving.
                if(_assetBundlesToLoad.Count > 0)
                {
                    StartCoroutine(LoadAssetBundle(_assetBundlesToLoad.Dequeue()));
                }
            }
            else if(!_isLoadingBundle)
            {
                yield return StartCoroutine(DownloadAndCache(pBundleName, false, pCallback));
            }
            else
            {
                _assetBundlesToLoad.Enqueue(new KoAssetBundleLoadingRequest(pBundleName, pCallback));


            }
        }

        /// <summary>
        /// Downloads pBundleName after its dependencies, registers it in both caches, runs the
        /// bundle observers, then calls pCallback with true. Dependencies go through this same
        /// method one at a time and are skipped if already cached. Because pIsDependency is set for
        /// them, they neither clear _isLoadingBundle nor drain the queue; only the top-level call
        /// does that at its end.
        /// </summary>
        private IEnumerator DownloadAndCache(string pBundleName, bool pIsDependency, System.Action<AssetBundle, bool> pCallback)
        {
            _isLoadingBundle = true;

            Debug.Log("Download AssetBundle: " + pBundleName);

            while (!Caching.ready)
            {
                yield return null;
            }

            // Load dependencies
            string[] dependencies = _manifest.GetAllDependencies(pBundleName);

            foreach(string iDependency in dependencies)
            {
                if(_loadedBundles.ContainsKey(iDependency))
                {
                    continue;
                }

                yield return StartCoroutine(DownloadAndCache(iDependency, true, null));
            }

            // Holds the download until KoAssetLoader's downloader, if one is set, reports
            // IsLoaded.
            while(KoSingletonPrefab<KoAssetLoader>.Instance.downloader != null && !KoSingletonPrefab<KoAssetLoader>.Instance.downloader.IsLoaded)
            {
                yield return new WaitForEndOfFrame();
            }


            string url = null;
            int version = 0;

            // An empty URL reads the bundle from the local prefix; otherwise it comes from Unity's
            // cache or is downloaded for the given version.
            S3DataDownloader.Get.GetAssetBundleWWWPathAndVersion(pBundleName, out url, out version);
            WWW www;

            if (String.IsNullOrEmpty(url))
            {
                www = new WWW(_bundlesPath + pBundleName);
            }
            else
            {
                KoLogger.Log(string.Format("Using {0} from cached asset bundle", pBundleName));
                www = WWW.LoadFromCacheOrDownload(url, version);
            }

            yield return www;

            AssetBundle bundle = www.assetBundle;

            // A failed download or data that is no bundle gives no bundle: it is logged, nothing
            // is cached or handed on, and the loading flag below is still released.
            if (bundle == null)
            {
                Debug.LogError(string.Format("Failed to load AssetBundle {0}: {1}", pBundleName, www.error));
            }
            else
            {
                _loadedBundles.Add(pBundleName, bundle);
                // Each bundle gets an empty asset lookup here, which LoadAsset requires; LoadAsset
                // with a bundle missing from this map throws.
                _loadedAssets.Add(bundle, new Dictionary<string, UnityEngine.Object>());

                foreach (KoIAssetBundleObserver iObserver in _assetBundleObservers)
                {
                    // Observers run in registration order, each finishing before the next and
                    // before the caller's callback.
                    yield return iObserver.OnAssetBundleLoaded(bundle);
                }

                // Call BundleLoaded callback
                if (pCallback != null)
                {
                    pCallback(bundle, true);
                }
            }

            // Dispose datachunk
            www.Dispose();

            if (pIsDependency)
            {
                yield break;
            }

            _isLoadingBundle = false;

            // The request started here drains the next one in turn when its own download ends.
            if(_assetBundlesToLoad.Count > 0)
            {
                StartCoroutine(LoadAssetBundle(_assetBundlesToLoad.Dequeue()));
            }
        }

        /// <summary>
        /// Behaves like LoadAsset, but marks the bundle persistent before passing the result on, so
        /// Unload(false) keeps the bundle and its asset lookup.
        /// </summary>
        public void LoadPersistentAsset<T>(string pBundleName, string pAsset, System.Action<T, bool, AssetBundle, bool> pCallback)
            where T : UnityEngine.Object
        {
            LoadAsset<T>(pBundleName, pAsset, (asset, isNewAsset, bundle, isNewBundle) =>
            {
                // Unity's object truth test, which is false for a missing or destroyed bundle.
                if (bundle)
                {
                    KoLogger.Log(string.Format("Marking \"{0}-{1}\" as a persistent asset", pBundleName, pAsset));
                    persistentAssetBundles.Add(bundle);
                }

                if (pCallback != null)
                {
                    pCallback(asset, isNewAsset, bundle, isNewBundle);
                }
            });
        }

        /// <summary>
        /// The request's LoadAsset method serves as the bundle callback, so once the bundle is
        /// ready, control comes back to the overload below with the bundle and its "new" flag.
        /// </summary>
        public void LoadAsset<T>(string pBundleName, string pAsset, System.Action<T, bool, AssetBundle, bool> pCallback)
            where T : UnityEngine.Object
        {
            KoAssetLoadingRequest<T> request = new KoAssetLoadingRequest<T>(pAsset, pBundleName, pCallback);

            StartCoroutine(LoadAssetBundle(pBundleName, request.LoadAsset));
        }

        /// <summary>
        /// Requires pBundle to be in _loadedAssets. An asset name not yet in the lookup gets a null
        /// placeholder and an async load. A stored object of type T is returned at once with
        /// isNewAsset false. A null entry means a load is in flight, so the request waits in
        /// _assetsToLoad until LoadAssetAsync serves it.
        /// </summary>
        public void LoadAsset<T>(AssetBundle pBundle, KoAssetLoadingRequest<T> pAssetRequest, bool pIsNewBundle)
            where T : UnityEngine.Object
        {
            string assetName = pAssetRequest.AssetName;
            Dictionary<string, UnityEngine.Object> loadedAssets = _loadedAssets[pBundle];

            if(loadedAssets.ContainsKey(assetName))
            {
                Queue loadedAssetQueue = null;
                // Built the same way as in LoadAssetAsync (bundle ToString plus asset name), so
                // both sides use the same key for a given asset.
                string assetKey = pBundle + assetName;
            
                if(_assetsToLoad.ContainsKey(assetKey))
                {
                    loadedAssetQueue = _assetsToLoad[assetKey];
                }
                else
                {
                    loadedAssetQueue = new Queue();

                    _assetsToLoad.Add(assetKey, loadedAssetQueue);
                }

                // "as T" also yields null when the stored object is of another type, so such a
                // request is queued like one waiting on a placeholder.
                T loadedAsset = loadedAssets[assetName] as T;

                if (loadedAsset == null)
                {
                    loadedAssetQueue.Enqueue(pAssetRequest);
                }
                else
                {
                    if(pAssetRequest.Callback != null)
                        pAssetRequest.Callback(loadedAsset, false, pBundle, pIsNewBundle);
                }
            }
            else
            {
                // The placeholder marks the load as started, so later requests for the same asset
                // queue instead of starting a second load.
                _loadedAssets[pBundle].Add(assetName, null);

                StartCoroutine(LoadAssetAsync(pBundle, pAssetRequest, pIsNewBundle));
            }
        }

        /// <summary>
        /// Loads the asset and stores it over the placeholder, then runs the asset observers in
        /// order. Waiting requests are then served with isNewAsset false, and the request that
        /// started the load gets true last.
        /// </summary>
        private IEnumerator LoadAssetAsync<T>(AssetBundle pBundle, KoAssetLoadingRequest<T> pAssetRequest, bool pIsNewBundle)
            where T : UnityEngine.Object
        {
            string assetName = pAssetRequest.AssetName;
            System.Action<T, bool, AssetBundle, bool> callback = pAssetRequest.Callback;
            AssetBundleRequest request = pBundle.LoadAssetAsync<T>(assetName);

            yield return request;

            T loadedAsset = request.asset as T;

            _loadedAssets[pBundle][assetName] = loadedAsset;

            foreach (KoILoadedAssetObserver iObserver in _loadedAssetsObservers)
            {
                yield return StartCoroutine(iObserver.OnAssetBundleLoaded(pBundle, loadedAsset));
            }

            string assetKey = pBundle + assetName;

            if(_assetsToLoad.ContainsKey(assetKey))
            {
                // Callbacks are spread over frames. When the gap between two loop passes, roughly
                // the previous callback's run time, reaches one deltaTime, the loop yields a
                // frame. For example, with deltaTime 0.016 and a callback taking 0.02 s, the next
                // callback runs on the following frame.
                float time = Time.realtimeSinceStartup;
                float previousTime = time;
                Queue assetQueue = _assetsToLoad[assetKey];

                while(assetQueue.Count > 0)
                {
                    time = Time.realtimeSinceStartup;

                    // Give processing time back to main thread
                    if (time - previousTime >= Time.deltaTime)
                    {
                        yield return null;
                    }

                    KoAssetLoadingRequest<T> assetRequest = assetQueue.Dequeue() as KoAssetLoadingRequest<T>;

                    if(assetRequest.Callback != null)
                        assetRequest.Callback(loadedAsset, false, pBundle, pIsNewBundle);

                    previousTime = time;
                }
            }

            if (callback != null)
            {
                callback(loadedAsset, true, pBundle, pIsNewBundle);
            }
        }

        /// <summary>
        /// Reruns every bundle observer for the given bundle, one at a time.
        /// </summary>
        public IEnumerator OnAssetBundleLoaded(AssetBundle bundle)
        {
            foreach (KoIAssetBundleObserver iObserver in _assetBundleObservers)
            {
                yield return StartCoroutine(iObserver.OnAssetBundleLoaded(bundle));
            }
        }

        /// <summary>
        /// Reruns the asset observers, then re-resolves shaders when the asset is a GameObject.
        /// </summary>
        public IEnumerator OnAssetLoaded(AssetBundle bundle, System.Object asset)
        {
            foreach (KoILoadedAssetObserver iObserver in _loadedAssetsObservers)
            {
                yield return StartCoroutine(iObserver.OnAssetBundleLoaded(bundle, asset));
            }

            if(asset is GameObject)
            {
                LoadShaders(asset as GameObject);
            }
        }

        /// <summary>
        /// Stops every running load and releases the loading flag, then unloads all bundles except
        /// persistent ones, which stay cached with their asset lookups.
        /// </summary>
        public void Unload(bool includePersistentBundles)
        {
            // Stopping coroutines first keeps in-flight loads from writing into the cleared
            // caches; the flag is reset here because a stopped download never reaches its own
            // reset.
            base.StopAllCoroutines();
            _isLoadingBundle = false;

            // Forgetting the persistent set makes every bundle unload below.
            if (includePersistentBundles)
            {
                persistentAssetBundles.Clear();
            }

            // Copies are iterated so the live maps can be cleared and refilled with only the
            // persistent entries.
            Dictionary<string, AssetBundle> loadedBundles = new Dictionary<string, AssetBundle>(_loadedBundles);
            Dictionary<AssetBundle, Dictionary<string, UnityEngine.Object>> loadedAssets = new Dictionary<AssetBundle, Dictionary<string, UnityEngine.Object>>(_loadedAssets);

            _loadedBundles.Clear();
            _loadedAssets.Clear();
            _assetBundlesToLoad.Clear();

            foreach (KeyValuePair<string, AssetBundle> pair in loadedBundles)
            {
                var assetBundle = pair.Value;

                if (persistentAssetBundles.Contains(assetBundle))
                {
                    _loadedBundles[pair.Key] = assetBundle;

                    KoLogger.Log(string.Format("Not unloading \"{0}\" because it is a persistent asset bundle", assetBundle.name));

                    Dictionary<string, UnityEngine.Object> assetLookup = null;

                    if (loadedAssets.TryGetValue(assetBundle, out assetLookup))
                    {
                        _loadedAssets[assetBundle] = assetLookup;
                    }
                }
                else
                {
                    assetBundle.Unload(true);
                }
            }
        }

		public void Unload(AssetBundle bundle)
		{
		}

        /// <summary>
        /// Walks every Renderer, inactive children included, and re-resolves each shared material's
        /// shader; because shared materials are changed, every object using them sees the result.
        /// </summary>
        public static void LoadShaders(GameObject pGameObject)
        {
            var renderers = pGameObject.GetComponentsInChildren<Renderer>(true);

            foreach (var r in renderers)
            {
                var materials = r.sharedMaterials;

                foreach (var m in materials)
                {
                    LoadShader(m);
                }
            }
        }

        public static void LoadShader(Material pMaterial)
        {
            if (pMaterial == null)
            {
                Debug.LogWarning("null material passed to LoadShader");
            }
            else if (pMaterial.shader == null)
            {
                Debug.LogWarning("material with null shader passed to LoadShader");
            }
            else
            {
                // Replaces the shader with whatever Shader.Find returns for the same name.
                pMaterial.shader = Shader.Find(pMaterial.shader.name);
            }
        }
    }

    /// <summary>
    /// An unchanging pair of bundle name and callback, kept in the loader's queue while another
    /// download runs.
    /// </summary>
    public class KoAssetBundleLoadingRequest
    {
        private string _bundleName;
        private System.Action<AssetBundle, bool> _callback;

        public KoAssetBundleLoadingRequest(string pBundleName, System.Action<AssetBundle, bool> pCallback)
        {
            _bundleName = pBundleName;
            _callback = pCallback;
        }

        public string BundleName
        {
            get
            {
                return _bundleName;
            }
        }

        public System.Action<AssetBundle, bool> Callback
        {
            get
            {
                return _callback;
            }
        }
    }
}
