// Stand-in for the engine's layer settings: the host names the layers (engine replacement; see README).
namespace UnityEngine
{
    public static partial class EngineHost
    {
        // Names layers 8, 9, ... (user layers) in order; the built-in ones stay.
        public static void SetLayerNames(params string[] userLayers)
        {
            LayerMask.ResetNames();
            for (int i = 0; i < userLayers.Length && 8 + i < 32; i++) LayerMask.names[8 + i] = userLayers[i];
        }
    }
}
