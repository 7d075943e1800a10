// Stand-in for PUN's InputToEvent utility: a click casts a ray through the mouse and sends OnClick to what it hits (see README).
using System;
using UnityEngine;

public class InputToEvent : MonoBehaviour
{
    public static GameObject goPointedAt;
    public static Vector3 inputHitPos;

    void Update()
    {
        Camera cam = Camera.main;
        if (!Input.GetMouseButtonDown(0) || cam == null) return;
        // A ray from the camera through the mouse position, for a 60 degree vertical field of view.
        float tan = (float)Math.Tan(Math.PI / 6), h = Math.Max(Screen.height, 1);
        Vector3 mouse = Input.mousePosition;
        Vector3 local = new Vector3((mouse.x * 2 - Screen.width) / h * tan, (mouse.y * 2 - h) / h * tan, 1);
        RaycastHit hit;
        if (Physics.Raycast(cam.transform.position, cam.transform.TransformDirection(local), out hit))
        {
            goPointedAt = hit.collider.gameObject;
            inputHitPos = hit.point;
            goPointedAt.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        }
        else goPointedAt = null;
    }
}
