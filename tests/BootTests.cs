// Boot and data jobs (J1-J5): the Bootstrap persistent objects, the loader order, the static-data download, data lookups.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using EndlessEngine;
using PrideLin;
using PrideLin.Social;
using Quavarel.Managers;
using Quavarel.Net;
using UndeadCityRun;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Tests
{
    // The Bootstrap scene's persistent loaders and managers, as the scene holds them, run until loading ends.
    internal static class Boot
    {
        public static string Assets([CallerFilePath] string file = "")
        {
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), "..", "assets"));
        }

        public static void Start(float seconds = 20f)
        {
            Environment.SetEnvironmentVariable("UNITY_ASSETS_PATH", Assets());
            Engine.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            var root = new GameObject("Managers");
            root.SetActive(false);
            root.AddComponent<KoLoader>();
            var assets = root.AddComponent<KoAssetLoader>();
            root.AddComponent<KoAssetBundleLoader>();
            assets.downloader = root.AddComponent<S3DataDownloader>();
            Set(assets.downloader, "urlPrefixFormat", "file://" + Assets() + "/Server/");
            root.AddComponent<EsStaticData>();
            root.AddComponent<KoLocalizationManager>();
            root.AddComponent<UdGameManager>();
            var kong = new GameObject("Kongregate").AddComponent<KoKongregateMobileManager>();
            Set(root.AddComponent<UdPlayFabManager>(), "mobileManager", kong);
            root.AddComponent<UdShopManager>();
            root.AddComponent<UdRewardManager>();
            root.AddComponent<UdSerializationManager>();
            root.AddComponent<UdPlayerData>();
            root.SetActive(true);
            for (float t = 0; t < seconds; t += 0.5f)
            {
                Engine.RunSeconds(0.5f);
                if (!KoLoader.Get.IsLoading && UdPlayerData.Instance.Initialized)
                {
                    break;
                }
            }
        }

        // Sets a serialized field as the scene file holds it.
        public static void Set(object target, string field, object value)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (f != null)
                {
                    f.SetValue(target, value);
                    return;
                }
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }
    }

    public class BootTests : GameTest
    {
        [Fact]
        public void BootLoadsEveryLoadableAndTheStaticData()
        {
            Boot.Start();
            Assert.False(KoLoader.Get.IsLoading);
            Assert.True(EsStaticData.Instance.DataLoaded);
            Assert.True(UdSerializationManager.Get.DataLoaded);
            Assert.True(UdPlayerData.Instance.Initialized);
        }
    }
}
