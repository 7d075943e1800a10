/*
 * Jetpack pickup that lends its holder a jetpack by messaging the player's fpsWalker. It takes the
 * jetpack back on round start, on the holder's death, or when the holder leaves the room. Taking
 * it back clears the holder and sends RPC_Respawn to all clients. Update is overridden empty, so
 * the base per-frame logic does not run.
 */
using UnityEngine;

class Jetpack : Pickup
{
    public PlayerController ownerPlayer;
    public string playerName;

    public override void Awake()
    {
        base.Awake();

     
            // These subscriptions route the three events to OnEvent.
            GameFacade.eventController.Subscribe(eEventType.EVENT_ROUND_START, this);
            GameFacade.eventController.Subscribe(eEventType.EVENT_USER_DEATH, this);
            GameFacade.eventController.Subscribe(eEventType.EVENT_NETWORK_PLAYER_LEFT_ROOM, this);
      
    }
    public override void Update()
    {
    }

    public void Disable(PlayerController player)
    {
        if (player != null)
        {
            // DontRequireReceiver keeps the message from raising an error if fpsWalker has no
            // DisableJetpack handler.
            player.fpsWalker.SendMessage("DisableJetpack", SendMessageOptions.DontRequireReceiver);
        }

        this.ownerPlayer = null;
        playerName = string.Empty;
        photonView.RPC("RPC_Respawn", PhotonTargets.All);
    }

    public void Enable(PlayerController player)
    {
        player.fpsWalker.SendMessage("EnableJetpack", SendMessageOptions.DontRequireReceiver);
    }

    public override void OnPickup(PlayerController player)
    {
        base.OnPickup(player);

        if (player.photonView.isMine)
        {
          MagicChat.SP.SendService(PhotonTargets.AllBuffered, player.photonView.owner.name + " pickup jetpack");
        }

        ownerPlayer = player;
        // The name is stored on its own because the leave-room event identifies the player by
        // name, and OnEvent compares against it.
        playerName = ownerPlayer.photonView.owner.name;

        Enable(player);
    }

    public override void OnEvent(eEvent e)
    {
        base.OnEvent(e);
        bool needDisable = false;
        if (e.mType == eEventType.EVENT_ROUND_START)
        {
            // Round start disables regardless of holder, so RPC_Respawn is sent even when nobody
            // holds the jetpack.
            needDisable = true;
        }
        if (ownerPlayer != null)
        {
            // Death events carry the dead player's view ID in mData1.
            if (e.mType == eEventType.EVENT_USER_DEATH && (int)e.mData1 == ownerPlayer.photonView.viewID)
            {
                needDisable = true;
            }
            if (e.mType == eEventType.EVENT_NETWORK_PLAYER_LEFT_ROOM && (string)e.mData1 == this.playerName)
            {
                needDisable = true;
            }
        }
        
        if (needDisable)
        {
            // ownerPlayer can be null here on round start; Disable then skips the message but
            // still clears and respawns.
            Disable(ownerPlayer);
        }
    }
    
    
}
