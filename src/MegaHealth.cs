/*
 * Pickup that sets the collector's health to a flat 300 and, from the owning client, announces it
 * in chat.
 */
using UnityEngine;

class MegaHealth : Pickup
{
    public PlayerController ownerPlayer;
    public override void OnPickup(PlayerController player)
    {
        base.OnPickup(player);
        if (player.photonView.isMine)
        {
            MagicChat.SP.SendService(PhotonTargets.AllBuffered, player.photonView.owner.name + " pickup mega health bonus");
        }
        ownerPlayer = player;

        player.playerInfo.health = 300;
    }
}
