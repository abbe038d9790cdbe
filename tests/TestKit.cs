// Shared set-up for the tests: one engine at a time, a fresh data folder and a clean cloud for each test.
using System;
using System.IO;
using UnityEngine.StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public abstract class GameTest : IDisposable
    {
        protected readonly string DataPath;

        protected GameTest()
        {
            DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataPath);
            Environment.SetEnvironmentVariable("UNITY_DATA_PATH", DataPath);
            Engine.Reset();
            KoEvents.Shutdown();
            PlayFab.PlayFabStandIn.Reset();
        }

        public virtual void Dispose()
        {
            Engine.Reset();
            KoEvents.Shutdown();
            try { Directory.Delete(DataPath, true); } catch (IOException) { }
        }
    }
}
