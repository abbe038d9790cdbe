// Stand-in for the Unity engine: Application, SceneManager, Screen, SystemInfo and their enums.
using System;
using System.IO;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        IPhonePlayer = 8,
        Android = 11
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaLocalAreaNetwork = 2
    }

    public enum SystemLanguage
    {
        Arabic = 1, Chinese = 6, English = 10, Finnish = 13, French = 14, German = 15, Indonesian = 20,
        Italian = 21, Japanese = 22, Korean = 23, Polish = 27, Portuguese = 28, Russian = 30, Spanish = 34,
        Turkish = 37
    }

    public enum ScreenOrientation
    {
        Portrait = 1,
        AutoRotation = 5
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        /// <summary>
        /// These values are fixed, where Unity reports the running device: always Android, always
        /// playing, and a 1080×1920 portrait screen at 420 dpi.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool isPlaying => true;
        public static int targetFrameRate { get; set; } = 30;
        public static NetworkReachability internetReachability => Engine.Reachability;
        public static SystemLanguage systemLanguage => Engine.Language;

        // UNITY_DATA_PATH, or ./data under the current directory; created on use.
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Directory.GetCurrentDirectory(), "data");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string dataPath => Assets.Root;

        public static string streamingAssetsPath => Path.Combine(Assets.Root, "StreamingAssets");

        public static void Quit()
        {
            Engine.QuitRequested = true;
            Engine.Broadcast(m => m.Quit, null);
            // Then, as in Unity, every object is destroyed (OnDisable, OnDestroy) before the process ends: the scene's,
            // then those kept by DontDestroyOnLoad.
            Engine.DestroyRoots(false);
            Engine.DestroyRoots(true);
            PlayerPrefs.Save();
        }

        public static void OpenURL(string url)
        {
            // Only logs the address, where Unity hands it to the system to open.
            Debug.Log("Application.OpenURL: " + url);
        }

        public static void LoadLevel(string name) => Engine.RequestScene(name, false);

        public static void LoadLevelAdditive(string name) => Engine.RequestScene(name, true);

        internal static void RaiseLog(string message, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(message, stackTrace, type);
        }
    }

    public static class Screen
    {
        public static int width => 1080;
        public static int height => 1920;
        public static float dpi => 420f;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static bool autorotateToPortrait { get; set; } = true;
        public static bool autorotateToPortraitUpsideDown { get; set; } = true;
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get
            {
                string id = Environment.GetEnvironmentVariable("UNITY_DEVICE_ID");
                // Without UNITY_DEVICE_ID every run shares one fixed id, where Unity gives each
                // device its own.
                return string.IsNullOrEmpty(id) ? "0123456789abcdef0123456789abcdef" : id;
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.RequestScene(sceneName, false);
    }
}
