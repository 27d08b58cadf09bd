// The host's typed commands on the UI (the Launcher's stdin and the tests share them): show the
// active UI as text, and act on it the way a player's touches would. PATH is relative to root
// (the UIRoot canvas). Each action returns null when done, or a line starting with "error:".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine.StandIn
{
    public static class UICommands
    {
        sealed class Pointer
        {
            public Vector2 Position, PressPosition;
            public bool Dragging;
        }

        static readonly Dictionary<GameObject, Pointer> s_pointers = new Dictionary<GameObject, Pointer>(ReferenceEqualityComparer.Instance);

        internal static void Reset() => s_pointers.Clear();

        /// <summary>
        /// One line per object active under root: its path (name#k for the k-th active child of a
        /// name), then its text ("..."), [button], [toggle on|off], [input "..."] and
        /// [dropdown N "caption": "a" | "b"]; disabled controls say so.
        /// </summary>
        public static string Show(Transform root)
        {
            if (root == null) return "error: no UI root";
            var sb = new StringBuilder();
            void Walk(Transform t, string path)
            {
                var seen = new Dictionary<string, int>();
                for (int i = 0; i < t.childCount; i++)
                {
                    var child = t.GetChild(i);
                    if (!child.gameObject.activeSelf) continue;
                    int k = seen[child.name] = seen.GetValueOrDefault(child.name) + 1;
                    string name = k > 1 ? child.name + "#" + k : child.name;
                    string p = path.Length == 0 ? name : path + "/" + name;
                    sb.Append(p).Append(Describe(child.gameObject)).Append('\n');
                    Walk(child, p);
                }
            }
            if (root.gameObject.activeInHierarchy) Walk(root, "");
            return sb.ToString();
        }

        static string Describe(GameObject go)
        {
            var sb = new StringBuilder();
            string Off(Selectable s) => s.interactable && s.enabled ? "" : " disabled";
            var text = go.GetComponent<Text>();
            if (text != null && text.enabled) sb.Append(' ').Append(Quote(text.text));
            var button = go.GetComponent<Button>();
            if (button != null) sb.Append(" [button").Append(Off(button)).Append(']');
            var toggle = go.GetComponent<Toggle>();
            if (toggle != null) sb.Append(" [toggle ").Append(toggle.isOn ? "on" : "off").Append(Off(toggle)).Append(']');
            var input = go.GetComponent<InputField>();
            if (input != null) sb.Append(" [input ").Append(Quote(input.text)).Append(Off(input)).Append(']');
            var drop = go.GetComponent<Dropdown>();
            if (drop != null)
                sb.Append(" [dropdown ").Append(drop.value).Append(' ').Append(Quote(drop.captionText != null ? drop.captionText.text : ""))
                  .Append(": ").Append(string.Join(" | ", drop.options.Select(o => Quote(o.text)))).Append(Off(drop)).Append(']');
            return sb.ToString();
        }

        static string Quote(string s) => "\"" + (s ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n") + "\"";

        /// <summary>Invokes the Button's onClick if the object is active and the button interactable.</summary>
        public static string Click(Transform root, string path) =>
            Act<Button>(root, path, b => b.onClick.Invoke());

        /// <summary>Sets the InputField's text (onValueChange if it changed), then raises onEndEdit.</summary>
        public static string Type(Transform root, string path, string text) =>
            Act<InputField>(root, path, f => { f.text = text; f.onEndEdit.Invoke(f.text); });

        /// <summary>Flips the Toggle (which raises onValueChanged).</summary>
        public static string Toggle(Transform root, string path) =>
            Act<Toggle>(root, path, t => t.isOn = !t.isOn);

        /// <summary>Chooses option n of the Dropdown (which raises onValueChanged if it changed).</summary>
        public static string Select(Transform root, string path, int n) =>
            Act<Dropdown>(root, path, d =>
            {
                if (n < 0 || n >= d.options.Count) throw new ArgumentException("no option " + n + " (there are " + d.options.Count + ")");
                d.value = n;
            });

        /// <summary>Pointer down on the object, at the centre of the screen.</summary>
        public static string Press(Transform root, string path) =>
            Act<GameObject>(root, path, go =>
            {
                var p = new Pointer { Position = new Vector2(Screen.width / 2f, Screen.height / 2f) };
                p.PressPosition = p.Position;
                s_pointers[go] = p;
                Raise<IPointerDownHandler>(go, p, Vector2.zero, (h, e) => h.OnPointerDown(e));
            });

        /// <summary>Moves the pointer by (dx, dy) screen pixels: begin-drag on the first move, then drag.</summary>
        public static string Drag(Transform root, string path, float dx, float dy) =>
            Act<GameObject>(root, path, go =>
            {
                if (!s_pointers.TryGetValue(go, out var p)) throw new InvalidOperationException("not pressed; press it first");
                if (!p.Dragging)
                {
                    p.Dragging = true;
                    Raise<IBeginDragHandler>(go, p, Vector2.zero, (h, e) => h.OnBeginDrag(e));
                }
                var delta = new Vector2(dx, dy);
                p.Position += delta;
                Raise<IDragHandler>(go, p, delta, (h, e) => h.OnDrag(e));
            });

        /// <summary>Ends a drag if there was one, then pointer up; a press without a drag is also a click.</summary>
        public static string Release(Transform root, string path) =>
            Act<GameObject>(root, path, go =>
            {
                if (!s_pointers.Remove(go, out var p)) throw new InvalidOperationException("not pressed; press it first");
                if (p.Dragging) Raise<IEndDragHandler>(go, p, Vector2.zero, (h, e) => h.OnEndDrag(e));
                Raise<IPointerUpHandler>(go, p, Vector2.zero, (h, e) => h.OnPointerUp(e));
                if (!p.Dragging) Raise<IPointerClickHandler>(go, p, Vector2.zero, (h, e) => h.OnPointerClick(e));
            });

        static void Raise<T>(GameObject go, Pointer p, Vector2 delta, Action<T, PointerEventData> call)
        {
            var data = new PointerEventData(null) { position = p.Position, pressPosition = p.PressPosition, delta = delta };
            foreach (var h in go.GetComponents<T>())
                if (!(h is Behaviour b) || b.enabled) call(h, data);
        }

        /// <summary>
        /// Transform.Find, except that a name picks the first active child of that name (as show
        /// lists them) and name#k the k-th: the rows cloned from one template share its name.
        /// </summary>
        static Transform Find(Transform t, string path)
        {
            foreach (var part in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
            {
                int hash = part.LastIndexOf('#'), k = 1;
                string name = hash > 0 && int.TryParse(part.Substring(hash + 1), out k) ? part.Substring(0, hash) : part;
                Transform next = null, first = null;
                for (int i = 0; i < t.childCount && next == null; i++)
                {
                    var c = t.GetChild(i);
                    if (c.name != name) continue;
                    first ??= c;
                    if (c.gameObject.activeSelf && --k == 0) next = c;
                }
                t = next ?? (part == name ? first : null);
                if (t == null) return null;
            }
            return t;
        }

        /// <summary>Finds the object, checks it can be acted on, runs the action; an exception becomes an error line (and is logged).</summary>
        static string Act<T>(Transform root, string path, Action<T> action) where T : class
        {
            if (root == null) return "error: no UI root";
            var t = Find(root, path ?? "");
            if (t == null || string.IsNullOrEmpty(path)) return "error: no object " + path + " under " + root.name;
            if (!t.gameObject.activeInHierarchy) return "error: " + path + " is not active";
            T target = typeof(T) == typeof(GameObject) ? t.gameObject as T : t.GetComponent<T>();
            if (target == null) return "error: " + path + " has no " + typeof(T).Name;
            if (target is Selectable s && (!s.interactable || !s.enabled)) return "error: " + path + " is not interactable";
            try
            {
                action(target);
                return null;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return "error: " + path + ": " + e.Message;
            }
        }

        /// <summary>
        /// Runs one command line: show, click PATH, type PATH TEXT, toggle PATH, select PATH N, scan TEXT,
        /// press PATH, drag PATH DX DY, release PATH, wait SECONDS, quit. Returns the
        /// text to print (null if none); waitSeconds is what `wait` asks the caller to run frames for.
        /// </summary>
        public static string Execute(Transform root, string line, out float waitSeconds)
        {
            waitSeconds = 0;
            var words = (line ?? "").Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return null;
            string arg = words.Length > 1 ? words[1] : null;
            string rest = words.Length > 2 ? words[2] : null;
            var inv = CultureInfo.InvariantCulture;
            switch (words[0])
            {
                case "show": return Show(root);
                case "click" when arg != null: return Click(root, arg);
                case "type" when arg != null: return Type(root, arg, rest ?? "");
                case "toggle" when arg != null: return Toggle(root, arg);
                case "select" when int.TryParse(rest, out int n): return Select(root, arg, n);
                case "press" when arg != null: return Press(root, arg);
                case "release" when arg != null: return Release(root, arg);
                case "scan" when arg != null:
                    AndroidDevice.BeforeCamera = rest == null ? arg : arg + " " + rest;
                    return null;
                case "drag" when rest != null:
                    var d = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    if (d.Length == 2 && float.TryParse(d[0], NumberStyles.Float, inv, out float dx) && float.TryParse(d[1], NumberStyles.Float, inv, out float dy))
                        return Drag(root, arg, dx, dy);
                    break;
                case "wait" when float.TryParse(arg, NumberStyles.Float, inv, out float seconds) && seconds >= 0:
                    waitSeconds = seconds;
                    return null;
                case "quit":
                    Application.Quit();
                    return null;
            }
            return "error: cannot read '" + line.Trim() + "'; commands: show, click PATH, type PATH TEXT, toggle PATH, select PATH N, scan TEXT, press PATH, drag PATH DX DY, release PATH, wait SECONDS, quit";
        }
    }
}
