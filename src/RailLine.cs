/*
 * Fading two-point line. SetPoints fills the LineRenderer, and Update lowers the material alpha
 * from 1 to 0 over timeout seconds, then destroys the object.
 */
using UnityEngine;

public class RailLine : MonoBehaviour
{
    private Material mMaterial;
    private Color originalColor;

    public float time;
    public float timeout = 2.0f;

    public Material myMaterial
    {
        get
        {
            if (mMaterial == null)
            {
                // renderer.material gives this renderer its own material instance, so the fade
                // does not touch other objects; OnDestroy destroys that instance.
                mMaterial = renderer.material;    
            }
            return mMaterial;
        }
    }

    public void Awake()
    {
        originalColor = myMaterial.GetColor("_Color");
    }

    public void OnDestroy()
    {
        Destroy(mMaterial);
    }

    public void SetPoints(Vector3 from, Vector3 to)
    {
        LineRenderer lr = GetComponent<LineRenderer>();
        lr.SetVertexCount(2);
        lr.SetPosition(0, from);
        lr.SetPosition(1, to);
    }


    // Update is called once per frame
    void Update()
    {
        time += Time.deltaTime;
        if (time > timeout)
        {
            Destroy(gameObject);
        }
        else
        {
            Color newColor = originalColor;
            // Alpha works out to (timeout - time)/timeout: with timeout 2 and time 0.5 it is 0.75.
            newColor.a = Mathf.Lerp(1.0f, 0.0f, 1.0f - (timeout - time)/timeout);
            myMaterial.SetColor("_Color", newColor);
        }
    }
}
