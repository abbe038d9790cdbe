/*
 * Carries one typed asset request (asset name, bundle name and result callback) through the bundle
 * loader. Its LoadAsset method has the bundle-callback signature, so once the bundle is ready the
 * loader calls it, and it passes itself back to KoAssetBundleLoader.LoadAsset.
 */
using UnityEngine;

namespace PrideLin
{
    public class KoAssetLoadingRequest<T> where T : UnityEngine.Object
    {
        private string _assetName;
        private string _bundleName;
        private System.Action<T, bool, AssetBundle, bool> _callback;

        public KoAssetLoadingRequest(string pAssetName, string pBundleName, System.Action<T, bool, AssetBundle, bool> pCallback)
        {
            _assetName = pAssetName;
            _bundleName = pBundleName;
            _callback = pCallback;
        }

        public string AssetName
        {
            get
            {
                return _assetName;
            }
        }

        public string BundleName
        {
            get
            {
                return _bundleName;
            }
        }

        public System.Action<T, bool, AssetBundle, bool> Callback
        {
            get
            {
                return _callback;
            }
        }

        public void LoadAsset(AssetBundle pBundle, bool pIsNewBundle)
        {
            KoAssetBundleLoader.Instance.LoadAsset<T>(pBundle, this, pIsNewBundle);
        }
    }
}
