/*
 * Hit-scan weapon. Each shot casts one ray from the camera with random spread; on the owning
 * client it damages an enemy player or marks a surface, then shows a rail to the hit point.
 */
using UnityEngine;

class RaycastWeapon : BaseWeapon
{
	public static RuntimeDecalSystem decalSystem;

	public string railPrefab = "Players/WeaponRail";

	public bool useZoomAccuracy = false;
	public float shootAccuracy = 1.0f;
	public float zoomAccuracy = 1.0f;

	public override void Awake()
	{
		base.Awake();
		if (decalSystem == null)
		{
			// One decal system is created and shared by all raycast weapons through the static
			// field.
			decalSystem = (Instantiate(Resources.Load("Decals/RailDecalSystem")) as GameObject).GetComponent<RuntimeDecalSystem>();
		}
	}

	public override void Shoot(WeaponController player, string shootId)
	{
		base.Shoot(player, shootId);
		Vector3 spread = Vector3.zero;

		float accuracy = shootAccuracy;

		if (useZoomAccuracy && useZoom)
		{
			accuracy = zoomAccuracy;
		}

		// Each axis gets up to 1 - accuracy of offset with a random sign, so an accuracy of 1
		// gives no spread.
		spread.x += Random.Range(0, 1-accuracy) * ((Random.Range(0f, 1f) > 0.5f) ? 1: -1);
		spread.y += Random.Range(0, 1-accuracy) * ((Random.Range(0f, 1f) > 0.5f) ? 1: -1);
		
		spread.z = 1;
		spread = player.playerCamera.transform.TransformDirection(spread);
		
		Vector3 direction = player.playerCamera.transform.forward;
		// The transformed spread already holds one unit of forward, so the ray is 2 forward plus
		// the offset. Accuracy 0.9 deviates by at most 0.1 per axis, about 2.9 degrees. The ray
		// starts one unit ahead of the camera.
		RaycastHit hit = RayCastShoot(player.playerCamera.transform.position + direction.normalized, direction + spread);
		if (player.isMine){ //А наносит урон только клиент имевший право
			if (hit.transform != null)
			{
				GameObject go = hit.transform.gameObject;
				// Teammates are skipped unless the shooter's teamId is negative, which makes
				// everyone a target.
				if (go.tag == "Player" && go != player.gameObject && (go.GetComponent<PlayerInfo>().teamId != player.playerInfo.teamId || player.playerInfo.teamId < 0))
				{
					PlayerController pc = go.GetComponent<PlayerController>();
					ParticleEffect.CreateEffect(ParticleEffect.eParticleEffectType.BLOOD_SPARKLES, hit.point, hit.normal);
					pc.photonView.RPC("RPC_UserShot", PhotonTargets.All, new object[]{player.photonView.viewID, weaponId, shootId, damage*player.playerInfo.damageMultiply});
					
					if (!string.IsNullOrEmpty(railPrefab))
					{
						player.photonView.RPC("RPC_ShowRail", PhotonTargets.All, railPrefab, hit.point);
					}
				}else{
					(hit.collider.gameObject).SendMessage("OnWeaponTrigger", SendMessageOptions.DontRequireReceiver);
					decalSystem.AddDecal(hit.collider, hit.point, direction, player.playerCamera.transform.up);
					ParticleEffect.CreateEffect(ParticleEffect.eParticleEffectType.SHOOT_SPARKLES, hit.point, hit.normal);
					
					if (!string.IsNullOrEmpty(railPrefab))
					{
						player.photonView.RPC("RPC_ShowRail", PhotonTargets.All, railPrefab, hit.point);
					}
				}
			}else if (!string.IsNullOrEmpty(railPrefab)){
				player.photonView.RPC("RPC_ShowRail", PhotonTargets.All, railPrefab, shootPoint + player.playerCamera.transform.forward.normalized * 100.0f);
			}
		}

	}
}
