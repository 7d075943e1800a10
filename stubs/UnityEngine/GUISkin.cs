// Stand-in for UnityEngine's GUISkin, GUIStyle and FontStyle (engine replacement; see README).
namespace UnityEngine
{
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public class GUIStyle
    {
        public FontStyle fontStyle;
    }

    public class GUISkin
    {
        public GUIStyle box = new GUIStyle();
    }
}
