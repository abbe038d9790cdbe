// The framework's immediate-mode test screens, each a scene of its own that the host starts by name: "Ko_StorekitTest" (the
// store test screen with the store manager it drives, whose products are the IAP settings asset) and "KoFacebookTest"
// (the Facebook test screen with the Facebook manager it calls, asking the game's permissions).
using PrideLin;
using PrideLin.Social;
using PrideLin.Social.Test;
using PrideLin.StoreKit;
using PrideLin.StoreKit.Test;
using UnityEngine;

namespace Host.Scenes
{
    public static class TestScreenScenes
    {
        public const string Storekit = "Ko_StorekitTest";
        public const string Facebook = "KoFacebookTest";

        public static void BuildStorekit()
        {
            var scene = new SceneKit();
            GameObject root = scene.Root("StorekitTest");
            Ko_StoreManager store = SceneKit.Add<Ko_StoreManager>(root);
            SceneKit.Set(store, "iapSettings", Resources.Load<Ko_IAPSettings>("Data/IAPSettings"));
            SceneKit.Set(SceneKit.Add<Ko_StorekitTest>(root), "storeManager", store);
            // The save manager the store's restore of owned products waits for: no game loads here, so it stays disabled
            // (it never joins a loader) and restores wait, granting nothing.
            SceneKit.Add<UdSerializationManager>(root).enabled = false;
            scene.Done();
        }

        public static void BuildFacebook()
        {
            var scene = new SceneKit();
            GameObject root = scene.Root("FacebookTest");
            var permissions = new FBPermissions();
            SceneKit.Set(permissions, "UserFriends", true);
            SceneKit.Set(permissions, "PublishActions", true);
            SceneKit.Set(SceneKit.Add<KoFacebookManager>(root), "permissions", permissions);
            SceneKit.Add<KoFacebookTest>(root);
            scene.Done();
        }
    }
}
