// The host: what the player does around the game's scripts (placeholders, scenes, the frame loop) and the typed commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;
using Assets.Game.Scripts;
using Assets.Game.Scripts.GameMode;
using Assets.Game.Scripts.Player.Computer;
using Assets.Game.Scripts.Player.Person;
using Assets.Game.Scripts.UI;

namespace Play
{
    /// <summary>
    /// Boots the game and drives it: Boot, then Step (one frame of 1/30 s) or the commands of Execute / Run.
    /// Tests use the same calls, so they start the game exactly as the program does.
    /// </summary>
    public static class Host
    {
        /// <summary>The length of one frame.</summary>
        public const float FrameTime = 1f / 30f;

        /// <summary>Frames run after each command so that its effects show.</summary>
        public const int SettleFrames = 3;

        static TextWriter _out = Console.Out;
        static HostInput _input;

        /// <summary>Where command output (screen, errors of commands) goes; logs go to standard output.</summary>
        public static TextWriter Output
        {
            get { return _out; }
            set { _out = value ?? Console.Out; }
        }

        /// <summary>Whether the game asked to quit (Application.Quit) or a quit command ran.</summary>
        public static bool Stopped { get; private set; }

        // ---------------------------------------------------------------- boot and frames

        /// <summary>Clears the engine, registers the placeholder screens and the scenes, and loads the boot scene. With a start
        /// scene, the boot scene has no logo and that scene is loaded next (an unknown name is logged as an error).</summary>
        public static void Boot(string startScene = null)
        {
            Engine.Reset();
            ResetGameStatics();
            Placeholders.Clear();
            Stopped = false;
            GameObject input = new GameObject("[HostInput]");
            Object.DontDestroyOnLoad(input);
            _input = input.AddComponent<HostInput>();
            Screens.RegisterFixups();
            Placeholders.RegisterScreens();
            World.RegisterScenes();
            if (startScene != null)
                Engine.RegisterScene(World.BootScene, () => World.BuildBoot(false));
            SceneManager.LoadScene(World.BootScene);
            Step();
            if (startScene != null)
            {
                SceneManager.LoadScene(startScene);
                Step();
            }
        }

        /// <summary>The game's static choices and inputs as a new process has them, so that a second boot in one process
        /// (tests) starts like the first.</summary>
        static void ResetGameStatics()
        {
            UIClassicMode.SelectGameModeId = 1;
            UIClassicMode.SelectMapId = 0;
            BaseGameMode.ImmediatelyStartGame = false;
            BaseGameMode.SelectGameModeType = GameModeType.EndlessMode;
            Computer.AllComputerTargetIsPerson = false;
            Person.CONTROL_MODE = ControlMode.Joystick;
            Person.ResetJoystick();
            Person.ResetKey();
            Assets.Game.Scripts.UI.Dub.UIDub.IsFirstOpen = true;
            Assets.Game.Scripts.Data.RaldaZoAdsHelper.InGameGoldAdd = 0;
            Assets.Game.Scripts.Moudel.LobbyMoudel.IsNeedLoadingPlayExit = true;
            Assets.Game.Scripts.Moudel.LobbyMoudel.IsNeedRunUILogic = true;
        }

        /// <summary>Whether frames keep to the clock (environment variable PLAY_REALTIME=1), as online play needs: the
        /// network and the other instance run in real time.</summary>
        public static bool RealTime
        {
            get { return Environment.GetEnvironmentVariable("PLAY_REALTIME") == "1"; }
        }

        static readonly System.Diagnostics.Stopwatch _clock = System.Diagnostics.Stopwatch.StartNew();
        static double _nextFrame;

        /// <summary>One frame (in real time, no sooner than one frame time after the previous one).</summary>
        public static void Step()
        {
            if (RealTime)
            {
                double now = _clock.Elapsed.TotalSeconds;
                if (_nextFrame > now) System.Threading.Thread.Sleep(TimeSpan.FromSeconds(_nextFrame - now));
                _nextFrame = Math.Max(now, _nextFrame) + FrameTime;
            }
            Engine.Step(FrameTime);
            if (Engine.QuitRequested) Stopped = true;
        }

        /// <summary>Runs frames for that many seconds of unscaled time (stops early when the game quits); with PLAY_REALTIME=1
        /// they keep pace with the clock (Step).</summary>
        public static void Wait(float seconds)
        {
            int frames = (int)Math.Round(seconds / FrameTime);
            for (int i = 0; i < frames && !Stopped; i++) Step();
        }

        static void Settle()
        {
            for (int i = 0; i < SettleFrames && !Stopped; i++) Step();
        }

        /// <summary>The command loop: one command a line until quit, the game quitting, or the end of the input.</summary>
        public static void Run(TextReader commands, TextWriter output)
        {
            Output = output;
            string line;
            while (!Stopped && (line = commands.ReadLine()) != null)
                Execute(line);
        }

        // ---------------------------------------------------------------- commands

        /// <summary>Runs one command: press NAME [down|up], type NAME TEXT, key KEY down|up, drag PIXELS, drag NAME DX DY, overlay, gui LABEL, wait SECONDS,
        /// screen, quit.
        /// Returns false for an unknown or failed command (its reason is written to the output).</summary>
        public static bool Execute(string commandLine)
        {
            string line = (commandLine ?? "").Trim();
            if (line.Length == 0 || line.StartsWith("#")) return true;
            string[] parts = line.Split(new[] { ' ', '\t' }, 2, StringSplitOptions.RemoveEmptyEntries);
            string cmd = parts[0].ToLowerInvariant();
            string rest = parts.Length > 1 ? parts[1].Trim() : "";
            bool ok;
            switch (cmd)
            {
                case "press":
                {
                    // press NAME down / press NAME up: only the press or only the release, to hold a HUD button.
                    string[] a = rest.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    string last = a.Length > 1 ? a[a.Length - 1] : "";
                    if (last == "down" || last == "up")
                        ok = Press(rest.Substring(0, rest.Length - last.Length).Trim(), last == "down");
                    else
                        ok = Press(rest);
                    if (!ok) _out.WriteLine("press: no active object " + rest);
                    break;
                }
                case "type":
                {
                    string[] a = rest.Split(new[] { ' ', '\t' }, 2, StringSplitOptions.RemoveEmptyEntries);
                    ok = a.Length > 0 && Type(a[0], a.Length > 1 ? a[1] : "");
                    if (!ok) _out.WriteLine("type: no active input " + rest);
                    break;
                }
                case "key":
                {
                    string[] a = rest.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    KeyCode key = KeyCode.None;
                    ok = a.Length == 2 && Enum.TryParse(a[0], true, out key) && (a[1] == "down" || a[1] == "up");
                    if (ok) Input.SetKey(key, a[1] == "down");
                    else _out.WriteLine("key: usage key KEY down|up");
                    break;
                }
                case "wait":
                {
                    float s;
                    ok = float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out s) && s >= 0f;
                    if (ok) Wait(s);
                    else _out.WriteLine("wait: usage wait SECONDS");
                    break;
                }
                case "drag":
                {
                    // drag NAME DX DY: the touch held on that object (press NAME down) moves by (DX, DY) pixels.
                    string[] a = rest.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    float dx, dy = 0f;
                    if (a.Length == 3)
                    {
                        ok = float.TryParse(a[1], NumberStyles.Float, CultureInfo.InvariantCulture, out dx)
                            && float.TryParse(a[2], NumberStyles.Float, CultureInfo.InvariantCulture, out dy) && Drag(a[0], new Vector2(dx, dy));
                        if (!ok) _out.WriteLine("drag: no active object " + a[0] + " or bad numbers");
                        break;
                    }
                    ok = float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out dx);
                    if (ok) Drag(dx);
                    else _out.WriteLine("drag: usage drag PIXELS, or drag NAME DX DY");
                    break;
                }
                case "overlay":
                    AddOverlays();
                    ok = true;
                    break;
                case "gui":
                    GUI.Press(rest);
                    ok = true;
                    break;
                case "screen":
                    _out.Write(Screen());
                    ok = true;
                    break;
                case "quit":
                    Stopped = true;
                    return true;
                default:
                    _out.WriteLine("unknown command: " + cmd + " (press, type, key, drag, overlay, gui, wait, screen, quit)");
                    return false;
            }
            _out.Flush();
            if (cmd != "wait" && cmd != "screen") Settle();
            return ok;
        }

        /// <summary>Presses (press and release, then click) the object named name, as a touch through the UI camera would:
        /// in the Update of the next frame, which this runs. Returns whether an object took the press.</summary>
        public static bool Press(string name)
        {
            bool done = false;
            InUpdate(() =>
            {
                GameObject go = Find(name);
                done = go != null && UICamera.Press(go);
            });
            return done;
        }

        /// <summary>Only presses (down) or only releases (up, then click) the object named name, so a button can be held
        /// across frames; in the next frame's Update, which this runs.</summary>
        public static bool Press(string name, bool down)
        {
            bool done = false;
            InUpdate(() =>
            {
                GameObject go = Find(name);
                done = go != null && UICamera.Press(go, down);
            });
            return done;
        }

        /// <summary>Moves the touch held on the object named name by delta pixels (OnDrag), as the joystick reads it.</summary>
        public static bool Drag(string name, Vector2 delta)
        {
            bool done = false;
            InUpdate(() =>
            {
                GameObject go = Find(name);
                done = go != null && UICamera.Drag(go, delta);
            });
            return done;
        }

        /// <summary>Sets the value of the UIInput named name and submits it (in the next frame's Update, which this runs).</summary>
        public static bool Type(string name, string text)
        {
            bool done = false;
            InUpdate(() =>
            {
                GameObject go = Find(name, typeof(UIInput));
                UIInput input = go == null ? null : go.GetComponent<UIInput>();
                if (input == null) return;
                input.value = text;
                input.Submit();
                done = true;
            });
            return done;
        }

        /// <summary>Swipes one finger across the middle of the screen by dx pixels over ten frames, holds it still for a
        /// frame (no fling) and lifts it: the touches ScrollView3D reads.</summary>
        public static void Drag(float dx)
        {
            Vector2 p = new Vector2(UnityEngine.Screen.width * 0.5f, UnityEngine.Screen.height * 0.5f);
            Input.SetTouches(new Touch { phase = TouchPhase.Began, position = p });
            Step();
            for (int i = 0; i < 10; i++)
            {
                p.x += dx / 10f;
                Input.SetTouches(new Touch { phase = TouchPhase.Moved, position = p });
                Step();
            }
            Input.SetTouches(new Touch { phase = TouchPhase.Stationary, position = p });
            Step();
            Input.SetTouches(new Touch { phase = TouchPhase.Ended, position = p });
            Step();
            Input.SetTouches();
        }

        /// <summary>The developer overlays a tester would add to a scene: the gift-code parsing test (its GUI buttons
        /// "Translate", "Regex") and the network monitor, on one object kept across scenes.</summary>
        public static void AddOverlays()
        {
            GameObject go = new GameObject("[DebugOverlays]");
            Object.DontDestroyOnLoad(go);
            go.AddComponent<Test>();
            go.AddComponent<Assets.Game.Scripts.Debug.NetworkMonitor>();
        }

        /// <summary>Runs action in the Update phase of one frame (the frame is run here).</summary>
        static void InUpdate(Action action)
        {
            if (_input == null)
            {
                action();
                return;
            }
            _input.Enqueue(action);
            Step();
        }

        /// <summary>The active object named name, or whose path ends with name (e.g. UIShop/but_Close). Pressable objects come
        /// first; among them the one in the most recently opened screen, then the most recently made, wins.</summary>
        public static GameObject Find(string name)
        {
            return Find(name, null);
        }

        static GameObject Find(string name, Type need)
        {
            if (string.IsNullOrEmpty(name)) return null;
            string[] parts = name.Trim('/').Split('/');
            GameObject best = null;
            long bestRank = long.MinValue;
            foreach (GameObject go in Engine.AllGameObjects())
            {
                if (!go.activeInHierarchy || !PathEndsWith(go.transform, parts)) continue;
                if (need != null && go.GetComponent(need) == null) continue;
                long rank = (IsPressable(go) ? 1L << 50 : 0L) + ((long)(ScreenOrder(go) + 1) << 32) + go.GetInstanceID();
                if (rank > bestRank)
                {
                    best = go;
                    bestRank = rank;
                }
            }
            return best;
        }

        static bool PathEndsWith(Transform t, string[] parts)
        {
            for (int i = parts.Length - 1; i >= 0; i--, t = t.parent)
                if (t == null || t.name != parts[i]) return false;
            return true;
        }

        /// <summary>The sibling index of the screen holding go under the UI root (the UI manager puts an opened screen last),
        /// or -1 outside the UI.</summary>
        static int ScreenOrder(GameObject go)
        {
            Transform root = UIRoot();
            if (root == null) return -1;
            for (Transform t = go.transform; t != null; t = t.parent)
                if (t.parent == root) return t.GetSiblingIndex();
            return -1;
        }

        static Transform UIRoot()
        {
            // The UI manager lives on the root that survives scene loads; it is made on first use.
            foreach (GameObject go in Engine.AllGameObjects())
                if (go.transform.parent == null && go.GetComponent<ELROREL.Core.Manager.UIManager>() != null) return go.transform;
            return null;
        }

        /// <summary>What a touch can press: an object listening for presses (UIEventListener, UIButton, UIToggle, UIPopupList,
        /// UIInput, the joystick, a play tween on click) or a collider under the UI.</summary>
        public static bool IsPressable(GameObject go)
        {
            if (go.GetComponent<UIEventListener>() != null || go.GetComponent<UIButton>() != null || go.GetComponent<UIToggle>() != null
                || go.GetComponent<UIPopupList>() != null || go.GetComponent<UIInput>() != null
                || go.GetComponent<ELROREL.UI.MyJoystick>() != null) return true;
            UIPlayTween pt = go.GetComponent<UIPlayTween>();
            if (pt != null && pt.trigger != UIPlayTween.Trigger.Manual) return true;
            Collider col = go.GetComponent<Collider>();
            return col != null && col.enabled && IsUI(go);
        }

        static bool IsUI(GameObject go)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
                if (t.GetComponent<ELROREL.Core.Manager.UIManager>() != null || t.GetComponent<UIBase>() != null) return true;
            return false;
        }

        // ---------------------------------------------------------------- screen

        /// <summary>The active UI as text: every screen (a UIBase, or an object under the UI root), each active label with its
        /// text, each sprite, and each pressable object's name, indented by depth.</summary>
        public static string Screen()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("--- screen (scene ").Append(SceneManager.GetActiveScene().name).Append(", t=")
              .Append(Time.unscaledTime.ToString("0.0", CultureInfo.InvariantCulture)).Append(")\n");
            Transform ui = UIRoot();
            List<GameObject> roots = new List<GameObject>();
            foreach (GameObject go in Engine.AllGameObjects())
                if (go.transform.parent == null && go.activeInHierarchy && go.transform != ui && go.GetComponentInChildren<UIBase>() != null)
                    roots.Add(go);
            foreach (GameObject go in roots) Describe(go.transform, 0, sb);
            if (ui != null)
                for (int i = 0; i < ui.childCount; i++)
                    if (ui.GetChild(i).gameObject.activeInHierarchy) Describe(ui.GetChild(i), 0, sb);
            List<string> gui = GUI.Drawn();
            if (gui.Count > 0) sb.Append("GUI: ").Append(string.Join(" | ", gui)).Append('\n');
            sb.Append("---\n");
            return sb.ToString();
        }

        static void Describe(Transform t, int depth, StringBuilder sb)
        {
            GameObject go = t.gameObject;
            if (!go.activeInHierarchy) return;
            UILabel label = go.GetComponent<UILabel>();
            UISprite sprite = go.GetComponent<UISprite>();
            bool pressable = depth > 0 && IsPressable(go);
            bool show = depth == 0 || go.GetComponent<UIBase>() != null || label != null || sprite != null || pressable;
            StringBuilder inner = new StringBuilder();
            for (int i = 0; i < t.childCount; i++) Describe(t.GetChild(i), show ? depth + 1 : depth, inner);
            // A top object with nothing to show (the scene curtain when open) is left out.
            if (depth == 0 && inner.Length == 0 && label == null && go.GetComponent<UIBase>() == null) return;
            if (show)
            {
                sb.Append(' ', depth * 2).Append(go.name);
                if (label != null) sb.Append(": ").Append((label.text ?? "").Replace("\n", "\\n"));
                else if (sprite != null) sb.Append(" (sprite").Append(string.IsNullOrEmpty(sprite.spriteName) ? "" : " " + sprite.spriteName).Append(')');
                if (pressable) sb.Append(" [press]");
                sb.Append('\n');
            }
            sb.Append(inner);
        }
    }
}
