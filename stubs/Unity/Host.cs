// The engine stand-in's host: the user's keyboard, mouse and screen as lines of text. Not part of
// Unity; it takes the start's commands (see README.md) and runs the frame loop.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Video;

namespace UnityEngine
{
    public static class Host
    {
        /// <summary>
        /// Runs frames until quit or the end of input, handling one line a frame; "wait S" holds the
        /// next line back for S seconds. With no step, frames run in real time at about 30 a second;
        /// with one, they run back to back, each that many seconds of engine time.
        /// </summary>
        public static void Run(TextReader input, float? step = null)
        {
            BlockingCollection<string> lines = new BlockingCollection<string>();
            Thread reader = new Thread(() =>
            {
                for (string line; (line = input.ReadLine()) != null;) lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true };
            reader.Start();
            System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
            double last = 0, waitUntil = 0;
            while (!Engine.Quitting)
            {
                string line = null;
                if (Engine.time >= waitUntil && !lines.TryTake(out line, step.HasValue ? -1 : 0) && lines.IsCompleted) return;
                if (line != null && line.StartsWith("wait ") && double.TryParse(line.Substring(5), NumberStyles.Float, CultureInfo.InvariantCulture, out double seconds))
                {
                    waitUntil = Engine.time + seconds;
                    line = null;
                }
                double now = clock.Elapsed.TotalSeconds;
                bool show = line != null && line.Trim().Split(' ')[0] == "show";
                Engine.Frame(step ?? (float)(now - last), line == null || show ? null : () => Execute(line));
                if (show) Execute(line);
                last = now;
                if (!step.HasValue) Thread.Sleep(Math.Max(0, (int)((last + 1.0 / 30 - clock.Elapsed.TotalSeconds) * 1000)));
            }
        }

        /// <summary>
        /// One command of the start, inside the current frame.
        /// </summary>
        public static void Execute(string line)
        {
            string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            string command = words.Length > 0 ? words[0] : "";
            string path = words.Length > 1 ? words[1] : null;
            string rest = words.Length > 2 ? words[2] : "";
            switch (command)
            {
                case "press":
                case "down":
                case "up":
                    if (!Enum.TryParse(path, out KeyCode key)) Console.WriteLine("No such key: " + path);
                    else if (command == "press") Input.Press(key);
                    else if (command == "down") Input.KeyDown(key);
                    else Input.KeyUp(key);
                    break;
                case "click":
                    Click(path, rest == "" ? 1 : int.Parse(rest));
                    break;
                case "type":
                    TMP_InputField field = Shown<TMP_InputField>(path);
                    if (field == null) break;
                    field.text = rest;
                    field.onEndEdit.Invoke(rest);
                    break;
                case "slide":
                    Slider slider = Shown<Slider>(path);
                    if (slider != null) slider.value = float.Parse(rest, CultureInfo.InvariantCulture);
                    break;
                case "choose":
                    TMP_Dropdown dropdown = Shown<TMP_Dropdown>(path);
                    if (dropdown != null) dropdown.value = int.Parse(rest);
                    break;
                case "pick":
                    SimpleFileBrowser.FileBrowser.Answer(line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries).Skip(1).ToArray());
                    break;
                case "show":
                    Console.Write(Show(path));
                    break;
                case "quit":
                    Application.Quit();
                    break;
                case "":
                    break;
                default:
                    Console.WriteLine("Unknown command: " + line);
                    break;
            }
        }

        /// <summary>
        /// A Button's onClick, else a pointer click on the nearest handler from the object upwards.
        /// </summary>
        static void Click(string path, int count)
        {
            GameObject target = Shown<Transform>(path)?.gameObject;
            for (GameObject go = target; go != null; go = go.transform.parent?.gameObject)
            {
                Button button = go.GetComponent<Button>();
                if (button != null)
                {
                    if (button.interactable) button.onClick.Invoke();
                    else Console.WriteLine("Not interactable: " + path);
                    return;
                }
                IPointerClickHandler handler = go.GetComponent<IPointerClickHandler>();
                if (handler != null)
                {
                    handler.OnPointerClick(new PointerEventData { clickCount = count });
                    return;
                }
            }
        }

        static T Shown<T>(string path) where T : Component
        {
            GameObject go = Find(path);
            T component = go?.GetComponent<T>();
            if (component == null) Console.WriteLine(go == null ? "No such object: " + path : "Nothing to do there: " + path);
            else if (!go.activeInHierarchy) Console.WriteLine("Not shown: " + path);
            else return component;
            return null;
        }

        /// <summary>
        /// The root objects of the loaded scenes in load order, then those kept across loads.
        /// </summary>
        static System.Collections.Generic.IEnumerable<GameObject> Roots() => Engine.scenes.Where(s => s.loaded).Append(Engine.kept).SelectMany(s => s.roots);

        /// <summary>
        /// Object names from a root, split by '/'; a number picks a child by its index.
        /// </summary>
        public static GameObject Find(string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            string[] names = path.Split('/');
            GameObject go = Roots().FirstOrDefault(r => r.name == names[0]);
            foreach (string name in names.Skip(1))
            {
                if (go == null) return null;
                Transform t = go.transform;
                go = (int.TryParse(name, out int i) ? (i >= 0 && i < t.childCount ? t.GetChild(i) : null) : t.children.FirstOrDefault(c => c.name == name))?.gameObject;
            }
            return go;
        }

        /// <summary>
        /// The active objects under the path, or all, indented, with what the screen shows of them.
        /// </summary>
        public static string Show(string path = null)
        {
            StringBuilder text = new StringBuilder();
            if (path == null)
            {
                foreach (GameObject root in Roots()) Show(root, "", text);
            }
            else if (Find(path) is not GameObject go) text.AppendLine("No such object: " + path);
            else if (!go.activeInHierarchy) text.AppendLine("Not shown: " + path);
            else Show(go, "", text);
            return text.ToString();
        }

        static void Show(GameObject go, string indent, StringBuilder text)
        {
            if (!go.activeSelf) return;
            text.Append(indent + (go.transform.parent == null ? "" : go.transform.GetSiblingIndex() + " ") + go.name);
            foreach (Component c in go.components)
            {
                text.Append(c switch
                {
                    TextMeshProUGUI t => " \"" + t.text + "\"",
                    TMP_InputField f => " [" + f.text + "]",
                    Slider s => " <" + s.value.ToString(CultureInfo.InvariantCulture) + ">",
                    TMP_Dropdown d => " {" + (d.options.Count > d.value ? d.options[d.value] : "") + "}",
                    Button b when !b.interactable => " (not interactable)",
                    VideoPlayer v => " video " + v.url + " volume " + v.volume.ToString(CultureInfo.InvariantCulture) + (v.isPlaying ? " playing" : v.isPaused ? " paused" : " stopped"),
                    AudioSource a => " audio volume " + a.volume.ToString(CultureInfo.InvariantCulture) + (a.isPlaying ? " playing" : " stopped"),
                    _ => ""
                });
            }
            text.AppendLine();
            foreach (Transform child in go.transform.children) Show(child.gameObject, indent + "  ", text);
        }
    }
}
