// Shared set-up for the tests: one engine at a time, a fresh data folder and a clean cloud for each test.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using EndlessEngine;
using Host;
using UndeadCityRun;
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

        public virtual void Dispose()
        {
            Engine.Log = DefaultLog;
            Engine.Reset();
            KoEvents.Shutdown();
            try { Directory.Delete(DataPath, true); } catch (IOException) { }
        }
    }
}
