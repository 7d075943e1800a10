/*
 * Lets a weapon hit start the linked RotatingObject's rotation, and swaps this renderer's material
 * between open and closed as that object's state changes.
 */
using UnityEngine;

class RotatingTrigger : MonoBehaviour {

	public RotatingObject rObj;
	public bool isRotating=false;
	public Material openMaterial, closeMaterial;
	/// <summary>
	/// This is sent from WeaponController to tell the rotation visually.
	/// </summary>
	public void OnWeaponTrigger(){
		if(rObj.state==RotatingObject.eState.state_normal){
			rObj.photonView.RPC("RPC_Rotate", PhotonTargets.All);
		}
	}

	public void Update(){
		
		// isRotating makes each material swap happen once per state change rather than every
		// frame.
		if(rObj.state==RotatingObject.eState.state_rotating && !isRotating){
			isRotating=true;
			renderer.sharedMaterial = openMaterial;
		}

		if(rObj.state==RotatingObject.eState.state_normal && isRotating){
			isRotating=false;
			renderer.sharedMaterial = closeMaterial;
		}
	}
}
