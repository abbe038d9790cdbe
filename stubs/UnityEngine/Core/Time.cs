// Stand-in for the Unity engine: Time (a deterministic game clock) and Debug logging.
using System;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Time
    {
        internal static int frame;
        internal static float scaled;
        internal static float unscaled;
        internal static float delta;
        internal static float unscaledDelta;
        internal static float fixedTime;

        public static float deltaTime => delta;
        public static float unscaledDeltaTime => unscaledDelta;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static float realtimeSinceStartup => unscaled;

        internal static void ResetClock()
        {
            frame = 0;
            scaled = unscaled = delta = unscaledDelta = fixedTime = 0f;
            fixedDeltaTime = 0.02f;
            timeScale = 1f;
        }
    }

    public enum LogType
    {
        Error = 0,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public static class Debug
    {
        private static string Text(object message) => message == null ? "Null" : message.ToString();

        public static void Log(object message) => Engine.Emit(LogType.Log, Text(message), string.Empty);

        public static void LogWarning(object message) => Engine.Emit(LogType.Warning, Text(message), string.Empty);

        public static void LogError(object message) => Engine.Emit(LogType.Error, Text(message), string.Empty);

        /// <summary>
        /// The context object is ignored in this stub, unlike Unity, which attaches it to the log
        /// entry so that the console can point to that object.
        /// </summary>
        public static void LogError(object message, Object context) => LogError(message);

        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));

        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));

        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));

        public static void LogException(Exception exception) =>
            Engine.Emit(LogType.Exception, exception.ToString(), exception.StackTrace ?? string.Empty);
    }
}
