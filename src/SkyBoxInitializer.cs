/*
 * Waits until a main camera exists, gives it a Skybox with this material, then disables itself.
 */
using UnityEngine;

internal class SkyBoxInitializer : MonoBehaviour {

    public Material skybox;

    public void Update()
    {
        if (Camera.main != null)
        {
            Camera.main.gameObject.AddComponent<Skybox>().material = skybox;
            enabled = false;
        }
    }
}
