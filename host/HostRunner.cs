// Does the engine's part for the program and the tests: registers the scenes, loads Bootstrap, runs frames, feeds input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Host.Scenes;
using UndeadCityRun;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Host
{
    public class HostRunner
    {
        // Frames every command advances after its input.
        public const int FramesPerCommand = 3;

        private readonly TextWriter output;

        public HostRunner(TextWriter output = null)
        {
            this.output = output ?? Console.Out;
        }

        public bool Quit => Engine.QuitRequested;

        public static void RegisterScenes()
        {
            Engine.RegisterScene(BootstrapScene.Name, BootstrapScene.Build);
            Engine.RegisterScene(MainMenuScene.Name, MainMenuScene.Build);
            Engine.RegisterScene(CobbleScene.Name, CobbleScene.Build);
            Engine.RegisterScene(DashboardScene.Name, DashboardScene.Build);
            Engine.RegisterScene(TestScreenScenes.Storekit, TestScreenScenes.BuildStorekit);
            Engine.RegisterScene(TestScreenScenes.Facebook, TestScreenScenes.BuildFacebook);
        }

        // Loads the first scene as Unity does at launch (Bootstrap, or a scene started by name), then runs its first frame.
        public void Boot(string scene = BootstrapScene.Name)
        {
            Engine.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            // The Kongregate web API the game asks for friends is answered by the loopback server.
            Engine.HostMap["api.kongregate.com"] = StaticDataServer.Url;
            RegisterScenes();
            Engine.LoadScene(scene);
            Engine.Step();
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count && !Quit; i++)
            {
                Engine.Step();
            }
        }

        // Runs one input line; returns false for "quit".
        public bool Command(string line)
        {
            string[] words = (line ?? string.Empty).Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                Frames(FramesPerCommand);
                return true;
            }
            switch (words[0].ToLowerInvariant())
            {
                case "left": Key(KeyCode.LeftArrow); break;
                case "right": Key(KeyCode.RightArrow); break;
                case "up": Key(KeyCode.UpArrow); break;
                case "down": Key(KeyCode.DownArrow); break;
                case "space": Key(KeyCode.Space); break;
                case "escape": Key(KeyCode.Escape); break;
                case "backquote": Key(KeyCode.BackQuote); break;
                case "tap": Tap(); break;
                case "tilt":
                    float tilt;
                    if (words.Length > 1 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out tilt))
                    {
                        Input.StandInSetAcceleration(new Vector3(tilt, 0f, 0f));
                    }
                    break;
                case "swipe": Swipe(words.Length > 1 ? words[1] : string.Empty); break;
                case "click": Click(string.Join(" ", words, 1, words.Length - 1)); break;
                case "type": Type(words.Length > 1 ? words[1] : string.Empty, words.Length > 2 ? words[2] : string.Empty); break;
                case "wait":
                    float seconds;
                    if (words.Length > 1 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
                    {
                        Engine.RunSeconds(seconds);
                    }
                    else
                    {
                        output.WriteLine("host: wait needs seconds");
                    }
                    break;
                case "screen":
                    output.Write(Screen());
                    output.WriteLine(Status());
                    break;
                case "quit":
                    output.WriteLine(Status());
                    Application.Quit();
                    return false;
                default:
                    output.WriteLine("host: unknown command \"" + words[0] + "\"");
                    break;
            }
            Frames(FramesPerCommand);
            ReportState();
            return !Quit;
        }

        private E_GameState? lastState;

        // The game logs no line when its state changes, so the host does.
        private void ReportState()
        {
            UdGameManager game = UdGameManager.Instance;
            if (game != null && game.currentGameState != lastState)
            {
                output.WriteLine("host: game state " + (lastState?.ToString() ?? "-") + " -> " + game.currentGameState);
                lastState = game.currentGameState;
            }
        }

        // One line of what the run holds: state, mode, distance, score, the player's move and lane, and whether time stands still (tutorial step).
        public static string Status()
        {
            UdGameManager game = UdGameManager.Instance;
            UdScoreManager score = UdScoreManager.Instance;
            if (game == null || score == null)
            {
                return "host: no game yet";
            }
            EndlessEngine.EsLevelManager level = EndlessEngine.EsLevelManager.Instance;
            string player = level == null || level.PlayerPhysic == null || level.PlayerPhysic.State == null ? string.Empty
                : string.Format(CultureInfo.InvariantCulture, ", player {0} in lane {1}", level.PlayerPhysic.State.GetType().Name, Lane(level.SplineMover.CurrentSpline));
            return string.Format(CultureInfo.InvariantCulture, "host: state {0}, mode {1}, distance {2:0.0}, score {3}{4}{5}",
                game.currentGameState, game.GameMode, score.TotalDistanceTraveled, score.TotalScore, player,
                Time.timeScale == 0f ? ", time stopped (waiting for a gesture)" : string.Empty);
        }

        // The lane's place counted from the left, of the lanes side by side (e.g. "2 of 3" is the middle one).
        private static string Lane(EndlessEngine.EsSpline spline)
        {
            int left = 0, right = 0;
            for (EndlessEngine.EsSpline s = spline?.LeftSpline; s != null; s = s.LeftSpline)
            {
                left++;
            }
            for (EndlessEngine.EsSpline s = spline?.RightSpline; s != null; s = s.RightSpline)
            {
                right++;
            }
            return spline == null ? "-" : string.Format(CultureInfo.InvariantCulture, "{0} of {1}", left + 1, left + right + 1);
        }

        private void Key(KeyCode key)
        {
            Input.StandInPress(key);
            Engine.Step();
            Input.StandInRelease(key);
        }

        private static Touch TouchAt(Vector2 position, TouchPhase phase)
        {
            return new Touch { position = position, phase = phase };
        }

        private void Tap()
        {
            var center = new Vector2(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f);
            Input.StandInSetTouches(new[] { TouchAt(center, TouchPhase.Began) });
            Engine.Step();
            Input.StandInSetTouches(new[] { TouchAt(center, TouchPhase.Ended) });
            Engine.Step();
        }

        // A finger moving a quarter of the screen width over three frames.
        private void Swipe(string direction)
        {
            Vector2 step;
            switch (direction.ToLowerInvariant())
            {
                case "left": step = new Vector2(-1f, 0f); break;
                case "right": step = new Vector2(1f, 0f); break;
                case "up": step = new Vector2(0f, 1f); break;
                case "down": step = new Vector2(0f, -1f); break;
                default:
                    output.WriteLine("host: swipe left|right|up|down");
                    return;
            }
            step *= UnityEngine.Screen.width / 12f;
            Vector2 position = new Vector2(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f);
            Input.StandInSetTouches(new[] { TouchAt(position, TouchPhase.Began) });
            Engine.Step();
            for (int i = 0; i < 3; i++)
            {
                position += step;
                Input.StandInSetTouches(new[] { TouchAt(position, TouchPhase.Moved) });
                Engine.Step();
            }
            Input.StandInSetTouches(new[] { TouchAt(position, TouchPhase.Ended) });
            Engine.Step();
        }

        // The first usable active control of that name; "name#n" is the n-th of several, numbered as the screen lists them.
        private static T Find<T>(string name, Func<T, bool> usable) where T : Behaviour
        {
            int n = 0, mark = name.LastIndexOf('#');
            bool numbered = mark > 0 && int.TryParse(name.Substring(mark + 1), out n);
            string plain = numbered ? name.Substring(0, mark) : name;
            IEnumerable<T> named = UnityEngine.Object.FindObjectsOfType<T>().Where(c => c.enabled && c.gameObject.name == plain);
            return (numbered ? named.Skip(n - 1).Take(1) : named).FirstOrDefault(usable);
        }

        // Presses the active, interactable Button on the object of that name, else the enabled immediate-mode button of that text; a Toggle of that name flips.
        public bool Click(string name)
        {
            Button button = Find<Button>(name, b => b.IsInteractable());
            if (button != null)
            {
                button.onClick.Invoke();
                return true;
            }
            if (GUI.StandInClick(name))
            {
                return true;
            }
            Toggle toggle = Find<Toggle>(name, t => t.IsInteractable());
            if (toggle != null)
            {
                toggle.isOn = !toggle.isOn;
                return true;
            }
            output.WriteLine("host: no active button \"" + name + "\"");
            return false;
        }

        // Types into the active InputField of that name, or picks the option of that text in the Dropdown of that name,
        // else the immediate-mode text field of that name (TextField1, ...).
        public bool Type(string name, string text)
        {
            InputField field = Find<InputField>(name, f => true);
            if (field != null)
            {
                field.text = text;
                return true;
            }
            Dropdown dropdown = Find<Dropdown>(name, d => d.options.Exists(o => o.text == text));
            if (dropdown != null)
            {
                dropdown.value = dropdown.options.FindIndex(o => o.text == text);
                return true;
            }
            if (GUI.StandInType(name, text))
            {
                return true;
            }
            output.WriteLine("host: no active input field or dropdown option \"" + name + "\"");
            return false;
        }

        // A control's name as Click and Type take it: "#n" marks the n-th of that name.
        private static string Numbered(Dictionary<string, int> seen, Component control)
        {
            string key = control.GetType().Name + "/" + control.gameObject.name;
            seen[key] = seen.TryGetValue(key, out int count) ? count + 1 : 1;
            return control.gameObject.name + (seen[key] > 1 ? "#" + seen[key] : string.Empty);
        }

        // The texts of the active UI, its input fields and dropdowns, the names of its buttons and toggles: a plain stand-in for the renderer.
        public static string Screen()
        {
            var text = new StringBuilder();
            text.AppendLine("--- screen (" + Engine.ActiveScene + ") ---");
            foreach (Text label in UnityEngine.Object.FindObjectsOfType<Text>())
            {
                if (label.enabled && !string.IsNullOrEmpty(label.text))
                {
                    text.AppendLine("  " + label.gameObject.name + ": " + label.text);
                }
            }
            var seen = new Dictionary<string, int>();
            var toggles = new List<string>();
            foreach (Selectable control in UnityEngine.Object.FindObjectsOfType<Selectable>())
            {
                if (control.enabled && control is InputField field)
                {
                    text.AppendLine("  " + Numbered(seen, field) + ": [" + field.text + "]");
                }
                else if (control.enabled && control is Dropdown dropdown)
                {
                    text.AppendLine("  " + Numbered(seen, dropdown) + ": [" + dropdown.options.ElementAtOrDefault(dropdown.value)?.text + "] of " + string.Join(", ", dropdown.options.Select(o => o.text)));
                }
                else if (control.enabled && control is Toggle toggle)
                {
                    toggles.Add(Numbered(seen, toggle) + (toggle.isOn ? " on" : " off"));
                }
            }
            var buttons = new List<string>();
            foreach (Button button in UnityEngine.Object.FindObjectsOfType<Button>())
            {
                if (button.enabled)
                {
                    string name = Numbered(seen, button);
                    buttons.Add(button.IsInteractable() ? name : "(" + name + ")");
                }
            }
            text.AppendLine("  buttons: " + string.Join(", ", buttons));
            if (toggles.Count > 0)
            {
                text.AppendLine("  toggles: " + string.Join(", ", toggles));
            }
            AppendImmediateMode(text);
            return text.ToString();
        }

        // What the OnGUI calls drew in the last frame: labels and text fields, then the buttons by their text.
        private static void AppendImmediateMode(StringBuilder text)
        {
            var buttons = new List<string>();
            foreach ((string kind, string shown, bool enabled) in GUI.StandInDrawn)
            {
                string quoted = shown.Length == 0 ? "\"\"" : shown.Replace("\n", " | ").TrimEnd(' ', '|');
                if (kind == "Button")
                {
                    buttons.Add(enabled ? quoted : "(" + quoted + ")");
                }
                else
                {
                    text.AppendLine("  " + kind + ": " + quoted);
                }
            }
            if (GUI.StandInDrawn.Count > 0)
            {
                text.AppendLine("  GUI buttons: " + string.Join(", ", buttons));
            }
        }
    }
}
