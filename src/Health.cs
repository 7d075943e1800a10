/*
 * Pickup that adds health points, clamped to the 0–100 range, and can be taken only while the
 * player is below 100.
 */
using UnityEngine;

class Health : Pickup
{
    public int health = 30;

    public override void OnPickup(PlayerController player)
    {
        base.OnPickup(player);

        player.playerInfo.health = Mathf.Clamp(player.playerInfo.health + health, 0f, 100f);
    }

    public override bool CanPickup(PlayerController player)
    {
        return player.playerInfo.health < 100;
    }
}
