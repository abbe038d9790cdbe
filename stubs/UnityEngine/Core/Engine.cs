// Stand-in for the Unity engine: the frame loop, scenes and log output that the host and tests drive.
using System;
using System.Collections.Generic;

namespace UnityEngine.StandIn
{
    public static partial class Engine
    {
        private static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        private static readonly List<Object> PendingDestroys = new List<Object>();
        private static string pendingScene;
        private static bool pendingAdditive;

        // Real seconds one frame lasts on the game clock; scaled frame time is FrameDelta * Time.timeScale.
        internal static float FrameDelta { get; set; } = 1f / 30f;

        // Receives every Debug/engine log line; by default prints to the console.
        public static Action<LogType, string> Log { get; set; } = DefaultLog;

        public static string ActiveScene { get; private set; } = string.Empty;
        public static bool QuitRequested { get; internal set; }
        public static NetworkReachability Reachability { get; set; } = NetworkReachability.NotReachable;
        // Hosts the game names, each answered by a base URL on this machine (a setting, like a hosts file).
        public static Dictionary<string, string> HostMap { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        internal static SystemLanguage Language { get; set; } = SystemLanguage.English;

        private static void DefaultLog(LogType type, string message)
        {
            Console.WriteLine(type == LogType.Log ? message : type + ": " + message);
        }

        public static void RegisterScene(string name, Action build)
        {
            Scenes[name] = build;
        }

        // Loads a scene at once: every object not kept by DontDestroyOnLoad is destroyed, then the builder runs.
        public static void LoadScene(string name)
        {
            LoadSceneNow(name, false);
        }

        // The game's LoadScene/LoadLevel: done after the current (or next) frame, as in Unity.
        internal static void RequestScene(string name, bool additive)
        {
            pendingScene = name;
            pendingAdditive = additive;
        }

        private static void LoadSceneNow(string name, bool additive)
        {
            if (!Scenes.TryGetValue(name, out Action build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered.");
                return;
            }
            if (!additive)
            {
                DestroyRoots(false);
                ActiveScene = name;
            }
            build();
        }

        // One frame: fixed steps as due, Update, coroutines, animators, LateUpdate, OnGUI, end of frame, destroys.
        public static void Step()
        {
            float dt = FrameDelta * Time.timeScale;
            Time.frame++;
            Time.unscaled += FrameDelta;
            Time.unscaledDelta = FrameDelta;
            Time.scaled += dt;
            RunStarts();
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.scaled + 1e-6f)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                Time.delta = Time.fixedDeltaTime;
                RunPhase(Phase.FixedUpdate);
                Physics.StandInSimulate(Time.fixedDeltaTime);
                ResumeCoroutines(Wait.FixedUpdate);
            }
            Time.delta = dt;
            RunPhase(Phase.Update);
            ResumeCoroutines(Wait.Frame);
            Animator.StandInUpdateAll(dt);
            RunPhase(Phase.LateUpdate);
            GUI.StandInFrame(() => RunPhase(Phase.OnGUI));
            FlushDestroys();
            ResumeCoroutines(Wait.EndOfFrame);
            FlushDestroys();
            Input.EndFrame();
            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                LoadSceneNow(name, pendingAdditive);
            }
        }

        // Steps frames until the given seconds of the game clock (unscaled) have passed or the game quits.
        public static int RunSeconds(float gameSeconds)
        {
            int frames = (int)Math.Ceiling(gameSeconds / FrameDelta - 1e-4);
            for (int i = 0; i < frames && !QuitRequested; i++)
            {
                Step();
            }
            return frames;
        }

        // Sends OnApplicationPause(paused) and OnApplicationFocus(!paused) to every live behaviour.
        public static void SetPaused(bool paused)
        {
            Broadcast(m => m.Pause, paused);
            Broadcast(m => m.Focus, !paused);
        }

        // For tests: destroys every object (DontDestroyOnLoad too), clears time, input, coroutines and caches.
        public static void Reset()
        {
            DestroyRoots(true);
            Live.Clear();
            Objects.Clear();
            Routines.Clear();
            PendingDestroys.Clear();
            pendingScene = null;
            ActiveScene = string.Empty;
            QuitRequested = false;
            Time.ResetClock();
            Input.ResetAll();
            PlayerPrefs.Drop();
            Assets.Clear();
        }

        // Destroys every root object (with its children), those kept by DontDestroyOnLoad only when all is set.
        internal static void DestroyRoots(bool all)
        {
            foreach (GameObject go in Objects.ToArray())
            {
                if (go.transformRef.parentRef == null && (all || !go.keepOnLoad))
                {
                    DestroyNow(go);
                }
            }
        }

        internal static void ScheduleDestroy(Object obj)
        {
            if (!PendingDestroys.Contains(obj))
            {
                PendingDestroys.Add(obj);
            }
        }

        private static void FlushDestroys()
        {
            while (PendingDestroys.Count > 0)
            {
                Object[] batch = PendingDestroys.ToArray();
                PendingDestroys.Clear();
                foreach (Object o in batch)
                {
                    DestroyNow(o);
                }
            }
        }

        internal static void Emit(LogType type, string message, string stackTrace)
        {
            Log?.Invoke(type, message);
            Application.RaiseLog(message, stackTrace, type);
        }
    }
}
