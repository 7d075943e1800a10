/*
 * Throws grenades with a camera-forward force, needs a fresh press per throw, and skips every base
 * deselect step.
 */
using UnityEngine;

public class GrenadeWeapon : BulletWeapon
{
	public float throwForce = 1200;

	public override void OnBulletStart(BaseBullet bullet)
	{
		base.OnBulletStart(bullet);
		bullet.rigidbody.AddForce(weaponController.playerCamera.transform.forward.normalized * throwForce);
		gunTrigger = false;
        isGunTriggerUp = true;
	}

	public override void OnDeselect(bool instant = true)
	{
	}
}
