// Stand-in for UnityEngine's Event and EventType (engine replacement; see README).
using System;

namespace UnityEngine
{
    public enum EventType
    {
        KeyDown = 4, KeyUp = 5, Repaint = 7, Used = 12,
        keyDown = KeyDown, keyUp = KeyUp
    }

    public class Event
    {
        public static Event current;
        public EventType type;
        public KeyCode keyCode;
        public char character;

        /// <summary>
        /// One event holds both the key code and the character here; Unity sends a separate
        /// character event.
        /// </summary>
        internal Event(EventType type, KeyCode key)
        {
            this.type = type;
            keyCode = key;
            character = CharOf(key);
        }

        static char CharOf(KeyCode key)
        {
            if (key == KeyCode.Return || key == KeyCode.KeypadEnter) return '\n';
            if (key == KeyCode.Tab || key == KeyCode.Space || key == KeyCode.BackQuote
                || key >= KeyCode.Alpha0 && key <= KeyCode.Alpha9 || key >= KeyCode.A && key <= KeyCode.Z)
                return (char)key;
            return '\0';
        }

        public void Use() { type = EventType.Used; }

        // Unity's key strings: modifiers (&^%#) first, then a letter, a digit or a key name ("return", "[enter]", "`").
        public static Event KeyboardEvent(string key)
        {
            // Modifier prefixes are dropped here, so "^a" gives the same event as "a"; Unity sets
            // the matching modifier flags.
            string name = key.Length > 1 ? key.TrimStart('&', '^', '%', '#') : key;
            KeyCode code;
            switch (name.ToLowerInvariant())
            {
                case "[enter]": code = KeyCode.KeypadEnter; break;
                case "`": code = KeyCode.BackQuote; break;
                case " ": code = KeyCode.Space; break;
                case "up": case "down": case "left": case "right":
                    code = (KeyCode)Enum.Parse(typeof(KeyCode), name + "Arrow", true); break;
                default:
                    if (name.Length == 1 && char.IsDigit(name[0])) code = KeyCode.Alpha0 + (name[0] - '0');
                    else if (!Enum.TryParse(name, true, out code)) code = KeyCode.None;
                    break;
            }
            return new Event(EventType.KeyDown, code);
        }

        public override bool Equals(object obj)
        {
            Event other = obj as Event;
            return (object)other != null && other.type == type && other.keyCode == keyCode;
        }

        public override int GetHashCode() { return (int)type * 1000 + (int)keyCode; }

        public static bool operator ==(Event a, Event b) { return (object)a == null ? (object)b == null : a.Equals(b); }
        public static bool operator !=(Event a, Event b) { return !(a == b); }
    }
}
