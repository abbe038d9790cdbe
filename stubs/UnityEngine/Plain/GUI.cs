// Stand-in for the Unity engine: immediate-mode GUI and Gizmos. The engine calls OnGUI once a frame and keeps what it drew
// (labels, text fields named TextField1, TextField2... in drawing order, buttons) for the host's screen. A button the host
// clicks by its text answers true once, on the next frame it is drawn enabled; a text field answers once with what the
// host typed into it. Layout groups nest: each End closes the last Begin of its kind.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUIContent
    {
        public string text;
    }

    public sealed class GUILayoutOption
    {
    }

    public static class GUI
    {
        private static List<(string Kind, string Text, bool Enabled)> drawing = new List<(string, string, bool)>();
        private static List<(string Kind, string Text, bool Enabled)> drawn = drawing;
        private static int fields;
        private static readonly Stack<string> groups = new Stack<string>();
        private static readonly Dictionary<string, string> typed = new Dictionary<string, string>();
        private static string clicked;

        public static Color color { get; set; } = Color.white;

        public static bool enabled { get; set; } = true;

        // What the last frame's OnGUI calls drew, in order: kind "Label", "Button" or the text field's name.
        public static IReadOnlyList<(string Kind, string Text, bool Enabled)> StandInDrawn => drawn;

        // Clicks the button of that text on the next frame; false when the last frame drew no such enabled button.
        public static bool StandInClick(string text)
        {
            bool found = drawn.Contains(("Button", text, true));
            clicked = found ? text : clicked;
            return found;
        }

        // Types the text into the text field of that name on the next frame; false when the last frame drew no such field.
        public static bool StandInType(string field, string text)
        {
            bool found = drawn.Exists(control => control.Kind == field);
            if (found)
            {
                typed[field] = text;
            }
            return found;
        }

        // One frame of OnGUI calls; a group left open is an error, as in Unity.
        internal static void StandInFrame(Action onGui)
        {
            drawing = new List<(string, string, bool)>();
            fields = 0;
            onGui();
            if (groups.Count > 0)
            {
                Debug.LogError("GUI Error: You are pushing more GUIClips than you are popping. Make sure they are balanced.");
                groups.Clear();
            }
            drawn = drawing;
            clicked = null;
            typed.Clear();
        }

        // Each OnGUI call starts enabled and white, as in Unity.
        internal static void StandInBeginCall()
        {
            enabled = true;
            color = Color.white;
        }

        internal static bool Button(string text)
        {
            drawing.Add(("Button", text, enabled));
            if (enabled && clicked == text)
            {
                clicked = null;
                return true;
            }
            return false;
        }

        internal static string TextField(string text)
        {
            string name = "TextField" + ++fields;
            if (typed.Remove(name, out string entered))
            {
                text = entered;
            }
            drawing.Add((name, text, enabled));
            return text;
        }

        public static void Label(Rect position, string text)
        {
            drawing.Add(("Label", text, true));
        }

        internal static void Begin(string group)
        {
            groups.Push(group);
        }

        internal static void End(string group)
        {
            if (groups.Count == 0 || groups.Pop() != group)
            {
                Debug.LogError("GUILayout: End" + group + " has no matching Begin" + group + ".");
            }
        }
    }

    public static class GUILayout
    {
        public static GUILayoutOption Width(float width)
        {
            return new GUILayoutOption();
        }

        public static GUILayoutOption Height(float height)
        {
            return new GUILayoutOption();
        }

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            return GUI.Button(text);
        }

        public static void Label(string text, params GUILayoutOption[] options)
        {
            GUI.Label(default(Rect), text);
        }

        public static void Box(Texture image, params GUILayoutOption[] options)
        {
        }

        public static string TextField(string text, params GUILayoutOption[] options)
        {
            return GUI.TextField(text);
        }

        public static void FlexibleSpace()
        {
        }

        public static void BeginArea(Rect screenRect)
        {
            GUI.Begin("Area");
        }

        public static void EndArea()
        {
            GUI.End("Area");
        }

        public static void BeginHorizontal(params GUILayoutOption[] options)
        {
            GUI.Begin("Horizontal");
        }

        public static void BeginHorizontal(string style, params GUILayoutOption[] options)
        {
            GUI.Begin("Horizontal");
        }

        public static void EndHorizontal()
        {
            GUI.End("Horizontal");
        }

        public static void BeginVertical(params GUILayoutOption[] options)
        {
            GUI.Begin("Vertical");
        }

        public static void EndVertical()
        {
            GUI.End("Vertical");
        }

        // Nothing scrolls here: the whole content is drawn.
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
        {
            GUI.Begin("ScrollView");
            return scrollPosition;
        }

        public static void EndScrollView()
        {
            GUI.End("ScrollView");
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawSphere(Vector3 center, float radius)
        {
        }
    }
}
