using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using PrideLin;
using Quavarel.Utils;
using Quavarel.Extensions;

namespace Quavarel.Managers {
	public class KoManagedAssetData {
		public string id;
		public string assetBundleID;
		public string subAssetID;

		public string resourcePath;
	}

	/// <summary>
	/// Keeps at most one ManagedAssetBundle per asset id. Bundles come from the download cache
	/// first, then from StreamingAssets, and sub-assets are loaded by name.
	/// </summary>
	public class KoPrefabLoader : KoSingletonManager<KoPrefabLoader> {
		#region FIELDS
		protected Dictionary<string, ManagedAssetBundle> assetBundles = new Dictionary<string, ManagedAssetBundle>();
		protected Dictionary<string, KoManagedAssetData> managedAssetDataLookupTable = new Dictionary<string, KoManagedAssetData>();
		#endregion

		#region UNITY FUNCTIONS
		protected override void Awake()
		{
			base.Awake();
			Initialize();
		}
		protected override void OnDestroy()
		{
			base.OnDestroy();

			// Unload refuses bundles that are still locked, so those stay loaded here.
			if (assetBundles != null)
				assetBundles.ForEachValue(
					bundle => bundle.Unload(true)
				);
		}
		#endregion

		#region FUNCTIONS
		public virtual void Initialize() { }

		/// <summary>
		/// This path uses Resources only and never touches asset bundles. It returns null when the
		/// id is unknown or has no resource path.
		/// </summary>
		public GameObject LoadPrefabDirect(string managedAssetID) {
			GameObject result = null;
			KoManagedAssetData managedData = GetManagedAssetData(managedAssetID);

			if (managedData != null && !string.IsNullOrEmpty(managedData.resourcePath)) {
				result = Resources.Load<GameObject>(managedData.resourcePath);
			}

			return result;
		}

		/// <summary>
		/// Asynchronously load a prefab from its associated asset bundle
		/// </summary>
		public IEnumerator LoadPrefab(string managedAssetID, Action<GameObject> callback) {
			GameObject result = null;
			
			yield return StartCoroutine(GetAndUnloadBundleSubAsset<GameObject>(managedAssetID,
				(obj) => result = obj));


			// Falls back to Resources when the bundle path produced nothing, for example when the
			// bundle is missing or lacks the sub-asset.
			if (result == null) {
				result = LoadPrefabDirect(managedAssetID);
			}

			
			if (callback != null)
				callback(result);
			else
				KoLogger.LogWarning("[KoPrefabLoader] LoadPrefab invoked without a callback. All async operations should include a callback");
		}
		public KoManagedAssetData GetManagedAssetData(string assetID) {
			KoManagedAssetData data = null;

			if(assetID != null)
				managedAssetDataLookupTable.TryGetValue(assetID, out data);
			
			return data;
		}
		/// <summary>
		/// Asynchronously retrieves a specific subasset from within an asset bundle.
		/// </summary>
		/// <typeparam name="T">Specifies the type of subasset to search for.</typeparam>
		/// <param name="assetID">The reference key needed to get the data for the requested asset bundle.</param>
		/// <param name="callback">Callback to be called once the operation has completed.</param>
		public IEnumerator GetBundleSubAsset<T>(string assetID, object @lock, Action<T> callback) where T : UnityEngine.Object {
			ManagedAssetBundle managedBundle = null;
			KoManagedAssetData managedData = GetManagedAssetData(assetID);
			T result = null;
			
			yield return StartCoroutine(
				GetManagedAssetBundle(
					managedData,
					(bundle) => managedBundle = bundle)
			);


			if (managedBundle) {
				if (@lock != null) {
					// A failed lock is only logged, and the sub-asset is still loaded, so an
					// unlocked bundle can be unloaded by another caller afterwards.
					if (!managedBundle.Semaphore.Lock(@lock))
						KoLogger.LogError(
							string.Format("[KoPrefabLoader] GetBundleSubAsset: The asset bundle \"{0}\", \"{1}\" could not be locked with \"{2}\"",
							managedData.id,
							managedData.assetBundleID,
							@lock)
						);
				}


				yield return StartCoroutine(
					managedBundle.LoadSubAssetAsync<T>(
						managedData.subAssetID,
						(asset) => result = asset)
				);

				


				// LoadSubAssetAsync skips its callback when the asset is missing, so result keeps
				// its null default here.
				if (!result) {
					KoLogger.LogError(
						string.Format("[KoPrefabLoader] GetBundleSubAsset: The asset bundle \"{0}\", \"{1}\" does not contain the subasset \"{2}\"",
						managedData.id,
						managedData.assetBundleID, 
						managedData.subAssetID)
					);
				}
			} else {
				KoLogger.LogError(
					string.Format("[KoPrefabLoader] GetBundleSubAsset: The asset bundle \"{0}\" could not be found",
					assetID) 
				);
			}
			
			if (callback != null)
				callback(result);
			else
				KoLogger.LogWarning("[KoPrefabLoader] GetBundleSubAsset invoked without a callback. All async operations should include a callback");
		}
		/// <summary>
		/// Asynchronously retrives a specific subasset from within an asset bundle that is automatically released after the request has been made.
		/// This can be useful when needing to use resources bundled into asset bundles without every needing to unload the asset.
		/// </summary>
		/// <typeparam name="T">Specifies the type of subasset to search for.</typeparam>
		/// <param name="assetID">The reference key needed to get the data for the requested asset bundle.</param>
		/// <param name="callback">Callback to be called once the operation has completed.</param>
		public IEnumerator GetAndUnloadBundleSubAsset<T>(string assetID, Action<T> callback) where T : UnityEngine.Object {
			// A lock is held while the sub-asset loads, and the release below unloads the bundle
			// unless another caller still holds a lock on it. Loaded objects survive because
			// unloadSubAssets defaults to false.
			T result = null;
			object requestLock = new object();
 
			yield return StartCoroutine(
				GetBundleSubAsset<T>(assetID, requestLock, (obj) => result = obj)
			);
			ReleaseAssetBundle(assetID, requestLock);


			if (callback != null)
				callback(result);
			else
				KoLogger.LogWarning("[KoPrefabLoader] GetAndUnloadBundleSubAsset invoked without a callback. All async operations should include a callback");
		}

		public bool ReleaseAssetBundle(string assetID, object @lock, bool unloadSubAssets = false) {
			bool result = false;

			ManagedAssetBundle managedBundle = null;


			// The dictionary is keyed by the managed asset id, the same key used in
			// GetManagedAssetBundle.
			if (assetBundles.TryGetValue(assetID, out managedBundle)) {
				if (managedBundle) {
					if (@lock != null) {
						managedBundle.Semaphore.Unlock(@lock);
					}

					// The entry is removed only when the unload actually happens. A bundle that is
					// still locked stays cached and the method returns false.
					if (managedBundle.Unload(unloadSubAssets)) {
						result = true;

						managedBundle = null;
						assetBundles.Remove(assetID);
					}
				}
			} else {
				KoLogger.LogWarning(
					string.Format("[KoPrefabLoader] ReleaseAssetBundle: Unable to find the ManagedAssetBundle \"{0}\"",
					assetID)
				);
			}

			return result;
		}

		protected virtual string GetLocalAssetBundlePath(KoManagedAssetData assetData) {
			return string.Format("file://{0}/{1}",
				Application.streamingAssetsPath,
				assetData.assetBundleID
			); ;
		}
		/// <summary>
		/// Reports a null url and version -1 when no downloader exists, which makes the caller skip
		/// the cache step.
		/// </summary>
		protected virtual void GetCachedAssetBundlePath(KoManagedAssetData assetData, out string wwwURL, out int wwwVersion) {
			if (KoSingletonPrefab<KoAssetLoader>.Instance != null && KoSingletonPrefab<KoAssetLoader>.Instance.downloader != null) {
				KoSingletonPrefab<KoAssetLoader>.Instance.downloader.GetAssetBundleWWWPathAndVersion(
					assetData.id, 
					out wwwURL,
					out wwwVersion
				);
			} else {
				wwwURL = null;
				wwwVersion = -1;
			}
		}

		/// <summary>
		/// Asynchronously gets the data pertaining to an arbitrary managed asset bundle by its reference key.
		/// </summary>
		/// <param name="data">The managed asset data describing the requested asset bundle.</param>
		/// <param name="callback">Callback to be called once the operation has completed.</param>
		protected IEnumerator GetManagedAssetBundle(KoManagedAssetData data, Action<ManagedAssetBundle> callback) {
			ManagedAssetBundle result = null;

			if (data != null) {
				// An entry whose bundle was already unloaded converts to false. It is dropped so a
				// fresh copy gets loaded below.
				if (assetBundles.TryGetValue(data.id, out result) && !result) {
					KoLogger.LogWarning(
						string.Format("[KoPrefabLoader] GetManagedAssetBundle: The asset bundle \"{0}\" has been unloaded, removing from list.",
						data.id)
					);

					assetBundles.Remove(data.id);
					result = null;
				}

				//If the managed asset bundle is not loaded in memory, load it in
				if (result == null) {
					AssetBundle bundle = null;
					WWW www;

					//Attempt load bundle from the cache
					{
						string url; int version;
						GetCachedAssetBundlePath(data, out url, out version);

						// The cache is tried first. The local StreamingAssets copy below is used
						// only when this step produced no bundle.
						if (!string.IsNullOrEmpty(url)) {
							// LoadFromCacheOrDownload reuses the cached copy only when its version
							// matches, otherwise it downloads again.
							using (www = WWW.LoadFromCacheOrDownload(url, version)) {
								yield return www;

								if (string.IsNullOrEmpty(www.error)) {
									bundle = www.assetBundle;
									KoLogger.Log(
										string.Format("[KoPrefabLoader] GetManagedAssetBundle: Using cached asset bundle for \"{0}\", \"{1}\"",
										data.id,
										data.assetBundleID)
									);
								} else {
									KoLogger.LogWarning(
										string.Format("[KoPrefabLoader] GetManagedAssetBundle: The cached asset bundle \"{0}\", \"{1}\" could not be loaded with error \"{2}\"",
										data.id,
										data.assetBundleID,
										www.error)
									);
								}
							}
						}
					}

					//If the bundle hasn't been loaded, checked the local path
					{
						string url = GetLocalAssetBundlePath(data);
						// The local file is checked only when the cache step failed, and only when
						// it exists.
						if (bundle == null && !string.IsNullOrEmpty(url) && KoObjectTools.DoesFileExist(url)) {
							using (www = new WWW(url)) {
								yield return www;

								if (string.IsNullOrEmpty(www.error)) {
									bundle = www.assetBundle;
									KoLogger.Log(
										string.Format("[KoPrefabLoader] GetManagedAssetBundle: Using local asset bundle for \"{0}\", \"{1}\"",
										data.id,
										data.assetBundleID)
									);
								} else {
									KoLogger.LogWarning(
										string.Format("[KoPrefabLoader] GetManagedAssetBundle: The local asset bundle \"{0}\", \"{1}\" could not be loaded with error \"{2}\"",
										data.id,
										data.assetBundleID,
										www.error)
									);
								}
							}
						}
					}

					//If the asset bundle has been loaded create the managed asset with it
					if (bundle != null) {
						result = new ManagedAssetBundle();
						result.ID = data.id;
						result.Bundle = bundle;
						// The new entry is cached under data.id so later requests reuse it instead
						// of loading again.
						assetBundles[result.ID] = result;
					} else {
						KoLogger.LogError(
							string.Format("[KoPrefabLoader] GetManagedAssetBundle: The asset bundle \"{0}\", \"{1}\" could not be loaded.",
							data.id,
							data.assetBundleID)
						);
					}
				}
			}

			if (callback != null)
				callback(result);
			else
				KoLogger.LogWarning("[KoPrefabLoader] GetManagedAssetBundle invoked without a callback. All async operations should include a callback");
		}
		#endregion
	}
}
