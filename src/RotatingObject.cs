using UnityEngine;

/// <summary>
/// Owner-driven full turn: RPC_Rotate starts a spin lasting time seconds, and pose and state are
/// streamed to others.
/// </summary>
class RotatingObject:Photon.MonoBehaviour{
	/// <summary>
	/// Tells what state we are in.
	/// </summary>
	public enum eState{
		state_normal=0,
		state_rotating=1
	}


	float mTime=0;
	public eState state=eState.state_normal;
	/// <summary>
	/// How much time will we spend in a rotating state.
	/// </summary>
	public float time=2;

	/// <summary>
	/// The rotating axis.
	/// </summary>
	public Vector3 rotatingAxis=new Vector3(1,0,0);

	Vector3 correctPos = Vector3.zero;
	Quaternion correctRot = Quaternion.identity;

	public void Update(){
		// We apply any rotation and position we get from other players.
		if(!photonView.isMine){
			// Update any of the network position values
			transform.position = Vector3.Lerp(transform.position, correctPos, Time.deltaTime * 5);
			transform.rotation = Quaternion.Lerp(transform.rotation, correctRot, Time.deltaTime * 5);
		}
	}

	public void FixedUpdate(){
		// Rotating only for owner
		if(photonView.isMine && state==eState.state_rotating){
			// Increase timer
			mTime+=Time.deltaTime;

			// If timer lower than rotating time
			if(mTime<time){
				// mTime/time maps 0..1 to 0..360 degrees; with time 2 and mTime 0.5 that is 90
				// degrees, scaled by each axis component.
				float lerpedAngle = Mathf.Lerp(0f, 360f, mTime/time);
				// Set rotation
				transform.eulerAngles = new Vector3(rotatingAxis.x*lerpedAngle, rotatingAxis.y*lerpedAngle, rotatingAxis.z*lerpedAngle);
			}else{
				// We are done rotating so let make sure we are rotated correctly and set the state back to normal.
				transform.eulerAngles = Vector3.zero;
				// Going back to normal lets RPC_Rotate start another turn.
				state = eState.state_normal;
			}
		}
	}

	public virtual void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		if (stream.isWriting)
		{
			// Send data to other player
			stream.SendNext(transform.position);
			stream.SendNext(transform.rotation);
			// Reads below must keep this order: position, rotation, state.
			stream.SendNext(state);
		}else{
			// Get data from other player
			correctPos = (Vector3)stream.ReceiveNext();
			correctRot = (Quaternion)stream.ReceiveNext();
			// Non-owners take the state from the stream; RotatingTrigger reads it to pick its
			// material.
			state = (eState)stream.ReceiveNext();
		}
	}

	/// <summary>
	/// This is sent either from a weapon inside the level or from the WeaponController to trigger the rotation.
	/// </summary>
	[RPC]
	public void RPC_Rotate(){
		// Only owner can say what rotate this work. All players just play back what the owner says.
		if(photonView.isMine){
			// If we are not rotating, we rotate
			if(state==eState.state_normal){
				// Reset so each turn starts from 0 degrees.
				state = eState.state_rotating;
				mTime=0;
			}
		}
	}

}
