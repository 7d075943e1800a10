// Stand-in for UnityEngine's Screen: a fixed 1024x768 screen with cursor and full-screen flags (engine replacement; see README).
namespace UnityEngine
{
    public static class Screen
    {
        public static int width = 1024, height = 768;
        public static bool fullScreen, lockCursor, showCursor = true;
    }
}
