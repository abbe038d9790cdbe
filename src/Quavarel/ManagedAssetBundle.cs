/*
 * Wraps a loaded AssetBundle with a by-name cache of its sub-assets and a MultiLock that blocks
 * unloading while anyone holds it. Each sub-asset is read from the bundle once and then served
 * from the cache, either synchronously or through a coroutine that reports by callback. Converting
 * the wrapper to bool tests for a non-null wrapper whose bundle is still loaded.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace Quavarel {
	public sealed class ManagedAssetBundle {
		private class SubAsset {
			public string name;
			public Object asset;
		}

		private MultiLock semaphore = new MultiLock();
		private Dictionary<string, SubAsset> loadedSubAssets = new Dictionary<string, SubAsset>();

		/// <summary>
		/// ID and Bundle are assigned by the creating code in the same assembly.
		/// </summary>
		internal ManagedAssetBundle() { }

		public string ID { get; internal set; }
		public AssetBundle Bundle { get; internal set; }
		public bool IsLoaded { get { return Bundle != null; } }
		public MultiLock Semaphore { get { return semaphore; } }

		public bool Unload(bool unloadSubAssets = false) {
			bool result = false;

			// Refuses and returns false while locked or already unloaded; on success the cache and
			// ID are cleared along with the bundle.
			if (!Semaphore.IsLocked && Bundle != null) {
				Bundle.Unload(unloadSubAssets);
				Bundle = null;
				loadedSubAssets.Clear();
				ID = null;
				result = true;
			}

			return result;
		}

		public T LoadSubAsset<T>(string name) where T : Object {
			T result = null;
			SubAsset subasset = null;

			if (!loadedSubAssets.TryGetValue(name, out subasset)) {
				// Requires a loaded bundle, since Bundle is dereferenced directly.
				T bundleAsset = Bundle.LoadAsset<T>(name);

				// Unity's bool conversion treats a missing asset as false, and such results are
				// not cached, so the next call asks the bundle again.
				if (bundleAsset) {
					subasset = new SubAsset { name = name, asset = bundleAsset };
					loadedSubAssets[name] = subasset;
				}
			}

			if (subasset != null) {
				result = subasset.asset as T;
			}

			return result;
		}
		public IEnumerator LoadSubAssetAsync<T>(string name, System.Action<T> callback) where T : Object {
			SubAsset subasset = null;

			if (loadedSubAssets.TryGetValue(name, out subasset)) {
				var asset = subasset.asset as T;

				if (callback != null) {
					callback(asset);
				}
			} else {
				var request = Bundle.LoadAssetAsync<T>(name);

				yield return request;

				var asset = request.asset as T;

				// When the bundle has no such asset, the callback is not called at all.
				if (asset) {

					subasset = new SubAsset { name = name, asset = asset };
					loadedSubAssets[name] = subasset;

					if (callback != null) {
						callback(asset);
					}
				}
			}
		}

		public static implicit operator bool(ManagedAssetBundle managedAssetBundle) {
			bool result = false;

			if(!object.ReferenceEquals(managedAssetBundle, null)) {
				result = managedAssetBundle.IsLoaded;
			}

			return result;
		}
	}
}
