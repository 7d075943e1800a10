// Stand-in for the Vignetting image effect (its five settings and enabled; nothing is drawn).
using UnityEngine;

public class Vignetting : MonoBehaviour
{
    public float intensity = 0.375f;
    public float chromaticAberration = 0.2f;
    public float axialAberration = 0.5f;
    public float blur = 0f;
    public float blurSpread = 0.75f;
}
