using UnityEngine;

class Rotate360 : MonoBehaviour {

	public float speed =1;
	public Vector3 axis=Vector3.up;
	// Update is called once per frame
	public void Update () {
		// speed is degrees per second about axis in local space; speed 90 gives a quarter turn
		// each second.
		transform.Rotate(axis*Time.deltaTime*speed);
	}
}
