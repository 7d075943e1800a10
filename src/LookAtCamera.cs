/*
 * Each frame, turns the object so its forward points directly away from the main camera.
 */
using UnityEngine;

class LookAtCamera : MonoBehaviour
{
    public void Update()
    {
        transform.LookAt(Camera.main.transform);
        transform.Rotate(0, 180, 0);
    }
}
