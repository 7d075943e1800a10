/*
 * Thrown explosive. Only the owner keeps a Rigidbody and runs the fuse; when lifeTime ends or a
 * hit or blast triggers it, the owner applies radial damage and force, and every client plays the
 * explosion.
 */
using UnityEngine;

public class Grenade : BaseBullet {
    public float damageRadius = 3;
    public float explodeForce = 3.0f;
    public override void Awake()
    {
        if (!photonView.isMine)
        {
            Destroy(GetComponent<Rigidbody>());
        }
    }

    public void OnWeaponTrigger()
    {
        photonView.RPC("RPC_OnWeaponTrigger", PhotonTargets.All, new object[0]);
    }

    [RPC]
    public void RPC_OnWeaponTrigger()
    {
        // Cutting the fuse to 0.01 makes the owner explode it on its next frame; a fuse already
        // shorter is left alone.
        if (photonView.isMine && lifeTime > 0.01f)
        {
            lifeTime = 0.01f;
        }
    }

    public override void OnLifeTimeEnd()
    {
        // Destruction happens in RPC_Explode, after the damage has been sent.
        if (photonView.isMine)
        {
            CalculateDamage();
            photonView.RPC("RPC_Explode", PhotonTargets.All, transform.position);
        }
    }

    public void OnForceTunnel(Vector3 forceVec)
	{
		// Only works on the owner, the one copy that keeps its Rigidbody.
		rigidbody.AddForce(forceVec * 30);
	}
	
	public void CalculateDamage()
	{		
		base.collider.enabled = false;
		Collider[] result = Physics.OverlapSphere(transform.position, damageRadius);
		foreach(Collider collider in result)
		{
			if (collider.transform.gameObject.tag == "Player")
			{
				float d = (transform.position - collider.transform.position).magnitude;
				Vector3 direction = (collider.transform.position - transform.position).normalized;
				// k = 1 - d / damageRadius, and the push points from the grenade toward each
				// player.
				float k = Mathf.Clamp(1 - d / damageRadius, 0, 1);
				if (k > 0)
				{
					collider.gameObject.GetPhotonView().RPC("RPC_UserShot", PhotonTargets.All, ownerWeapon.weaponController.photonView.viewID, ownerWeapon.weaponId, name, (int)(k * ownerWeapon.damage));
					collider.gameObject.GetPhotonView().RPC("RPC_ExternalForce", PhotonTargets.All, direction * k * explodeForce);
				}
			} else {
				// Lets nearby grenades detonate in a chain through OnWeaponTrigger.
				collider.gameObject.SendMessage("OnWeaponTrigger", SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	[RPC]
	public void RPC_Explode(Vector3 pos)
	{
		ParticleEffect.CreateEffect(ParticleEffect.eParticleEffectType.EXPLOSION, pos);
		GameFacade.eventController.DispatchEvent(new eEvent(eEventType.EVENT_EXPLODE, pos));
		if (photonView.isMine) PhotonNetwork.Destroy(gameObject);
	}
}
