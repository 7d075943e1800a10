/*
 * Child trigger collider that forwards its enter and exit events to its parent, letting a
 * MovingPlatform there track riders.
 */
using UnityEngine;

class MovingPlatformTrigger : MonoBehaviour
{
    public void OnCollisionEnter(Collision collision)
    {

    }
    private void OnTriggerEnter(Collider collider)
    {
        transform.parent.SendMessage("OnTriggerEnter", collider);
    }

    private void OnTriggerExit(Collider collider)
    {
        transform.parent.SendMessage("OnTriggerExit", collider);
    }
}
