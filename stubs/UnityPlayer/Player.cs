// Stand-in for the Unity player: runs the frames (about 60 a second, or as fast as possible for the
// tests), builds the scenes by name (Scenes/*.cs) and takes the typed commands:
//   click TARGET | type TARGET TEXT | slide TARGET N | show | wait SECONDS | quit
// TARGET is a path as `show` prints it, or its end (a bare name) when exactly one active object has it.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityPlayer
{
    public class Player
    {
        readonly bool fast;
        readonly Stopwatch clock = Stopwatch.StartNew();
        double nextFrameAt;

        Player(bool fast) { this.fast = fast; }

        /// <summary>Starts at the Loading scene with DIR as the phone's data folder.</summary>
        public static Player Start(string dataDir, bool fast)
        {
            Directory.CreateDirectory(dataDir);
            Application.persistentDataPath = Path.GetFullPath(dataDir);
            Engine.Reset();
            Scenes.Register();
            Engine.LoadScene("Loading");
            return new Player(fast);
        }

        /// <summary>Runs frames; the fast clock first lets running web requests finish.</summary>
        public void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                if (fast)
                {
                    // Unlike Unity, which keeps running frames while downloads proceed, the fast
                    // clock holds each frame until every WWW request ends or ten seconds pass.
                    var until = clock.Elapsed.TotalSeconds + 10;
                    while (WWW.InFlight > 0 && clock.Elapsed.TotalSeconds < until) System.Threading.Thread.Sleep(1);
                }
                else
                {
                    var wait = nextFrameAt - clock.Elapsed.TotalSeconds;
                    if (wait > 0) System.Threading.Thread.Sleep(TimeSpan.FromSeconds(wait));
                    nextFrameAt = Math.Max(nextFrameAt, clock.Elapsed.TotalSeconds - 0.1) + Engine.FrameTime;
                }
                Engine.Frame();
            }
        }

        public void Wait(float seconds) => Frames((int)Math.Ceiling(seconds / Engine.FrameTime - 1e-3));

        /// <summary>Runs one typed command; false for quit.</summary>
        public bool Run(string line)
        {
            var parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return true;
            try
            {
                switch (parts[0])
                {
                    case "quit": return false;
                    case "show": Console.Write(Show()); break;
                    case "wait": Wait(float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture)); break;
                    case "click": Click(parts[1] + (parts.Length > 2 ? " " + parts[2] : "")); break;
                    case "type": Target(parts[1]).GetComponent<InputField>().text = parts.Length > 2 ? parts[2] : ""; break;
                    case "slide": Target(parts[1]).GetComponent<Slider>().value = float.Parse(parts[2], System.Globalization.CultureInfo.InvariantCulture); break;
                    default: Console.WriteLine("unknown command: " + parts[0]); break;
                }
            }
            catch (Exception e) when (e is ArgumentException || e is IndexOutOfRangeException || e is FormatException || e is NullReferenceException)
            {
                Console.WriteLine("cannot " + line.Trim() + ": " + e.Message);
            }
            Console.Out.Flush();
            return true;
        }

        /// <summary>A tap: presses an active, interactable Button or flips a Toggle, and calls OnPointerUp there.</summary>
        public void Click(string target)
        {
            var go = Target(target);
            var button = go.GetComponent<Button>();
            var toggle = go.GetComponent<Toggle>();
            if (button != null)
            {
                // Unity ignores a tap on a button that is not interactable; here the tap fails and
                // Run prints the reason.
                if (!button.interactable) throw new ArgumentException("the button is not interactable");
                button.onClick.Invoke();
            }
            else if (toggle != null)
            {
                if (!toggle.interactable) throw new ArgumentException("the toggle is not interactable");
                if (!(toggle.isOn && toggle.group != null && !toggle.group.allowSwitchOff)) toggle.isOn = !toggle.isOn;
            }
            else if (go.GetComponent<IPointerUpHandler>() == null) throw new ArgumentException("nothing to tap there");
            // Unity's input module also sends OnPointerDown and OnPointerClick to the tapped
            // object and passes its EventSystem in the event data; here only OnPointerUp is sent,
            // with a null EventSystem, and buttons and toggles are driven directly.
            foreach (var handler in go.GetComponents<IPointerUpHandler>()) Engine.Guard(() => handler.OnPointerUp(new PointerEventData(null)));
        }

        public GameObject Target(string target)
        {
            var active = Engine.SceneObjects().Where(o => o.activeInHierarchy).ToList();
            var found = active.Where(o => PathOf(o) == target).ToList();
            if (found.Count == 0) found = active.Where(o => PathOf(o).EndsWith("/" + target)).ToList();
            if (found.Count == 1) return found[0];
            throw new ArgumentException(found.Count == 0 ? "no active object " + target : found.Count + " active objects are named " + target);
        }

        public static string PathOf(GameObject go) => go.transform.parent == null ? go.name : PathOf(go.transform.parent.gameObject) + "/" + go.name;

        /// <summary>Every active object that shows something, by path.</summary>
        public string Show()
        {
            var sb = new StringBuilder("--- " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + " ---\n");
            foreach (var root in Engine.SceneRoots().ToList()) Describe(root, sb);
            return sb.ToString();
        }

        static void Describe(GameObject go, StringBuilder sb)
        {
            if (!go.activeSelf) return;
            var parts = go.GetComponents<Component>().Select(DescribeComponent).Where(s => s != null).ToList();
            // A button's own "Text" label is shown on the button's line.
            var label = go.GetComponent<Selectable>() != null ? go.transform.Find("Text") : null;
            if (label != null && label.gameObject.activeSelf && label.childCount == 0 && label.GetComponent<Text>() != null) parts.Add(DescribeComponent(label.GetComponent<Text>()));
            else label = null;
            if (parts.Count > 0) sb.Append(PathOf(go)).Append(": ").Append(string.Join(" ", parts)).Append('\n');
            for (int i = 0; i < go.transform.childCount; i++)
                if (go.transform.GetChild(i) != label) Describe(go.transform.GetChild(i).gameObject, sb);
        }

        static string DescribeComponent(Component c)
        {
            if (c is Behaviour b && !b.enabled && !(c is Selectable)) return null;
            switch (c)
            {
                case Text t: return "\"" + t.text.Replace("\n", "\\n") + "\"";
                case InputField f: return "input \"" + f.text + "\"";
                case Button btn: return btn.interactable ? "button" : "button (disabled)";
                case Toggle tg: return "toggle " + (tg.isOn ? "on" : "off") + (tg.interactable ? "" : " (disabled)");
                case Slider s: return "slider " + s.value + " (" + s.minValue + ".." + s.maxValue + ")";
                case Image img when img.sprite != null:
                    return "image " + img.sprite.name + (img.fillAmount < 1 ? " fill " + img.fillAmount.ToString("0.00") : "")
                        + (img.color.r == 1 && img.color.g == 1 && img.color.b == 1 ? "" : " color " + img.color);
                case AudioSource a: return "audio " + (a.isPlaying ? "playing" : "paused");
                case Animator an when an.GetBool("isHidden") || an.GetBool("IsHidden"): return "hidden";
                case ChipHandler chip: return "chip on " + (chip.transform.parent.name.StartsWith("ChipsContainer") ? chip.transform.parent.parent.parent.name : chip.transform.parent.name);
                default: return null;
            }
        }
    }
}
