/*
 * Trigger volume that launches players. For the locally owned player it clears horizontal speed,
 * and optionally all speed, then adds a velocity of length force along forceVector.
 */
using UnityEngine;

class ForceTunnel : MonoBehaviour {

    public bool resetSpeed;
    public float force = 3.0f;
    public Vector3 forceVector = Vector3.up;
    
    public void OnTriggerEnter(Collider collider)
    {
        if(collider.gameObject.tag == "Player")
        {
            PlayerController controller = collider.gameObject.GetComponent<PlayerController>();
            if (controller.isMine)
            {
                if (resetSpeed)
                {
                    controller.fpsWalker.ResetSpeed();
                }
                // Horizontal speed is cleared on every entry, so the tunnel's push replaces
                // sideways momentum instead of adding to it.
                controller.fpsWalker.ResetXZSpeed();
                // Normalizing means only the direction of forceVector matters: with force 3 the
                // added velocity has magnitude 3.
                controller.fpsWalker.AddExternalVelocity(forceVector.normalized * force);
                Debug.Log("Add external velocity in force tunnel!");
            }
        }
        // This is sent to every entering object, player or not, on every client; receivers without
        // an OnForceTunnel method are ignored.
        collider.gameObject.SendMessage("OnForceTunnel", forceVector.normalized * force, SendMessageOptions.DontRequireReceiver);
    }

    public void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawLine(transform.position, transform.position + forceVector.normalized * 10);
    }
}
