using System.Collections;
using UnityEngine;

namespace PrideLin
{
    /// <summary>
    /// Told, as a coroutine the loader waits on, when an asset has loaded from a bundle.
    /// </summary>
    public interface KoILoadedAssetObserver
    {
        IEnumerator OnAssetBundleLoaded(AssetBundle bundle, object asset);
    }
}
