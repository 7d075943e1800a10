/*
 * Straight-flying bullet. The owner moves it each physics step, and on its first solid contact it
 * damages players inside damageRadius, sends OnWeaponTrigger to everything else in range and
 * broadcasts RPC_Explode.
 */
using UnityEngine;

class ExplodeBullet : BaseBullet
{
	public bool hitted = false;
	public Vector3 direction;
	public float explodeForce = 3.0f;
	public float damageRadius = 3;
	public float speed = 80;
	public override void Update()
	{
		base.Update();
	}

	public void FixedUpdate()
	{
		if (photonView.isMine)
		{
			transform.position += direction * speed * Time.deltaTime;
			transform.LookAt(transform.position + direction);
		}
	}
	
	public override void OnTriggerEnter(Collider otherCollider)
	{
		base.OnTriggerEnter(otherCollider);
		// Only the owner's copy reacts, because ownerWeapon is only set there. It reacts once, and
		// never to trigger colliders or the shooter's own controller object.
		if (!otherCollider.isTrigger && ownerWeapon != null && photonView.isMine && !hitted && otherCollider.gameObject != ownerWeapon.weaponController.gameObject)
		{
			hitted = true;
			base.collider.enabled = false;
			Collider[] result = Physics.OverlapSphere(transform.position, damageRadius);
			foreach(Collider collider in result)
			{
				if (collider.transform.gameObject.tag == "Player")
				{
					float d = (transform.position - collider.transform.position).magnitude;
					// Damage falls off linearly: with radius 3, a player 1.5 away gets k = 0.5, so
					// 100 damage becomes 50.
					float k = Mathf.Clamp(1 - d / damageRadius, 0, 1);
					if (k > 0)
					{
						collider.gameObject.GetPhotonView().RPC("RPC_UserShot", PhotonTargets.All, ownerWeapon.weaponController.photonView.viewID, ownerWeapon.weaponId, name, (int)(k * ownerWeapon.damage));
						collider.gameObject.GetPhotonView().RPC("RPC_ExternalForce", PhotonTargets.All, direction * k * explodeForce);
					}
				} else {
					collider.gameObject.SendMessage("OnWeaponTrigger", SendMessageOptions.DontRequireReceiver);
				}
			}
			photonView.RPC("RPC_Explode", PhotonTargets.All, transform.position);
		}
	}

	[RPC]
	public void RPC_Explode(Vector3 pos)
	{
		ParticleEffect.CreateEffect(ParticleEffect.eParticleEffectType.EXPLOSION, pos);
		// EVENT_EXPLODE carries the position, which SoundsController needs in order to play its
		// explosion sound.
		GameFacade.eventController.DispatchEvent(new eEvent(eEventType.EVENT_EXPLODE, pos));
		if (photonView.isMine) PhotonNetwork.Destroy(gameObject);
	}
}
