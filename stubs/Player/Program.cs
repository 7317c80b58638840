// Stands in for the Unity player: builds the scenes the game loads by name, runs the frame loop and
// takes the mouse and keyboard as commands on standard input (show, click, rclick, type, key, mouse, drag, drop, wait, quit).
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Threading;
using FairyGUI;
using UnityEngine;

namespace Player
{
    public static class Program
    {
        private static Assembly Game => typeof(XiaWorld.ListFix).Assembly;

        public static int Main(string[] args)
        {
            RegisterScenes();
            Prefabs.Register();
            UnityEngine.SceneManagement.SceneManager.LoadScene("MainMenu");
            bool terminal = !Console.IsInputRedirected;
            var lines = new BlockingCollection<string>();
            var reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                    lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true };
            reader.Start();

            var clock = Stopwatch.StartNew();
            long frames = 0;
            while (!UnityPlayer.QuitRequested)
            {
                string line = null;
                if (terminal)
                {
                    lines.TryTake(out line);
                    long due = (long)(frames * UnityPlayer.FrameTime * 1000);
                    if (line == null && clock.ElapsedMilliseconds < due)
                        Thread.Sleep((int)(due - clock.ElapsedMilliseconds));
                }
                else if (!lines.TryTake(out line, Timeout.Infinite))
                    line = null;
                if (line == null && lines.IsCompleted)
                {
                    // The end of input quits as the game's own quit does.
                    QuitAsTheGameDoes();
                }
                UnityPlayer.Frame();
                frames++;
                if (line != null && !UnityPlayer.QuitRequested)
                {
                    // As in Unity, an exception from an input handler is logged and the player goes on.
                    try
                    {
                        Run(line.Trim());
                    }
                    catch (Exception e)
                    {
                        UnityEngine.Debug.LogException(e);
                    }
                }
            }
            return 0;
        }

        /// <summary>The scenes the game loads by name, each holding what the code expects to find in it.</summary>
        public static void RegisterScenes()
        {
            UnityPlayer.RegisterScene("MainMenu", () =>
            {
                // GameWatch.Instance makes the game's lasting object; the loader of its art and sounds lives on it.
                var watch = (Component)Game.GetType("GameWatch").GetProperty("Instance").GetValue(null);
                if (watch.GetComponent<ResourceLoader>() == null)
                    watch.gameObject.AddComponent<ResourceLoader>();
                new GameObject("MainMenu").AddComponent<MainMenuOpener>();
            });
            // The map's touch layer is opened by the game itself (MainManager.Run through UIMgr).
            // The scene's effect pool hands out the map's effects (steps in water and snow, hits, ...).
            UnityPlayer.RegisterScene("GameWorld", () =>
            {
                new GameObject("EffectPool").AddComponent(Game.GetType("XiaWorld.EffectPool"));
                Component main = new GameObject("GameMain").AddComponent(Game.GetType("GameMain"));
                // The replay the scene plays (GameMain.ReplayFile, set in the inspector): a name under the user
                // folder's saves/replays, or a file path, from the environment variable XIAWORLD_REPLAY.
                main.GetType().GetField("ReplayFile").SetValue(main, Environment.GetEnvironmentVariable("XIAWORLD_REPLAY"));
            });
            // The editor's run stops before MainManager.Run opens the touch layer, but its map modes read it:
            // the scene holds one, which goes with the scene.
            UnityPlayer.RegisterScene("CustomEditor", () =>
            {
                new GameObject("WorldLayer").AddComponent<WorldLayerPanel>();
                new GameObject("GameMain").AddComponent(Game.GetType("GameMain"));
            });
        }

        private static void QuitAsTheGameDoes()
        {
            MethodInfo quit = Game.GetType("GameWatch")?.GetMethod("QuitApplication", BindingFlags.Public | BindingFlags.Static);
            if (quit != null)
                quit.Invoke(null, null);
            else
                Application.Quit();
        }

        /// <summary>The object a `drag ... hold` holds the left button down on, until `drop`.</summary>
        static GObject held;

        /// <summary>Runs one command line: show, click PATH, rclick PATH (the right button), type PATH TEXT, key KEYNAME[+KEYNAME], mouse X Y (screen pixels from the bottom left), drag PATH X1 Y1 X2 Y2 [hold], drop, wait SECONDS, quit.</summary>
        public static void Run(string line)
        {
            if (line.Length == 0)
                return;
            string[] parts = line.Split(new[] { ' ' }, 3);
            string arg = parts.Length > 1 ? parts[1] : "";
            switch (parts[0])
            {
                case "show":
                    Console.Write(UIDriver.Show());
                    Console.WriteLine("--");
                    break;
                case "click":
                    if (!UIDriver.Click(arg))
                        Console.WriteLine("no such object, or hidden or disabled: " + arg);
                    break;
                case "hover":
                    if (!UIDriver.Hover(arg))
                        Console.WriteLine("no such object, or hidden or disabled: " + arg);
                    break;
                case "rclick":
                    if (!UIDriver.RightClick(arg))
                        Console.WriteLine("no such object, or hidden or disabled: " + arg);
                    break;
                case "type":
                    if (!UIDriver.Type(arg, parts.Length > 2 ? parts[2] : ""))
                        Console.WriteLine("no such object: " + arg);
                    break;
                case "key":
                    // KEY+KEY presses the keys together (held down in the same frame).
                    foreach (string name in arg.Split('+'))
                    {
                        if (Enum.TryParse(name, true, out KeyCode key))
                            UnityPlayer.PressKey(key);
                        else
                            Console.WriteLine("no such key: " + name);
                    }
                    break;
                case "mouse":
                    string[] xy = line.Split(' ');
                    if (xy.Length == 3 && float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float x) && float.TryParse(xy[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float y))
                        UnityPlayer.MousePosition = new Vector3(x, y, 0f);
                    else
                        Console.WriteLine("mouse wants X Y: " + line);
                    break;
                case "drag":
                    // drag PATH X1 Y1 X2 Y2 [hold]: the left button goes down at X1 Y1 on PATH, the mouse
                    // moves to X2 Y2 over a frame, and the button comes up there (with hold: at `drop`).
                    string[] d = line.Split(' ');
                    GObject dragged = d.Length == 6 || (d.Length == 7 && d[6] == "hold") ? UIDriver.Find(d[1]) : null;
                    if (dragged == null || !float.TryParse(d[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float x1) || !float.TryParse(d[3], NumberStyles.Float, CultureInfo.InvariantCulture, out float y1)
                        || !float.TryParse(d[4], NumberStyles.Float, CultureInfo.InvariantCulture, out float x2) || !float.TryParse(d[5], NumberStyles.Float, CultureInfo.InvariantCulture, out float y2))
                    {
                        Console.WriteLine("drag wants PATH X1 Y1 X2 Y2 on a shown object: " + line);
                        break;
                    }
                    UnityPlayer.MousePosition = new Vector3(x1, y1, 0f);
                    dragged.onDragStart.Call();
                    UnityPlayer.Frame();
                    UnityPlayer.MousePosition = new Vector3(x2, y2, 0f);
                    dragged.onDragMove.Call();
                    UnityPlayer.Frame();
                    if (d.Length == 7)
                        held = dragged;
                    else
                        dragged.onDragEnd.Call();
                    break;
                case "drop":
                    // The button held since `drag ... hold` comes up where the mouse is.
                    if (held != null)
                        held.onDragEnd.Call();
                    held = null;
                    break;
                case "wait":
                    int frames = (int)Math.Round(double.Parse(arg, CultureInfo.InvariantCulture) / UnityPlayer.FrameTime);
                    for (int i = 1; i < frames && !UnityPlayer.QuitRequested; i++)
                        UnityPlayer.Frame();
                    break;
                case "quit":
                    Application.Quit();
                    break;
                default:
                    Console.WriteLine("unknown command: " + parts[0]);
                    break;
            }
        }
    }

    /// <summary>The main menu scene's own object: opens the menu window once the scene has loaded.</summary>
    public class MainMenuOpener : MonoBehaviour
    {
        private void Start()
        {
            if (!UnityPlayer.QuitRequested)
                typeof(XiaWorld.ListFix).Assembly.GetType("Wnd_MainMenu").GetMethod("Show", BindingFlags.Public | BindingFlags.Static).Invoke(null, null);
        }
    }

    /// <summary>A scene's panel holding the map's touch layer under every window; it goes with its scene.</summary>
    public class WorldLayerPanel : MonoBehaviour
    {
        private GObject layer;

        private void Awake()
        {
            layer = (GObject)typeof(XiaWorld.ListFix).Assembly.GetType("XiaWorld.UI_WorldLayer").GetMethod("CreateInstance").Invoke(null, null);
            GRoot.inst.AddChildAt(layer, 0);
        }

        private void OnDestroy()
        {
            layer.Dispose();
        }
    }
}
