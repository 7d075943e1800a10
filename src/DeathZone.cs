/*
 * Trigger volume that kills any player who enters it. Only the client that owns the player sends
 * the suicide RPC to all clients and posts a buffered chat notice.
 */
using UnityEngine;

class DeathZone : MonoBehaviour
{
    public void OnTriggerEnter(Collider collider)
    {
        if(collider.gameObject.tag == "Player")
        {
            if (collider.gameObject.GetPhotonView().isMine)
            {
                collider.gameObject.GetPhotonView().RPC("RPC_Suicide", PhotonTargets.All);
                MagicChat.SP.SendService(PhotonTargets.AllBuffered, collider.gameObject.GetPhotonView().owner.name + " learning to fly");
            }
        }
    }
}
