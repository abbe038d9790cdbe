// Shared set-up for the tests: one engine at a time, a fresh data folder and a clean cloud for each test.
using System;
using System.IO;
using System.Reflection;
using System.Linq;
using System.Runtime.CompilerServices;
using EndlessEngine;
using Host;
using UndeadCityRun;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public abstract class GameTest : IDisposable
    {
        private static readonly Action<UnityEngine.LogType, string> DefaultLog = Engine.Log;
        protected readonly string DataPath;

        protected GameTest() : this(null)
        {
        }

        // The assets folder sits beside tests/ in the checkout, wherever the build puts the test assembly.
        private GameTest(string unused, [CallerFilePath] string source = "")
        {
            Environment.SetEnvironmentVariable("UNITY_ASSETS_PATH", Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(source)), "assets"));
            DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataPath);
            Environment.SetEnvironmentVariable("UNITY_DATA_PATH", DataPath);
            Engine.Reset();
            KoEvents.Shutdown();
            PlayFab.PlayFabStandIn.Reset();
            UnityEngine.Social.Active = null;
            GooglePlayGames.PlayGamesPlatform.StandInSignIn(null, null);
            Supersonic.StandInSetAvailable(false);
            Facebook.Unity.FB.StandInSignIn(null, null);
            KongregateAPI.StandInSignIn(0, null);
            GoogleIAB.StandInReset();
            Engine.Reachability = UnityEngine.NetworkReachability.NotReachable;
            ForgetQuit();
            UdMurderVanGameState.cameraTransition = false;
            // The game makes its coroutine launcher once a process (its static constructor); the engine reset took it.
            if (PrideLin.KoCoroutineLauncher.Instance == null)
            {
                var launcher = new UnityEngine.GameObject("Coroutine Launcher").AddComponent<PrideLin.KoCoroutineLauncher>();
                UnityEngine.Object.DontDestroyOnLoad(launcher.gameObject);
                typeof(PrideLin.KoCoroutineLauncher).GetField("_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, launcher);
            }
        }

        // A quit (Application.Quit) leaves the singletons' static quitting flags set, as a process that ends would.
        private static void ForgetQuit()
        {
            foreach (Type type in typeof(UdGameManager).Assembly.GetTypes())
            {
                for (Type t = type.BaseType; t != null; t = t.BaseType)
                {
                    if (t.IsGenericType && !t.ContainsGenericParameters)
                    {
                        foreach (string flag in new[] { "isApplicationQuitting", "_isApplicationQuiting" })
                        {
                            t.GetField(flag, BindingFlags.NonPublic | BindingFlags.Static)?.SetValue(null, false);
                        }
                    }
                }
            }
        }

        // Boots through the host and waits until the menu's level has started (its camera is on) and the character
        // stands ready in its menu pose.
        internal static void BootToMenu(HostRunner host)
        {
            host.Boot();
            for (int i = 0; i < 60 && !(Engine.ActiveScene == "Main Menu" && UdGameManager.Instance.PlayerArtIsLoaded && EsCamera.ActiveInstance != null
                && UdGameManager.Instance.PlayerAnimator.GetCurrentAnimatorStateInfo(0).IsName("HoldGun")); i++)
            {
                Engine.RunSeconds(0.5f);
            }
        }

        private sealed class Listener : KoEventListener
        {
        }

        private static readonly Listener Loaded = new Listener();

        // A returning player (tutorial done; `player` changes the loaded save further) boots to the menu; `settings` changes the
        // game's settings as soon as they load, before the character and its gun read them.
        internal static void BootReturning(HostRunner host, Action<UdPlayerData> player = null, Action<UdSettings> settings = null)
        {
            KoEvents.RegisterEventListener(UdPlayerData.PLAYER_DATA_LOADED, Loaded, e =>
            {
                UdPlayerData.Instance.HasDoneTutorial = 1;
                player?.Invoke(UdPlayerData.Instance);
                if (settings != null)
                {
                    UdGameManager.Instance.StartCoroutine(WhenLoaded(settings));
                }
            });
            BootToMenu(host);
        }

        private static System.Collections.IEnumerator WhenLoaded(Action<UdSettings> settings)
        {
            while (UdGameManager.Instance.Settings == null)
            {
                yield return null;
            }
            settings(UdGameManager.Instance.Settings);
        }

        // The returning player's run: the play button, then the start animation hands over to the Run state.
        internal static void StartRun(HostRunner host, Action<UdPlayerData> player = null, Action<UdSettings> settings = null)
        {
            BootReturning(host, player, settings);
            Assert.True(host.Click("PlayButton"));
            for (int i = 0; i < 40 && UdGameManager.Instance.currentGameState != E_GameState.Run; i++)
            {
                Engine.RunSeconds(0.1f);
            }
            Assert.Equal(E_GameState.Run, UdGameManager.Instance.currentGameState);
        }

        // The tests choose their track: the named zones of that level data are never picked (Resources keeps the loaded asset).
        internal static void OffTrack(string level, params string[] zones)
        {
            foreach (EsZone zone in Resources.Load<EsLevelData>(level).Zones.Where(z => zones.Contains(z.Name)))
            {
                zone.DifficultyLevels = new bool[zone.DifficultyLevels.Length];
            }
        }

        // Only the named zones of the level come between the start and the zones the zone picker paces (turn, van).
        internal static void OnTrack(params string[] zones)
        {
            OffTrack("Data/Level", new[] { "StraightLong", "AfterVan", "Obstacles", "Shooter", "Zombies", "ZombieVan" }.Except(zones).ToArray());
            foreach (EsZone zone in Resources.Load<EsLevelData>("Data/Level").Zones.Where(z => zones.Contains(z.Name)))
            {
                zone.DifficultyLevels = new[] { true, true, true };
            }
        }

        // The tests choose what a tile's spawners lay: the pattern as the tile spawner loads it (the data bundle keeps one
        // copy), changed before the level lays its tiles (from BootReturning's settings hook).
        internal static void Pattern(string name, Action<GameObject> change)
        {
            PrideLin.KoAssetLoader.Instance.LoadAsset<GameObject>("data", "Assets/Data/Patterns/" + name + ".prefab", (p, n, b, nb) => change(p));
        }

        // The process is killed: unlike a quit (Application.Quit), the game saves nothing on the way out.
        internal static void Kill()
        {
            if (UdSerializationManager.Get != null)
            {
                UdSerializationManager.Get.saveOnDestroy = false;
            }
            Engine.Reset();
        }

        public virtual void Dispose()
        {
            Engine.Log = DefaultLog;
            Kill();
            KoEvents.Shutdown();
            try { Directory.Delete(DataPath, true); } catch (IOException) { }
        }
    }
}
