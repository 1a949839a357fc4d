// Stand-in for the Unity player's window: reads console commands from stdin and prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>A component that `show` prints as one line (null prints nothing).</summary>
    internal interface IShown { string Show(); }
    /// <summary>Input components the console can drive.</summary>
    internal interface ITypable { void Type(string text); }
    internal interface IChoosable { void Choose(int index); }
    internal interface ISlidable { void Slide(float value); }

    public static partial class Player
    {
        static readonly List<Action> _input = new List<Action>();
        /// <summary>The object that the pointer is over (`hover`).</summary>
        static GameObject _hovered;
        /// <summary>Extra console commands that other stand-ins add (goto, where, lua…).</summary>
        public static readonly Dictionary<string, Action<string>> Commands = new Dictionary<string, Action<string>>();

        /// <summary>Runs the game: opens the named scene (or the first of the build order), then one command a line from stdin.</summary>
        public static void Run(string[] args)
        {
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            Console.OutputEncoding = System.Text.Encoding.UTF8;
            LoadSceneNow(args.Length > 0 ? args[0] : _buildOrder[0]);
            Frame();
            string line;
            while (!quitRequested && (line = Console.In.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                Console.WriteLine("> " + line);
                int frames = 1;
                try { frames = Execute(line); }
                catch (Exception ex) { Console.WriteLine("[player] " + ex.Message); }
                for (int i = 0; i < frames && !quitRequested; i++) Frame();
                // The screen is printed after its frame, as a rendered frame comes after Start and Update.
                if (line == "show") Show();
                Console.Out.Flush();
            }
            Quit();
        }

        static int Execute(string line)
        {
            var parts = line.Split(' ', 2);
            string cmd = parts[0], rest = parts.Length > 1 ? parts[1].Trim() : "";
            switch (cmd)
            {
                case "show": return 1;
                case "click":
                {
                    // `click NAME N`: the Nth visible object of that name, in the order `show` prints them
                    int sp = rest.LastIndexOf(' '), n = sp > 0 && int.TryParse(rest.Substring(sp + 1), out var k) ? k : 0;
                    var name = n > 0 ? rest.Substring(0, sp) : rest;
                    _input.Add(() => { var h = Visible(name).Concat(Labelled(name)).Distinct().SelectMany(g => g.components.OfType<IPointerClickHandler>().Take(1)).ElementAtOrDefault(Math.Max(n, 1) - 1); if (h == null) NotFound(rest); else h.OnPointerClick(new PointerEventData(EventSystem.current)); });
                    return 1;
                }
                case "type":
                {
                    var p = rest.Split(' ', 2);
                    _input.Add(() => Drive<ITypable>(p[0], t => t.Type(p.Length > 1 ? p[1] : "")));
                    return 1;
                }
                case "choose":
                {
                    var p = rest.Split(' ');
                    _input.Add(() => Drive<IChoosable>(p[0], t => t.Choose(int.Parse(p[1]))));
                    return 1;
                }
                case "slide":
                {
                    var p = rest.Split(' ');
                    _input.Add(() => Drive<ISlidable>(p[0], t => t.Slide(float.Parse(p[1], CultureInfo.InvariantCulture))));
                    return 1;
                }
                case "hover":
                    _input.Add(() =>
                    {
                        var e = new PointerEventData(EventSystem.current);
                        if (_hovered != null && IsVisible(_hovered)) foreach (var h in _hovered.components.OfType<IPointerExitHandler>().ToList()) h.OnPointerExit(e);
                        _hovered = Visible(rest).FirstOrDefault(g => g.components.OfType<IPointerEnterHandler>().Any());
                        if (_hovered == null) NotFound(rest); else foreach (var h in _hovered.components.OfType<IPointerEnterHandler>().ToList()) h.OnPointerEnter(e);
                    });
                    return 1;
                case "key": Input.Hold(rest, 1); return 2;
                case "hold":
                {
                    var p = rest.Split(' ');
                    int n = Math.Max(1, (int)Math.Round(float.Parse(p[1], CultureInfo.InvariantCulture) / FrameTime));
                    Input.Hold(p[0], n);
                    return n + 1;
                }
                case "wait": return Math.Max(1, (int)Math.Round(float.Parse(rest, CultureInfo.InvariantCulture) / FrameTime));
                case "quit": Application.Quit(); return 1;
                default:
                    if (Commands.TryGetValue(cmd, out var action)) { action(rest); return 1; }
                    Console.WriteLine("[player] unknown command: " + cmd);
                    return 1;
            }
        }

        static void RunInput()
        {
            var list = _input.ToList(); _input.Clear();
            foreach (var a in list)
            {
                try { a(); }
                catch (Exception ex) { Debug.LogException(ex); }
            }
        }

        static void NotFound(string name) => Console.WriteLine($"[player] nothing visible named '{name}'");

        static void Drive<T>(string name, Action<T> act)
        {
            var c = Visible(name).SelectMany(g => g.components.OfType<T>()).FirstOrDefault();
            if (c == null) NotFound(name); else act(c);
        }

        /// <summary>Active in hierarchy, with no CanvasGroup of alpha 0 on it or above it.</summary>
        public static bool IsVisible(GameObject go)
        {
            if (!go.activeInHierarchy) return false;
            for (var t = go.transform; t != null; t = t.parent)
            {
                var g = t.gameObject.GetComponent<CanvasGroup>();
                if (g != null && g.alpha <= 0f) return false;
            }
            return true;
        }

        static IEnumerable<GameObject> Visible(string name) =>
            Roots().SelectMany(r => r.transform.SelfAndDescendants(false)).Select(t => t.gameObject).Where(g => g.name == name && IsVisible(g));

        /// <summary>The visible objects that show the text (`show` prints "text NAME: TEXT"), or the nearest clickable above them: how a
        /// row of a list, a clone of one template, is clicked.</summary>
        static IEnumerable<GameObject> Labelled(string text) =>
            Roots().SelectMany(r => r.transform.SelfAndDescendants(false)).Select(t => t.gameObject)
                .Where(g => IsVisible(g) && g.components.OfType<IShown>().Any(s => s.Show() == $"text {g.name}: {text}"))
                .Select(g => { var t = g.transform; while (t != null && !t.gameObject.components.OfType<IPointerClickHandler>().Any()) t = t.parent; return t?.gameObject; })
                .Where(g => g != null);

        static void Show()
        {
            Console.WriteLine($"--- screen ({activeSceneName}) ---");
            foreach (var root in Roots())
                foreach (var t in root.transform.SelfAndDescendants(false))
                {
                    if (!IsVisible(t.gameObject)) continue;
                    foreach (var s in t.gameObject.components.OfType<IShown>())
                    {
                        if (s is Behaviour b && !b.enabled) continue; // a disabled component draws nothing
                        var text = s.Show();
                        if (!string.IsNullOrEmpty(text)) Console.WriteLine(text);
                    }
                }
            Console.WriteLine("---");
        }
    }
}
