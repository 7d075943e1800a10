/*
 * Aims each exploding bullet along the shooter's camera forward when it spawns.
 */
using UnityEngine;

class ExplodeBulletWeapon : BulletWeapon
{
	public override void OnBulletStart(BaseBullet bullet)
	{
		base.OnBulletStart(bullet);
		(bullet as ExplodeBullet).direction = weaponController.playerCamera.transform.forward.normalized;
	}
}
