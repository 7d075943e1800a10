/*
 * Spawns a networked bullet prefab for each shot on the owning client, then hands it to
 * OnBulletStart so subclasses can launch it.
 */
using UnityEngine;

public class BulletWeapon : BaseWeapon {
    public string bulletPrefab;
    public override void Awake() {
        base.Awake();
    }
    public override void Shoot(WeaponController player, string shootId) {
        base.Shoot(player, shootId);
        if (player.isMine)
        {
            Debug.Log("Create bullet!");
            GameObject go = PhotonNetwork.Instantiate(bulletPrefab, player.playerCamera.transform.position + player.playerCamera.transform.forward * 0.7f, Quaternion.identity, 0);
            BaseBullet bullet = go.GetComponent<BaseBullet>();
            // The shot id becomes the object name, which is later sent in RPC_UserShot;
            // ownerWeapon is set only on this owner's copy.
            bullet.name = shootId; //Set network id
            bullet.ownerWeapon = this;
            OnBulletStart(bullet);
        }
    }

    public virtual void OnBulletStart(BaseBullet bullet){

    }
}
