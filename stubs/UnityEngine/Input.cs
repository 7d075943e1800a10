// Stand-in for UnityEngine's Input (engine replacement; see README): the state the host fed it.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(),
            up = new HashSet<KeyCode>(), releaseLater = new HashSet<KeyCode>();
        internal static float mouseX, mouseY, scroll;
        internal static Vector3? mousePos;

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

        static KeyCode Button(string name)
        {
            switch (name)
            {
                // Button names map to fixed keys here, not to the project's input settings that
                // Unity reads.
                case "Jump": return KeyCode.Space;
                case "Run": return KeyCode.LeftShift;
                default: throw new System.ArgumentException("Input Button " + name + " is not setup.");
            }
        }

        public static bool GetButton(string name) { return GetKey(Button(name)); }
        public static bool GetButtonDown(string name) { return GetKeyDown(Button(name)); }

        static float Pair(KeyCode plus, KeyCode plus2, KeyCode minus, KeyCode minus2)
        {
            return (GetKey(plus) || GetKey(plus2) ? 1f : 0f) - (GetKey(minus) || GetKey(minus2) ? 1f : 0f);
        }

        public static float GetAxis(string name)
        {
            switch (name)
            {
                // Keyboard axes jump straight to -1, 0 or 1 here; Unity's GetAxis moves toward
                // them gradually by each axis's sensitivity and gravity.
                case "Horizontal": return Pair(KeyCode.D, KeyCode.RightArrow, KeyCode.A, KeyCode.LeftArrow);
                case "Vertical": return Pair(KeyCode.W, KeyCode.UpArrow, KeyCode.S, KeyCode.DownArrow);
                case "Mouse X": return mouseX;
                case "Mouse Y": return mouseY;
                case "Mouse ScrollWheel": return scroll;
                default: throw new System.ArgumentException("Input Axis " + name + " is not setup.");
            }
        }

        public static Vector3 mousePosition
        {
            get { return mousePos ?? new Vector3(Screen.width / 2, Screen.height / 2, 0); }
        }

        internal static void Press(KeyCode key)
        {
            if (held.Add(key)) down.Add(key);
            releaseLater.Remove(key);
        }

        // A key pressed and released between two frames stays held through the next frame.
        internal static void Release(KeyCode key)
        {
            if (down.Contains(key)) releaseLater.Add(key);
            else if (held.Remove(key)) up.Add(key);
        }

        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
            mouseX = mouseY = scroll = 0;
            foreach (KeyCode key in releaseLater)
            {
                held.Remove(key);
                up.Add(key);
            }
            releaseLater.Clear();
        }

        internal static void Reset()
        {
            held.Clear();
            releaseLater.Clear();
            EndFrame();
            mousePos = null;
        }
    }
}
