/*
 * Turns the parent left and right and this object up and down with the mouse, scaled by the shared
 * sensitivity, with the pitch held between -90 and 90 degrees.
 */
using UnityEngine;

public class MouseLook : MonoBehaviour {

    public static float sensitivityValue = 0.5f;
    public static bool mouseInverted = false;
    public static float skew = 0;

    private const float SPEED = 10f;
    private float mRotationY = 0;

    //-----------------------------------------
    void Update() {
        float delta = SPEED * sensitivityValue;
        transform.parent.Rotate(0, Input.GetAxis("Mouse X") * delta, 0);

        mRotationY += Input.GetAxis("Mouse Y") * delta * (mouseInverted ? -1 : 1);
        mRotationY = Mathf.Clamp(mRotationY, -90, 90);
        transform.localEulerAngles = new Vector3(-mRotationY, 0, skew);
    }
}
