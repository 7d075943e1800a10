using UnityEngine;


/// <summary>
/// A simple "Project Persistency" component. Allows to keep the GameObject (it was put into) alive when a new level is loaded.
/// </summary>
public class TestDontDestroyOnLoad : MonoBehaviour
{

    /// <summary>
    /// Call DontDestroyOnLoad for this. Simple component to keep alive the GameObject this is on.
    /// </summary>
    void Awake()
    {
        // Keeps this GameObject alive when a new level is loaded.
        DontDestroyOnLoad(this.gameObject);
    }
}
