// Stand-in for UnityEngine's GUI (immediate-mode GUI; engine replacement; see README): draws as lines of text.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUI
    {
        static readonly GUISkin defaultSkin = new GUISkin();
        static GUISkin currentSkin = defaultSkin;
        public static Color color = Color.white;
        public static bool changed;

        public static GUISkin skin
        {
            get { return currentSkin; }
            set { currentSkin = value ?? defaultSkin; }
        }

        /// <summary>
        /// The rect is ignored here: each control only adds a line of text for the host to read,
        /// where Unity draws it at that position.
        /// </summary>
        public static void Label(Rect position, string text) { IMGUI.Draw("label", text); }
        public static void Box(Rect position, string text) { IMGUI.Draw("box", text); }

        public static void DrawTexture(Rect position, Texture image)
        {
            IMGUI.lines.Add((object)image == null ? "[texture]" : "[texture " + image.name + "]");
        }

        public static void SetNextControlName(string name) { IMGUI.nextName = name; }
        public static void FocusControl(string name) { IMGUI.focused = name ?? string.Empty; }
        public static string GetNameOfFocusedControl() { return IMGUI.focused; }
        /// <summary>
        /// Empty here; in Unity it takes keyboard focus away from the focused window.
        /// </summary>
        public static void UnfocusWindow() { }

        internal static void ResetState()
        {
            currentSkin = defaultSkin;
            color = Color.white;
            changed = false;
        }
    }

    // The IMGUI frame: the host's queued keys, clicks and typed text, and the text drawn.
    internal static class IMGUI
    {
        class Pending
        {
            public KeyCode key;
            public string target, text;
        }

        static readonly List<Pending> queue = new List<Pending>(), active = new List<Pending>();
        internal static readonly List<string> lines = new List<string>();
        internal static string nextName, focused = string.Empty, text = string.Empty;
        static int fieldCount;

        internal static void Queue(KeyCode key, string target, string text)
        {
            queue.Add(new Pending { key = key, target = target, text = text });
        }

        // One pass a frame: either the next queued key is the current event, or the clicks and typed
        // text queued up to the next key apply (so text typed before a key is in its field when the key comes).
        internal static void BeginFrame()
        {
            lines.Clear();
            active.Clear();
            fieldCount = 0;
            nextName = null;
            GUI.ResetState();
            Event.current = new Event(EventType.Repaint, KeyCode.None);
            if (queue.Count > 0 && queue[0].target == null)
            {
                Event.current = new Event(EventType.KeyDown, queue[0].key);
                queue.RemoveAt(0);
                return;
            }
            while (queue.Count > 0 && queue[0].target != null)
            {
                active.Add(queue[0]);
                queue.RemoveAt(0);
            }
        }

        internal static void EndFrame()
        {
            text = string.Join("\n", lines);
            active.Clear();
            Event.current = null;
        }

        internal static void Reset()
        {
            queue.Clear();
            active.Clear();
            lines.Clear();
            nextName = null;
            focused = text = string.Empty;
            GUI.ResetState();
            Event.current = null;
        }

        internal static void Draw(string kind, string text) { lines.Add("[" + kind + "] " + text); }

        static bool Take(string target, bool field, out string text)
        {
            Pending p = active.Find(a => a.target == target && (a.text != null) == field);
            text = p == null ? null : p.text;
            return p != null && active.Remove(p);
        }

        internal static bool Button(string text)
        {
            nextName = null;
            Draw("button", text);
            int n = lines.FindAll(l => l == "[button] " + text).Count;
            return Take(text, false, out _) || Take(text + ":" + n, false, out _);
        }

        internal static string TextField(string text, int maxLength)
        {
            string name = string.IsNullOrEmpty(nextName) ? null : nextName, typed;
            nextName = null;
            text = text ?? string.Empty;
            fieldCount++;
            if ((name != null && Take(name, true, out typed)) || Take(fieldCount.ToString(), true, out typed))
            {
                if (maxLength >= 0 && typed.Length > maxLength) typed = typed.Substring(0, maxLength);
                if (typed != text) GUI.changed = true;
                text = typed;
            }
            Draw("field " + (name ?? fieldCount.ToString()), text);
            return text;
        }
    }
}
