// The start: does the Unity player's part (scene objects, frame loop, taps, a text screen) and reads commands from standard input.
using System;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player
{
    public static class Program
    {
        /// <summary>
        /// App sets targetFrameRate 30, so each frame steps 1/30 s of game time.
        /// </summary>
        public const float FRAME_TIME = 1f / 30f;

        public static void Main()
        {
            Boot();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (!Execute(line, Console.Out))
                {
                    return;
                }
            }
            Execute("quit", Console.Out);
        }

        /// <summary>
        /// Creates the scene objects the game finds by name, then adds App, whose Awake starts the game.
        /// </summary>
        public static App Boot()
        {
            GameObject app = new GameObject("App");
            GameObject canvas = new GameObject("Canvas2D");
            canvas.AddComponent<RectTransform>();
            canvas.transform.SetParent(app.transform);
            GameObject uiCamera = new GameObject("UICamera");
            uiCamera.AddComponent<Camera>();
            uiCamera.transform.SetParent(canvas.transform);
            GameObject core = new GameObject("Core");
            new GameObject("MapRoot").transform.SetParent(core.transform);
            return app.AddComponent<App>();
        }

        /// <summary>
        /// Runs one command line; false once the player has quit.
        /// </summary>
        public static bool Execute(string line, TextWriter output)
        {
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#"))
            {
                return true;
            }
            switch (words[0])
            {
                case "wait":
                    Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
                    break;
                case "tap":
                    Send(words[1], output, ExecuteEvents.pointerDownHandler, ExecuteEvents.pointerUpHandler, ExecuteEvents.pointerClickHandler);
                    Wait(FRAME_TIME);
                    break;
                case "drag":
                    mDragDelta = float.Parse(words[2], CultureInfo.InvariantCulture);
                    Send(words[1], output, ExecuteEvents.beginDragHandler, ExecuteEvents.dragHandler, ExecuteEvents.endDragHandler);
                    Wait(FRAME_TIME);
                    break;
                case "screen":
                    PrintScreen(output);
                    break;
                case "pause":
                case "resume":
                    EngineLoop.SendApplicationPause(words[0] == "pause");
                    Wait(FRAME_TIME);
                    break;
                case "quit":
                    EngineLoop.SendApplicationQuit();
                    return false;
                default:
                    output.WriteLine("unknown command: " + words[0]);
                    break;
            }
            return !EngineLoop.quitRequested;
        }

        /// <summary>
        /// Steps whole frames until that much game time has passed.
        /// </summary>
        public static void Wait(float seconds)
        {
            for (int frames = Mathf.RoundToInt(seconds / FRAME_TIME); frames > 0; frames--)
            {
                EngineLoop.Step(FRAME_TIME);
            }
        }

        private static float mDragDelta;

        /// <summary>
        /// Delivers the events in turn as Unity's event system does: each to the first object up the
        /// parents of the active object at that path that handles it.
        /// </summary>
        private static void Send<T1, T2, T3>(string path, TextWriter output, ExecuteEvents.EventFunction<T1> first,
            ExecuteEvents.EventFunction<T2> second, ExecuteEvents.EventFunction<T3> third)
            where T1 : IEventSystemHandler where T2 : IEventSystemHandler where T3 : IEventSystemHandler
        {
            GameObject target = GameObject.Find(path);
            if (target == null)
            {
                output.WriteLine("no active object: " + path);
                return;
            }
            PointerEventData data = new PointerEventData(null);
            data.position = target.transform.position;
            data.pointerPress = target;
            ExecuteEvents.ExecuteHierarchy(target, data, first);
            data.delta = new Vector2(mDragDelta, 0);
            ExecuteEvents.ExecuteHierarchy(target, data, second);
            ExecuteEvents.ExecuteHierarchy(target, data, third);
        }

        /// <summary>
        /// Prints every active object by its path, with its text, sprite and slider value where it has one.
        /// </summary>
        public static void PrintScreen(TextWriter output)
        {
            foreach (GameObject root in EngineLoop.GetRootObjects())
            {
                Print(root.transform, root.name, output);
            }
        }

        private static void Print(Transform node, string path, TextWriter output)
        {
            if (!node.gameObject.activeSelf)
            {
                return;
            }
            StringBuilder line = new StringBuilder(path);
            Text text = node.GetComponent<Text>();
            if (text != null)
            {
                line.Append(" text=\"").Append(text.text).Append('"');
            }
            Image image = node.GetComponent<Image>();
            if (image != null && image.sprite != null)
            {
                line.Append(" sprite=").Append(image.sprite.name);
            }
            Slider slider = node.GetComponent<Slider>();
            if (slider != null)
            {
                line.Append(" value=").Append(slider.value.ToString("0.00", CultureInfo.InvariantCulture));
            }
            output.WriteLine(line);
            for (int i = 0; i < node.childCount; i++)
            {
                Transform child = node.GetChild(i);
                Print(child, path + "/" + child.name, output);
            }
        }
    }
}
