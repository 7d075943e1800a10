/*
 * A pickup that, once collected, adds ammoCount rounds to the player's weapon of weaponType.
 */
using UnityEngine;

class Ammo : Pickup
{
    public string weaponType;
    public int ammoCount = 10;

    public override void OnPickup(PlayerController player)
    {
        base.OnPickup(player);
        player.weaponController.AddAmmo(weaponType, ammoCount);
    }
}
