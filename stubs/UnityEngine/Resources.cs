// Stand-in for UnityEngine's Resources: Load returns the prefab the host registered under the path (engine replacement; see README).
namespace UnityEngine
{
    public static class Resources
    {
        public static Object Load(string path) { return EngineHost.LoadPrefab(path); }
    }
}
