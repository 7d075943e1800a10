/*
 * Switch for a Gate. A weapon hit sends RPC_Open to all clients while the gate is closed or
 * closing. Each frame the switch's material follows whether the gate is opening or open versus
 * closing or closed.
 */
using UnityEngine;

class GateTrigger : MonoBehaviour
{
    public Gate gate;

    public bool isOpen;

    public Material openMaterial;
    public Material closeMaterial;


    public void OnWeaponTrigger()
    {
        if(gate.state == Gate.eState.state_closing || gate.state == Gate.eState.state_closed)
        {
            gate.photonView.RPC("RPC_Open", PhotonTargets.All);
        }
    }

    public void Update()
    {
        if (gate.state == Gate.eState.state_closed || gate.state == Gate.eState.state_closing)
        {
            // isOpen records which material is applied, so sharedMaterial is assigned only when
            // the gate's phase changes.
            if(isOpen)
            {
                isOpen = false;
                renderer.sharedMaterial = closeMaterial;
            }
        }
        if (gate.state == Gate.eState.state_opened || gate.state == Gate.eState.state_opening)
        {
            if (!isOpen)
            {
                isOpen = true;
                renderer.sharedMaterial = openMaterial;
            }
        }
    }
}
