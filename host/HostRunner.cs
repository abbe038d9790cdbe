// Does the engine's part for the program and the tests: registers the scenes, loads Bootstrap, runs frames, feeds input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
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
                case "tap": Tap(); break;
                case "tilt":
                    float tilt;
                    if (words.Length > 1 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out tilt))
                    {
                        Input.StandInSetAcceleration(new Vector3(tilt, 0f, 0f));
                    }
                    break;
                case "swipe": Swipe(words.Length > 1 ? words[1] : string.Empty); break;
                case "click": Click(words.Length > 1 ? words[1] : string.Empty, words.Length > 2 && int.TryParse(words[2], out int nth) ? nth : 1); break;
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
                : string.Format(CultureInfo.InvariantCulture, ", player {0} at x {1:0.0}", level.PlayerPhysic.State.GetType().Name,
                    level.SplineMover.transform.position.x);
            return string.Format(CultureInfo.InvariantCulture, "host: state {0}, mode {1}, distance {2:0.0}, score {3}{4}{5}",
                game.currentGameState, game.GameMode, score.TotalDistanceTraveled, score.TotalScore, player,
                Time.timeScale == 0f ? ", time stopped (waiting for a gesture)" : string.Empty);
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

        // Presses the active, interactable Button on the object of that name (the nth such button).
        public bool Click(string name, int nth = 1)
        {
            foreach (Button button in UnityEngine.Object.FindObjectsOfType<Button>())
            {
                if (button.gameObject.name == name && button.enabled && button.interactable && --nth == 0)
                {
                    button.onClick.Invoke();
                    return true;
                }
            }
            output.WriteLine("host: no active button \"" + name + "\"");
            return false;
        }

        // Types into the active InputField of that name.
        public bool Type(string name, string text)
        {
            foreach (InputField field in UnityEngine.Object.FindObjectsOfType<InputField>())
            {
                if (field.gameObject.name == name && field.enabled)
                {
                    field.text = text;
                    return true;
                }
            }
            output.WriteLine("host: no active input field \"" + name + "\"");
            return false;
        }

        // The texts of the active UI and the names of its buttons: a plain stand-in for the renderer.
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
            var buttons = new List<string>();
            foreach (Button button in UnityEngine.Object.FindObjectsOfType<Button>())
            {
                if (button.enabled)
                {
                    buttons.Add(button.interactable ? button.gameObject.name : "(" + button.gameObject.name + ")");
                }
            }
            text.AppendLine("  buttons: " + string.Join(", ", buttons));
            return text.ToString();
        }
    }
}
