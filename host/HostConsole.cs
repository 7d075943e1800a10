// The host's command runner: one command a line (see README), usable by the program (real time) and by tests (simulated time).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;

/// <summary>
/// Drives the host from text commands. Run splits a script into lines, and Execute strips comments,
/// splits off the command word and quoted arguments, and dispatches. Time moves only through Frame,
/// which advances the engine by a fixed 1/30 s. In RealTime mode it also sleeps to keep that pace,
/// while tests run frames back to back. Input commands go to EngineHost, and widget, send and show
/// commands look up active objects through Find over EngineHost.LiveObjects. Errors come back as
/// text lines, not exceptions. Once Quit is set, Run and Wait stop early.
/// </summary>
public class HostConsole
{
    public const float FrameTime = 1f / 30f;
    const BindingFlags Members = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    public bool RealTime;
    bool quitAsked;
    readonly Stopwatch clock = Stopwatch.StartNew();
    double nextTick;

    public bool Quit { get { return quitAsked || EngineHost.quit; } }

    public void Frame()
    {
        if (RealTime)
        {
            // When the frame is ahead of schedule, it sleeps until the tick. Taking the max of
            // nextTick and now means a late frame schedules from the present and doesn't try to
            // catch up with a burst of frames.
            double now = clock.Elapsed.TotalSeconds;
            if (now < nextTick) Thread.Sleep(TimeSpan.FromSeconds(nextTick - now));
            nextTick = Math.Max(nextTick, now) + FrameTime;
        }
        EngineHost.Frame(FrameTime);
    }

    public void Wait(float seconds)
    {
        // Seconds become whole frames, rounded, with any positive wait taking at least one frame.
        // For example, 0.5 s gives 15 frames, 0.01 s gives 1 frame, and 0 or less gives none.
        int frames = seconds > 0 ? Math.Max(1, (int)Math.Round(seconds / FrameTime)) : 0;
        for (int i = 0; i < frames && !Quit; i++) Frame();
    }

    public string Run(string script)
    {
        StringBuilder sb = new StringBuilder();
        // Lines ending in '\r' still work, because Execute trims each line.
        foreach (string line in script.Split('\n'))
        {
            if (Quit) break;
            string output = Execute(line);
            if (output.Length > 0) sb.AppendLine(output);
        }
        return sb.ToString();
    }

    public string Execute(string line)
    {
        int hash = line.IndexOf('#');
        while (hash > 0 && !char.IsWhiteSpace(line[hash - 1])) hash = line.IndexOf('#', hash + 1);
        if (hash >= 0) line = line.Substring(0, hash);
        line = line.Trim();
        if (line.Length == 0) return string.Empty;
        // The command word is case-insensitive. The rest keeps its case and spacing, because type,
        // field and click read their text from it directly.
        string cmd = line.Split(' ')[0].ToLowerInvariant();
        string rest = line.Substring(cmd.Length).Trim();
        List<string> args = Tokens(rest);
        try
        {
            switch (cmd)
            {
                // Indexing a missing argument throws ArgumentOutOfRangeException, and a bad number
                // or key throws FormatException. Both are caught below and returned as text.
                case "wait": Wait(Num(args[0])); return string.Empty;
                case "screen": return ScreenText();
                case "send": return Send(args[0], args[1], args.Skip(2).ToArray());
                case "type": return Widget<UIInput>(args[0], w => w.text = Tail(rest));
                case "check": return Widget<UICheckbox>(args[0], w => w.isChecked = args[1] == "on" || args[1] == "true" || args[1] == "1");
                case "slide": return Widget<UISlider>(args[0], w => w.sliderValue = Num(args[1]));
                // The key is held down for exactly one frame, and so is the mouse button below.
                case "key": EngineHost.PressKey(Key(args[0])); Frame(); EngineHost.ReleaseKey(Key(args[0])); return string.Empty;
                // Keys joined by '+' are held together. For example, "hold w+shift 2" presses both
                // for 60 frames, then releases both.
                case "hold": return Hold(args[0].Split('+').Select(Key).ToArray(), Num(args[1]));
                case "mouse": EngineHost.MouseButton(Button(args[0]), true); Frame(); EngineHost.MouseButton(Button(args[0]), false); return string.Empty;
                case "look": EngineHost.MoveMouse(Num(args[0]), Num(args[1])); return string.Empty;
                case "scroll": EngineHost.Scroll(Num(args[0])); return string.Empty;
                case "click": EngineHost.QueueClick(Unquote(rest)); return string.Empty;
                case "field": EngineHost.QueueField(args[0], Tail(rest)); return string.Empty;
                case "show": return Show(args[0]);
                case "scene": return SceneText();
                case "quit": quitAsked = true; return string.Empty;
                default: return "unknown command: " + cmd;
            }
        }
        catch (ArgumentOutOfRangeException) { return "missing argument: " + line; }
        catch (FormatException e) { return "bad argument: " + e.Message; }
    }

    /// <summary>
    /// A token is either a double-quoted run, which may contain spaces (the quotes are dropped), or
    /// a run of non-space characters.
    /// </summary>
    static readonly Regex Token = new Regex("\"([^\"]*)\"|(\\S+)");

    static List<string> Tokens(string s) { return Token.Matches(s).Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Value).ToList(); }

    static string Tail(string rest)
    {
        Match first = Token.Match(rest);
        if (!first.Success) throw new ArgumentOutOfRangeException();
        // Returns everything after the first token, unquoted. In `type Name "hello world"` that is
        // hello world. When there is no token at all, it throws, which Execute reports as a
        // missing argument.
        return Unquote(rest.Substring(first.Index + first.Length).Trim());
    }

    static string Unquote(string s) { return s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"' ? s.Substring(1, s.Length - 2) : s; }
    static float Num(string s) { return float.Parse(s, Inv); }

    static KeyCode Key(string s)
    {
        if (s.Length == 1 && char.IsDigit(s[0])) return KeyCode.Alpha0 + (s[0] - '0');
        if (s == "`") return KeyCode.BackQuote;
        // Names are matched case-insensitively. Strings starting with a digit are refused, because
        // Enum.TryParse would also accept a number as a raw KeyCode value. A single digit becomes
        // the top-row key, so "3" gives Alpha3.
        if (!char.IsDigit(s[0]) && Enum.TryParse(s, true, out KeyCode k)) return k;
        throw new FormatException("no key " + s);
    }

    string Hold(KeyCode[] keys, float seconds)
    {
        foreach (KeyCode k in keys) EngineHost.PressKey(k);
        Wait(seconds);
        foreach (KeyCode k in keys) EngineHost.ReleaseKey(k);
        return string.Empty;
    }

    static int Button(string s)
    {
        // Anything other than left, right or middle must be an integer button index, for example
        // "3".
        switch (s.ToLowerInvariant()) { case "left": return 0; case "right": return 1; case "middle": return 2; default: return int.Parse(s, Inv); }
    }

    // The active object by name (a clone also by its prefab's name; NAME:N the N-th of that name), or by path Root/Child.
    public static GameObject Find(string name)
    {
        string[] parts = name.Split('/');
        int colon = parts[0].LastIndexOf(':'), n;
        // The suffix counts only when it is a number. "Enemy:2" means the second active match,
        // while a non-numeric suffix such as "A:b" stays part of the name. Matches come in
        // LiveObjects order and may also be named NAME(Clone).
        if (colon < 0 || !int.TryParse(parts[0].Substring(colon + 1), out n)) n = 1;
        else parts[0] = parts[0].Substring(0, colon);
        GameObject go = EngineHost.LiveObjects.Where(g => g.activeInHierarchy && (g.name == parts[0] || g.name == parts[0] + "(Clone)")).Skip(n - 1).FirstOrDefault();
        for (int i = 1; go != null && i < parts.Length; i++)
        {
            Transform t = go.transform.Find(parts[i]);
            // Each step down the path must also be active, or the whole lookup gives null.
            go = t != null && t.gameObject.activeInHierarchy ? t.gameObject : null;
        }
        return go;
    }

    string Widget<T>(string name, Action<T> set) where T : Component
    {
        GameObject go = Find(name);
        // The component may sit on the object itself or anywhere below it.
        T w = go == null ? null : go.GetComponent<T>() ?? go.GetComponentInChildren<T>();
        if (w == null) return "no active " + typeof(T).Name + " " + name;
        set(w);
        return string.Empty;
    }

    string Send(string name, string method, string[] args)
    {
        GameObject go = Find(name);
        if (go == null) return "no active object " + name;
        bool found = false;
        foreach (MonoBehaviour c in go.GetComponents<MonoBehaviour>())
        {
            MethodInfo m = null;
            // Methods are searched on the component's type and each base type up to MonoBehaviour.
            // The first declared method whose name and parameter count match wins; overloads are
            // not told apart by parameter type.
            for (Type t = c.GetType(); m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(Members).FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length);
            if (m == null) continue;
            found = true;
            ParameterInfo[] ps = m.GetParameters();
            object[] values = new object[args.Length];
            // Each argument is converted to the matching parameter's type by Convert.
            for (int i = 0; i < args.Length; i++) values[i] = Convert(args[i], ps[i].ParameterType);
            try
            {
                // Every component with a match is called, not only the first. A returned
                // IEnumerator is started as a coroutine on that component, and an exception inside
                // the call is logged, not returned.
                if (m.Invoke(c, values) is IEnumerator routine) c.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { UnityEngine.Debug.LogException(e.InnerException ?? e); }
        }
        return found ? string.Empty : name + " has no " + method + " taking " + args.Length + " argument(s)";
    }

    static object Convert(string s, Type type)
    {
        if (type == typeof(string)) return s;
        if (type.IsEnum) return Enum.Parse(type, s, true);
        // For object parameters the text is tried as int, then float, then bool, and kept as a
        // string otherwise. So "3" gives 3, "3.5" gives 3.5f and "true" gives true.
        if (type == typeof(object))
        {
            if (int.TryParse(s, NumberStyles.Integer, Inv, out int i)) return i;
            if (float.TryParse(s, NumberStyles.Float, Inv, out float f)) return f;
            if (bool.TryParse(s, out bool b)) return b;
            return s;
        }
        return System.Convert.ChangeType(s, type, Inv);
    }

    public static string ScreenText()
    {
        StringBuilder sb = new StringBuilder("scene " + Application.loadedLevelName + "\n");
        // Only root objects start the walk. Widgets then descends through children, building paths
        // such as Root/Child/Label.
        foreach (GameObject root in EngineHost.LiveObjects.Where(g => g.transform.parent == null)) Widgets(root.transform, root.name, sb);
        sb.Append("gui:\n").Append(EngineHost.GuiText);
        return sb.ToString().TrimEnd('\n');
    }

    static void Widgets(Transform t, string path, StringBuilder sb)
    {
        GameObject go = t.gameObject;
        // An inactive object hides its whole subtree, children included.
        if (!go.activeInHierarchy) return;
        foreach (Component c in go.GetComponents<Component>())
        {
            if (c is UILabel l) sb.Append("label    ").Append(path).Append(": ").AppendLine(l.text);
            else if (c is UIInput i) sb.Append("input    ").Append(path).Append(": ").AppendLine(i.text);
            else if (c is UICheckbox x) sb.Append("checkbox ").Append(path).Append(": ").AppendLine(x.isChecked ? "on" : "off");
            else if (c is UISlider s) sb.Append("slider   ").Append(path).Append(": ").AppendLine(s.sliderValue.ToString("0.##", Inv));
            else if (c is UIButton b) sb.Append("button   ").Append(path).AppendLine(b.target != null ? " -> " + b.target.name + "." + b.functionName : "");
        }
        foreach (Transform child in t) Widgets(child, path + "/" + child.name, sb);
    }

    public static string Show(string name)
    {
        GameObject go = Find(name);
        if (go == null) return "no active object " + name;
        StringBuilder sb = new StringBuilder();
        sb.AppendFormat(Inv, "{0} tag={1} layer={2} position={3}\n", go.name, go.tag, go.layer, go.transform.position);
        foreach (Component c in go.GetComponents<Component>())
        {
            sb.Append("  ").Append(c.GetType().Name);
            if (c is Behaviour b && !b.enabled) sb.Append(" (disabled)");
            sb.Append('\n');
            // The fields listed are public instance fields only, inherited ones included.
            foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                sb.Append("    ").Append(f.Name).Append(" = ").Append(Format(f.GetValue(c))).Append('\n');
        }
        return sb.ToString().TrimEnd('\n');
    }

    static string Format(object v)
    {
        // Unity objects are checked first, so a destroyed object prints "null" through its bool
        // conversion. Strings are quoted and handled before the IEnumerable case, so they aren't
        // split into characters. Collections show at most their first 10 items.
        if (v is UnityEngine.Object o) return o ? o.name + " (" + o.GetType().Name + ")" : "null";
        if (v == null) return "null";
        if (v is string s) return "\"" + s + "\"";
        if (v is IFormattable fm) return fm.ToString(null, Inv);
        if (v is IEnumerable e) return "[" + string.Join(", ", e.Cast<object>().Take(10).Select(Format)) + "]";
        return v.ToString();
    }

    public static string SceneText()
    {
        StringBuilder sb = new StringBuilder("scene " + Application.loadedLevelName);
        foreach (GameObject go in EngineHost.LiveObjects.Where(g => g.transform.parent == null))
            sb.Append("\n  ").Append(go.name).Append(go.activeSelf ? "" : " (inactive)");
        return sb.ToString();
    }
}
