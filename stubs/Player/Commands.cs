// Stands in for touching the screen: the Player's typed commands (tap, set, key, wait, notify, screen), and the
// printed screen. The tests drive the game through the same commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static class Commands
    {
        /// <summary>Lets game time pass: fast, holding the clock while a web request is under way (the tests);
        /// the Player sets it to real speed.</summary>
        public static Action<float> Wait = seconds =>
        {
            // Each 0.05 s step first holds for up to 10 s of real time while Loop.Pending is above
            // zero, so game time does not run ahead of a web request; `wait 1` makes 20 steps.
            for (float t = 0; t < seconds; t += 0.05f)
            {
                var until = DateTime.UtcNow.AddSeconds(10);
                while (Loop.Pending > 0 && DateTime.UtcNow < until) System.Threading.Thread.Sleep(1);
                Loop.Step(0.05f);
            }
        };

        /// <summary>Runs one command line; returns what it prints (the screen for `screen`).</summary>
        public static string Run(string line)
        {
            var parts = line.Trim().Split(new[] { ' ' }, 2);
            string arg = parts.Length > 1 ? parts[1].Trim() : "";
            switch (parts[0])
            {
                case "": return "";
                case "tap": return Tap(arg);
                case "set": return Set(arg);
                case "key": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg)); Loop.Step(0.02f); return "";
                case "wait": Wait(float.Parse(arg, CultureInfo.InvariantCulture)); return "";
                case "notify":
                    OneSignal.OpenNotification(arg.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(kv => kv.Split('=', 2))
                        .ToDictionary(kv => kv[0], kv => (object)(kv.Length > 1 ? kv[1] : "")));
                    return "";
                case "screen": return Screen();
                default: return "unknown command: " + parts[0];
            }
        }

        // Component[#n].Member: the n-th active instance (1 by default) of the named component.
        static (Component target, string member) Find(string spec)
        {
            int dot = spec.LastIndexOf('.');
            if (dot < 0) throw new ArgumentException("expected Component[#n].Member");
            string comp = spec.Substring(0, dot), member = spec.Substring(dot + 1);
            int n = 1, hash = comp.IndexOf('#');
            if (hash >= 0) { n = int.Parse(comp.Substring(hash + 1)); comp = comp.Substring(0, hash); }
            // Matches are counted over every object that Active() yields, in its order, so #2
            // picks the second active instance of that type.
            var found = Active().SelectMany(g => g.GetComponents<Component>()).Where(c => c.GetType().Name == comp).ToList();
            if (found.Count < n) throw new ArgumentException("no active " + comp + (n > 1 ? " #" + n : ""));
            return (found[n - 1], member);
        }

        static string Tap(string arg)
        {
            var words = arg.Split(new[] { ' ' }, 2);
            try
            {
                var (target, member) = Find(words[0]);
                // A method whose parameter count fits the typed words is preferred: one parameter
                // when an argument follows the spec, none otherwise; the other parameters get
                // their defaults, or zero or null.
                var m = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(x => x.Name == member).OrderByDescending(x => x.GetParameters().Length == (words.Length > 1 ? 1 : 0)).FirstOrDefault();
                if (m == null) return "no method " + member + " on " + target.GetType().Name;
                var ps = m.GetParameters();
                var args = ps.Select((p, i) => i == 0 && words.Length > 1 ? Convert(words[1], p.ParameterType, target)
                    : p.HasDefaultValue ? p.DefaultValue : p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null).ToArray();
                m.Invoke(target, args);
                return "";
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return "error: " + e.InnerException.Message; }
            catch (ArgumentException e) { return e.Message; }
        }

        static object Convert(string s, Type t, Component target)
        {
            // An object argument, as a button's onClick holds one: the target's field of that name.
            if (typeof(UnityEngine.Object).IsAssignableFrom(t)) return target.GetType().GetField(s, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(target);
            if (t == typeof(bool)) return s == "on" || s == "true";
            if (t.IsEnum) return Enum.Parse(t, s);
            return System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
        }

        static string Set(string arg)
        {
            var words = arg.Split(new[] { ' ' }, 2);
            string value = words.Length > 1 ? words[1] : "";
            try
            {
                var (target, member) = Find(words[0]);
                var f = target.GetType().GetField(member, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (f == null) return "no field " + member + " on " + target.GetType().Name;
                var v = f.GetValue(target);
                if (v is InputField input) input.text = value;
                else if (v is Toggle toggle) toggle.isOn = value == "on" || value == "true";
                else if (v is Text typed) typed.text = value; // the text an input field shows, which the code reads
                else return member + " is not an InputField, a Toggle or a Text";
                return "";
            }
            catch (ArgumentException e) { return e.Message; }
        }

        static IEnumerable<GameObject> Active()
        {
            var canvas = GameObject.FindWithTag("UICanvas");
            var roots = new List<GameObject>();
            if (canvas != null) roots.Add(canvas);
            foreach (var c in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
                if (c.transform.parent == null && !roots.Contains(c.gameObject)) roots.Add(c.gameObject);
            return roots.SelectMany(r => r.GetComponentsInChildren<Transform>()).Select(t => t.gameObject).Distinct();
        }

        /// <summary>The visible screen: each active object with its texts, toggles and input fields, indented.</summary>
        public static string Screen()
        {
            var sb = new StringBuilder();
            var canvas = GameObject.FindWithTag("UICanvas");
            if (canvas != null) Print(canvas.transform, 0, sb);
            return sb.ToString();
        }

        static void Print(Transform t, int depth, StringBuilder sb)
        {
            var g = t.gameObject;
            if (!g.activeInHierarchy) return;
            var parts = new List<string>();
            foreach (var c in g.GetComponents<Component>())
            {
                // A Text inside an InputField is skipped, since the field prints its own text in
                // brackets.
                if (c is Text text && text.enabled && !string.IsNullOrEmpty(text.text) && g.GetComponentInParent<InputField>() == null) parts.Add("\"" + text.text.Replace("\n", "\\n") + "\"");
                else if (c is InputField input) parts.Add("[" + input.text + "]");
                else if (c is Toggle toggle) parts.Add(toggle.isOn ? "(on)" : "(off)");
                else if (c is Button) parts.Add("<button>");
                else if (c is MonoBehaviour mb && c.GetType().Assembly == typeof(GameManager).Assembly && !(c is CustomizeUI) && !(c is LocalizedLabel)) parts.Add(c.GetType().Name);
            }
            int next = depth;
            if (parts.Count > 0)
            {
                sb.Append(new string(' ', depth * 2)).Append(g.name).Append(": ").Append(string.Join(" ", parts)).Append('\n');
                next = depth + 1;
            }
            foreach (Transform child in t) Print(child, next, sb);
        }
    }
}
