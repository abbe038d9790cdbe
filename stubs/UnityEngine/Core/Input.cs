// Stand-in for the Unity engine: Input, fed by the host or tests through the StandIn* methods.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Escape = 27,
        Space = 32,
        BackQuote = 96,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> Held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> Down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> Up = new HashSet<KeyCode>();
        private static Touch[] current = new Touch[0];

        /// <summary>
        /// Only ResetAll sets mousePosition, so it stays zero. Unity on a touch device simulates
        /// the mouse from touches by default, so it moves the position and reports mouse button 0
        /// with the first touch.
        /// </summary>
        public static Vector3 mousePosition { get; private set; }
        public static Vector3 acceleration { get; private set; }
        public static int touchCount => current.Length;
        public static Touch[] touches => (Touch[])current.Clone();

        public static bool GetKey(KeyCode key) => Held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => Down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => Up.Contains(key);
        // No mouse here: the host and the tests feed touches.
        public static bool GetMouseButton(int button) => false;
        public static Touch GetTouch(int index) => current[index];

        public static void StandInPress(KeyCode key)
        {
            if (Held.Add(key))
            {
                Down.Add(key);
            }
        }

        public static void StandInRelease(KeyCode key)
        {
            if (Held.Remove(key))
            {
                Up.Add(key);
            }
        }

        // Touches stay until replaced; after each frame Began/Moved become Stationary and Ended/Canceled go away.
        public static void StandInSetTouches(Touch[] touches)
        {
            current = touches == null ? new Touch[0] : (Touch[])touches.Clone();
        }

        public static void StandInSetAcceleration(Vector3 value)
        {
            acceleration = value;
        }

        internal static void EndFrame()
        {
            Down.Clear();
            Up.Clear();
            var kept = new List<Touch>();
            foreach (Touch t in current)
            {
                if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
                {
                    continue;
                }
                Touch s = t;
                s.phase = TouchPhase.Stationary;
                kept.Add(s);
            }
            current = kept.ToArray();
        }

        internal static void ResetAll()
        {
            Held.Clear();
            Down.Clear();
            Up.Clear();
            current = new Touch[0];
            mousePosition = Vector3.zero;
            acceleration = Vector3.zero;
        }
    }
}
