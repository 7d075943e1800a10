// Stand-in for PUN's InputToEvent utility: a click casts a ray through the mouse and sends OnClick to what it hits (see README).
using UnityEngine;

public class InputToEvent : MonoBehaviour
{
    public static GameObject goPointedAt;
    public static Vector3 inputHitPos;

    void Update()
    {
        Camera cam = Camera.main;
        if (!Input.GetMouseButtonDown(0) || cam == null) return;
        Ray ray = cam.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        if (Physics.Raycast(ray.origin, ray.direction, out hit))
        {
            goPointedAt = hit.collider.gameObject;
            inputHitPos = hit.point;
            goPointedAt.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        }
        else goPointedAt = null;
    }
}
