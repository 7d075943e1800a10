/*
 * Moves the object every frame along its local right and forward axes by the Horizontal and
 * Vertical input, at accel units per second for full input.
 */
using UnityEngine;

class Spaceship:MonoBehaviour{
	public Vector2 moveVelocity;
	public float accel=10;

	public void Update(){

        float hor = Input.GetAxis("Horizontal");
        float vert = Input.GetAxis("Vertical");
        moveVelocity = Vector3.zero;

        if (hor != 0)
        {
            moveVelocity = transform.right * hor;
        }

        if (vert != 0)
        {
            moveVelocity = (transform.right * hor + transform.forward * vert) * Time.deltaTime * accel;
        }

        transform.position += (transform.right * hor + transform.forward * vert) * Time.deltaTime * accel;
	}
}
