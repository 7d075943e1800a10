// Stand-in for UnityEngine's Application: level loading, quitting and opening pages (engine replacement; see README).
namespace UnityEngine
{
    public static class Application
    {
        public static string loadedLevelName { get; internal set; } = string.Empty;
        public static void LoadLevel(string name) { EngineHost.pendingLevel = name; }
        public static void Quit() { EngineHost.quit = true; }
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
        public static void ExternalEval(string script) { Debug.Log("ExternalEval: " + script); }
    }
}
