// Stand-in for UnityEngine's GUILayout and GUILayoutOption (engine replacement; see README).
namespace UnityEngine
{
    public sealed class GUILayoutOption
    {
    }

    public static class GUILayout
    {
        public static void Label(string text, params GUILayoutOption[] options) { IMGUI.Draw("label", text); }
        public static bool Button(string text, params GUILayoutOption[] options) { return IMGUI.Button(text); }
        public static string TextField(string text, params GUILayoutOption[] options) { return IMGUI.TextField(text, -1); }

        public static string TextField(string text, int maxLength, params GUILayoutOption[] options)
        {
            return IMGUI.TextField(text, maxLength);
        }

        /// <summary>
        /// Layout calls and options do nothing here; in Unity they place and size the controls that
        /// follow.
        /// </summary>
        public static void Space(float pixels) { }
        public static void FlexibleSpace() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
        public static void EndScrollView() { }
        public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
        public static GUILayoutOption MinWidth(float minWidth) { return new GUILayoutOption(); }
    }
}
