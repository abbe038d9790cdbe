// Shared set-up for the tests: one engine at a time, a fresh data folder and a clean cloud for each test.
using System;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine.StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public abstract class GameTest : IDisposable
    {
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
        }

        public virtual void Dispose()
        {
            Engine.Reset();
            KoEvents.Shutdown();
            try { Directory.Delete(DataPath, true); } catch (IOException) { }
        }
    }
}
