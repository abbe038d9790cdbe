// The "Bootstrap" scene: the persistent managers and loaders, the input sources, the splash with load progress, the intro.
using System;
using System.Collections.Generic;
using EndlessEngine;
using PrideLin;
using PrideLin.Social;
using PrideLin.StoreKit;
using Quavarel.Managers;
using Quavarel.Net;
using UndeadCityRun;
using UnityEngine;
using UnityEngine.UI;

namespace Host.Scenes
{
    public static class BootstrapScene
    {
        public const string Name = "Bootstrap";

        public static void Build()
        {
            // Every object below is added through this kit, and scene.Done() at the end closes the
            // build, so new objects belong before that call.
            var scene = new SceneKit();

            // One persistent object holds every loader and manager, so the Cobble scene's sweep of loaders takes
            // them all and a reloaded Bootstrap starts fresh.
            GameObject managers = scene.Root("Managers");
            SceneKit.Add<KoLoader>(managers);
            SceneKit.Add<KoSocialManager>(managers);
            // Activates Google Play Games as the Social platform, whose local user the social manager loads friends through.
            SceneKit.Add<GooglePlayManager>(managers);
            S3DataDownloader downloader = SceneKit.Add<S3DataDownloader>(managers);
            SceneKit.Set(downloader, "urlPrefixFormat", StaticDataServer.Url);
            downloader.canDownloadTextures = true;
            downloader.canDownloadAssetBundles = true;
            KoDownloadInjector injector = SceneKit.Add<KoDownloadInjector>(managers);
            SceneKit.Set(injector, "downloader", downloader);
            // The injector's priority is read from the downloader here, so both start at the same
            // value.
            SceneKit.Set(injector, "downloaderPriority", downloader.LoadPrority);
            SceneKit.Add<EsStaticData>(managers);
            SceneKit.Add<UdTimLoader>(managers);
            UdSerializationManager serialization = SceneKit.Add<UdSerializationManager>(managers);
            serialization.saveOnDestroy = true;
            serialization.saveOnFocus = true;
            SceneKit.Add<UdShopManager>(managers);
            // The Kongregate plug-in sends its events to the object named "Kongregate".
            KoKongregateMobileManager kongregate = SceneKit.Add<KoKongregateMobileManager>(SceneKit.Child(managers, "Kongregate"));
            UdPlayFabManager playFab = SceneKit.Add<UdPlayFabManager>(managers);
            // PlayFab and, further down, analytics both take this same kongregate instance.
            SceneKit.Set(playFab, "mobileManager", kongregate);

            SceneKit.Add<KoAssetLoader>(managers);
            SceneKit.Add<KoAssetBundleLoader>(managers);
            // Resources.Load gives null when no asset of this type sits at
            // Resources/Localization/Default, so a missing asset leaves DefaultLang null with no
            // error at this point.
            SceneKit.Add<KoLocalizationManager>(managers).DefaultLang = Resources.Load<KoStaticDataDatabase>("Localization/Default");
            SceneKit.Add<UdPlayerData>(managers);
            UdGameManager game = SceneKit.Add<UdGameManager>(managers);
            // The curve increaser is added to managers like the rest and is also handed to the
            // game manager as its speed increaser.
            SceneKit.Set(game, "_playerSpeedIncreaser", SceneKit.Add<EsCurveIncreaser>(managers));
            // These assets load from Resources while the scene is built; a wrong path puts null in
            // the field instead of failing here.
            SceneKit.Set(game, "_playerPrefab", Resources.Load<GameObject>("Prefabs/Player"));
            SceneKit.Set(game, "_levelData", Resources.Load<EsLevelData>("Data/Level"));
            SceneKit.Set(game, "_zombieLevelData", Resources.Load<EsLevelData>("Data/ZombieLevel"));
            SceneKit.Set(game, "_zombieController", Resources.Load<RuntimeAnimatorController>("Animators/ZombiePlayer"));
            // The menu art tile is a new, empty child of managers named "MenuArtTile".
            SceneKit.Set(game, "_menuArtTile", SceneKit.Child(managers, "MenuArtTile"));
            SceneKit.Add<UdStatTracker>(managers);
            SceneKit.Add<UdChallengeManager>(managers);
            SceneKit.Add<UdAchievementManager>(managers);
            SceneKit.Add<UDCrash>(managers);

            UdZombiePoolManager zombies = SceneKit.Add<UdZombiePoolManager>(managers);
            var zombiePools = new List<KoPool>();
            // Enum.GetValues returns the values sorted by their underlying number, so the array
            // follows that order, and each value's name picks the prefab: a value named X loads
            // "Prefabs/Zombies/X". A new zombie type therefore needs a prefab at that path.
            foreach (E_ZombieType type in Enum.GetValues(typeof(E_ZombieType)))
            {
                zombiePools.Add(SceneKit.Pool(managers, "Prefabs/Zombies/" + type, 1));
            }
            SceneKit.Set(zombies, "_zombiePools", zombiePools.ToArray());

            SceneKit.Add<EsLevelManager>(managers);
            SceneKit.Add<EsTileSpawner>(managers);
            UdFxManager fx = SceneKit.Add<UdFxManager>(managers);
            // The smash effects field takes an array, which here holds a single pool.
            SceneKit.Set(fx, "_zombieSmashFxs", new[] { SceneKit.Pool(managers, "Prefabs/Fx/Fx", 1) });
            // Each listed field gets the result of its own Pool call on the same "Prefabs/Fx/Fx"
            // prefab. Set is given each field by name, so the strings stand as written,
            // "_goldHightlight" included.
            foreach (string field in new[] { "_meleeImpact", "_smokeFx", "_blastMarks", "_oneHandedHighlight", "_twoHandedHighlight",
                "_bronzeHighlight", "_silverHighlight", "_goldHightlight", "_specialHandedHighlight", "_powerUpHandedHighlight",
                "_cashHighlight", "_ammoHighlight" })
            {
                SceneKit.Set(fx, field, SceneKit.Pool(managers, "Prefabs/Fx/Fx", 1));
            }
            UdZombieItemSpawnerManager items = SceneKit.Add<UdZombieItemSpawnerManager>(managers);
            // Cash is the one pickup pool built with 2 as the last Pool argument; the other pickup
            // pools use 1.
            SceneKit.Set(items, "_cashPool", SceneKit.Pool(managers, "Prefabs/Pickups/Cash", 2));
            SceneKit.Set(items, "_ammoPool", SceneKit.Pool(managers, "Prefabs/Pickups/Ammo", 1));
            // A token pick-up adds the item named after its object: "<character>_token".
            foreach (string character in new[] { "John", "Hipster", "Hockey" })
            {
                // For "Hipster" this sets "_hipsterTokenPool" from
                // "Prefabs/Pickups/Hipster_token": the field name lower-cases the whole character
                // name, but the path keeps its case.
                SceneKit.Set(items, "_" + character.ToLowerInvariant() + "TokenPool", SceneKit.Pool(managers, "Prefabs/Pickups/" + character + "_token", 1));
            }
            SceneKit.Set(items, "_firstAidKitPool", SceneKit.Pool(managers, "Prefabs/Pickups/FirstAidKit", 1));
            // The power-up pools register with UdPowerUpSpawnerManager (item spawners, checkpoint shop) by type.
            foreach (E_PowerUpType type in new[] { E_PowerUpType.Boombox, E_PowerUpType.DoubleKill, E_PowerUpType.Shield })
            {
                // The pool is not kept in any local or field here; only its _powerUpType is set.
                // The prefab path comes from the value's name, for example
                // "Prefabs/PowerUps/DoubleKill".
                SceneKit.Set(SceneKit.Pool<UdPowerUpPool>(managers, "Prefabs/PowerUps/" + type, 1), "_powerUpType", type);
            }
            // Item spawners' special weapons: the RollerBlades tier (its one spawner pools roller blades and pushers).
            GameObject specials = SceneKit.Child(managers, "SpecialWeapons");
            UdSpecialWeaponSpawner special = SceneKit.Add<UdSpecialWeaponSpawner>(specials);
            // Both pools are created under specials, in this order: roller blades first, then the
            // pusher.
            SceneKit.Set(special, "_weaponPools", new[] { SceneKit.Pool(specials, "Prefabs/Weapons/RollerBlades", 1), SceneKit.Pool(specials, "Prefabs/Weapons/Pusher", 1) });
            // The tier spawner takes its spawners as a base-class array, which here holds only the
            // one special spawner.
            SceneKit.Set(SceneKit.Add<UdSpecialWeaponTierSpawner>(specials), "_spawners", new UdWeaponSpawnerBase[] { special });
            // Item spawners' melee weapons: one tier spawner per E_WeaponType, each with one weapon spawner.
            foreach (E_WeaponType type in new[] { E_WeaponType.OneHanded, E_WeaponType.TwoHanded })
            {
                // The child is named after the value, giving "OneHandedWeapons" or
                // "TwoHandedWeapons".
                GameObject tier = SceneKit.Child(managers, type + "Weapons");
                UdWeaponSpawner weapons = SceneKit.Add<UdWeaponSpawner>(tier);
                // OneHanded gets the machete prefab, and every other value, TwoHanded here, gets
                // the sledgehammer.
                SceneKit.Set(weapons, "_weaponPools", new[] { SceneKit.Pool(tier, type == E_WeaponType.OneHanded ? "Prefabs/Weapons/Machete" : "Prefabs/Weapons/Sledgehammer", 1) });
                UdWeaponTierSpawner tierSpawner = SceneKit.Add<UdWeaponTierSpawner>(tier);
                // The tier spawner records which weapon type it serves, and its spawner list holds
                // the one weapon spawner made just above.
                SceneKit.Set(tierSpawner, "_weaponType", type);
                SceneKit.Set(tierSpawner, "_spawners", new UdWeaponSpawnerBase[] { weapons });
            }
            UdHumanMeatSpawnerManager humans = SceneKit.Add<UdHumanMeatSpawnerManager>(managers);
            SceneKit.Set(humans, "_humanPools", new[] { SceneKit.Pool(managers, "Prefabs/Human", 1) });
            SceneKit.Add<UdRunBonusManager>(managers);
            SceneKit.Add<UdRewardManager>(managers);
            SceneKit.Add<UdTokenManager>(managers);
            SceneKit.Add<UdPowerUpManager>(managers);
            SceneKit.Add<UdScoreManager>(managers);
            SceneKit.Add<UdUnityAdsManager>(managers);
            AnalyticsManager analytics = SceneKit.Add<AnalyticsManager>(managers);
            SceneKit.Set(analytics, "kongManager", kongregate);
            SceneKit.Add<Ko_StoreManager>(managers);
            UdAudioManager audio = SceneKit.Add<UdAudioManager>(managers);
            // The sound pool is built with 4 as its last argument, the largest value passed to
            // Pool in this scene.
            SceneKit.Set(audio, "_soundPool", SceneKit.Pool(managers, "Prefabs/Sound", 4));
            // Loaded from Resources; this is null if no AudioMixer sits at Audio/MainMixer.
            SceneKit.Set(audio, "mainMixer", Resources.Load<UnityEngine.Audio.AudioMixer>("Audio/MainMixer"));
            // The music and sound settings are kept in PlayerPrefs.
            SceneKit.Set(audio, "saveInPlayerPrefs", true);
            SceneKit.Add<KoFlurry>(managers);
            SceneKit.Add<UdDebugConsole>(managers);
            // Facebook, with the permissions the game asks for: the friends list and posting scores.
            var facebookPermissions = new FBPermissions();
            SceneKit.Set(facebookPermissions, "UserFriends", true);
            SceneKit.Set(facebookPermissions, "PublishActions", true);
            // The component returned by Add is set directly and is not kept in a local.
            SceneKit.Set(SceneKit.Add<KoFacebookManager>(managers), "permissions", facebookPermissions);

            // The input sources register once with the input manager and stay for the whole game.
            SceneKit.Add<EsKeyboardInput>(managers);
            SceneKit.Add<EsSwipeInput>(managers);
            SceneKit.Add<EsSwipeJumpInput>(managers);
            SceneKit.Add<EsTapInput>(managers);
            SceneKit.Add<EsDoubleTapInput>(managers);
            SceneKit.Add<EsHoldTapInput>(managers);
            SceneKit.Add<EsTiltInput>(managers);
            // GetComponents reads only the managers object itself, so components on its children
            // (Kongregate, SpecialWeapons, the weapon tiers) are not wired by this loop. The loop
            // runs after every Add above, so all of the managers object's own components are
            // included.
            foreach (MonoBehaviour behaviour in managers.GetComponents<MonoBehaviour>())
            {
                SceneKit.Wire(behaviour);
            }

            // The splash overlay (persistent) with the load progress readout.
            GameObject splash = scene.CanvasRoot("Splash");
            UdSplashImage splashImage = SceneKit.Add<UdSplashImage>(splash);
            // The CanvasGroup goes on the splash root, so it covers the normal and zombie splashes
            // together.
            SceneKit.Set(splashImage, "splashImageGroup", SceneKit.Add<CanvasGroup>(splash));
            GameObject normal = SceneKit.Child(splash, "NormalSplash");
            SceneKit.Set(splashImage, "normalSplash", normal);
            SceneKit.Set(splashImage, "normalSplashImage", SceneKit.Add<Image>(normal));
            // Unlike NormalSplash, this child is made with false as the last Child argument.
            GameObject zombie = SceneKit.Child(splash, "ZombieSplash", false);
            SceneKit.Set(splashImage, "zombieSpash", zombie);
            SceneKit.Set(splashImage, "zombieSplashImage", SceneKit.Add<Image>(zombie));
            GameObject progress = SceneKit.Child(splash, "LoadProgress");
            SceneKit.Set(splashImage, "loadProgress", progress);
            UdLoadingProgress loading = SceneKit.Add<UdLoadingProgress>(progress);
            SceneKit.Set(loading, "loadingProgressText", SceneKit.Label(progress, "LoadingText", "0%"));
            SceneKit.Set(loading, "loadingProgressSlider", SceneKit.Add<Slider>(SceneKit.Child(progress, "LoadingSlider")));
            // This is wired on its own because it sits under the splash, outside the managers
            // object that the loop covered.
            SceneKit.Wire(loading);

            // The intro waits for the player data, then loads the menu.
            GameObject intro = scene.Root("Intro");
            UdIntro launcher = SceneKit.Add<UdIntro>(intro);
            // _scene takes the menu scene's constant name string, not a scene reference.
            SceneKit.Set(launcher, "_scene", MainMenuScene.Name);
            // This is wired separately, like the loading readout, because it is not on managers.
            SceneKit.Wire(launcher);

            // Called last, after every object and field has been set.
            scene.Done();
        }
    }
}
