/*
 * Each frame, copies another camera's enabled state and field of view onto the Camera on this
 * object, which is looked up once and then cached.
 */
using UnityEngine;

internal class CopyCamera : MonoBehaviour {

    private Camera mCamera;
    public Camera copyCamera;
	public Camera pcamera
	{
        get { 
            if (mCamera == null) {
                mCamera = gameObject.GetComponent<Camera>();
            }
            return mCamera;
        }
	}
	public void Update () {
        pcamera.enabled = copyCamera.enabled;
        pcamera.fov = copyCamera.fov;
	}
}
