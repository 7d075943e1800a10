using UnityEngine;

/// <summary>
/// Loads a scene or URL.
/// </summary>
public class OnClickLoadSomething : MonoBehaviour 
{
    public enum ResourceTypeOption : byte { Scene, Web }
    public ResourceTypeOption ResourceTypeToLoad;

    /// <summary>
    /// Path or URL, depending on ResourceTypeToLoad.
    /// </summary>
    public string ResourceToLoad;
    
    public void OnClick()
    {
        // Scene loads ResourceToLoad as a level name; Web opens it as a URL.
        switch (this.ResourceTypeToLoad)
        {
            case ResourceTypeOption.Scene:
                Application.LoadLevel(this.ResourceToLoad);
                break;
            case ResourceTypeOption.Web:
                Application.OpenURL(this.ResourceToLoad);
                break;
        }
    }
}
