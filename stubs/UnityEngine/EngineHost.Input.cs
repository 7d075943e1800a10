// Stand-in engine host, input part: how the host feeds keys, mouse and IMGUI clicks/typing (engine replacement; see README).
namespace UnityEngine
{
    public static partial class EngineHost
    {
        public static void PressKey(KeyCode key)
        {
            Input.Press(key);
            if (key < KeyCode.Mouse0) IMGUI.Queue(key, null, null);
        }

        public static void ReleaseKey(KeyCode key) { Input.Release(key); }

        public static void MouseButton(int button, bool down)
        {
            if (down) Input.Press(KeyCode.Mouse0 + button);
            else Input.Release(KeyCode.Mouse0 + button);
        }

        public static void MoveMouse(float dx, float dy)
        {
            Input.mouseX += dx;
            Input.mouseY += dy;
            Vector3 p = Input.mousePosition;
            Input.mousePos = new Vector3(System.Math.Clamp(p.x + dx, 0, Screen.width), System.Math.Clamp(p.y + dy, 0, Screen.height), 0);
        }

        public static void Scroll(float delta) { Input.scroll += delta; }

        public static void QueueClick(string text) { IMGUI.Queue(KeyCode.None, text ?? string.Empty, null); }
        public static void QueueField(string nameOrIndex, string text) { IMGUI.Queue(KeyCode.None, nameOrIndex ?? string.Empty, text ?? string.Empty); }

        public static string GuiText { get { return IMGUI.text; } }

        internal static void ResetInput()
        {
            Input.Reset();
            IMGUI.Reset();
        }
    }
}
