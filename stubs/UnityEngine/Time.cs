// Stand-in for UnityEngine's Time: game time and the frame/fixed step lengths (engine replacement; see README).
namespace UnityEngine
{
    public static class Time
    {
        internal static int frame;
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
    }
}
