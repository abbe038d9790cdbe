using System.Collections;
using UnityEngine;

namespace PrideLin
{
    /// <summary>
    /// Told, as a coroutine the loader waits on, when an asset bundle has loaded.
    /// </summary>
    public interface KoIAssetBundleObserver
    {
        IEnumerator OnAssetBundleLoaded(AssetBundle bundle);
    }
}
