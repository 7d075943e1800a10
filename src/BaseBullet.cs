/*
 * Networked projectile base. The owning client counts down lifeTime and removes the object over
 * the network, while other clients ease each frame toward the position and rotation last streamed
 * by the owner.
 */
using UnityEngine;

public class BaseBullet : Photon.MonoBehaviour
{
	public BaseWeapon ownerWeapon;

	public float lifeTime = 5.0f;

	private Vector3 correctPos = Vector3.zero;
	private Quaternion correctRot = Quaternion.identity;

	public virtual void Awake()
	{
		// Starting the targets at the spawn pose keeps remote copies from drifting toward the
		// origin before the first stream update.
		correctPos = transform.position;
		correctRot = transform.rotation;
	}

	public virtual void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		if (stream.isWriting)
		{
			stream.SendNext(transform.position);
			stream.SendNext(transform.rotation);
		}else{
			// Reads must follow the write order: position, then rotation.
			correctPos = (Vector3)stream.ReceiveNext();
			correctRot = (Quaternion)stream.ReceiveNext();
		}
	}

	public virtual void OnLifeTimeEnd()
	{
		if (photonView.isMine) PhotonNetwork.Destroy(gameObject);
	}

	public virtual void Update()
	{
		if (lifeTime > 0 && photonView.isMine){
			lifeTime -= Time.deltaTime;
			if (lifeTime <= 0) OnLifeTimeEnd();
		}

		if (!(photonView.isMine)){
			transform.position = Vector3.Lerp(
				transform.position,
				correctPos,
				Time.deltaTime * 5
			);

			transform.rotation = Quaternion.Lerp(
				transform.rotation,
				correctRot,
				Time.deltaTime * 5
			);
		}
	}

	public virtual void OnTriggerEnter(Collider otherCollider)
	{
		return;
	}
}
