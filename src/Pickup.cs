/*
 * Networked pickup that any client's own player can collect. A placed pickup (no instantiation
 * data) switches off when collected and its owner respawns it after respawnTimeout; a dropped one
 * (with instantiation data) falls until it touches the Map layer and is destroyed by its owner
 * after 20 seconds or when collected. Collection goes through an RPC to all clients so every copy
 * plays the effect and changes state together, OnPhotonSerializeView streams position and
 * rotation, and late joiners get the current state through RPC_Sync.
 */
using UnityEngine;
using System.Collections;

internal class Pickup : Photon.MonoBehaviour, IEventListener
{
    /// <summary>
    /// state_active is collectable, state_inactive is hidden and waiting to respawn, state_once is
    /// a dropped pickup removed after one collection.
    /// </summary>
    public enum eState
    {
        state_active = 0,
        state_inactive = 1,
        state_once = 2,
    }

    public Pickup.eState state;

    public float respawnTimeout = 15f;

    /// <summary>
    /// Owner's countdown while inactive; reset from respawnTimeout in OnPickup and set to 0.1 at
    /// round start.
    /// </summary>
    private float mRespawnTimeout = 15f;

    public float fallingSpeed = 20;

    public string pickupSound = "pickup";


    // Once
    private bool mFalling = true;
    private float mLifeTime = 20f;
    private bool mPickedUp = false;

    /// <summary>
    /// Last position and rotation received from the owner; non-owners ease towards them.
    /// </summary>
    private Vector3 correctPos = Vector3.zero;
    private Quaternion correctRot = Quaternion.identity;

    public virtual bool CanPickup(PlayerController player){
        return player.playerInfo.isAlive;
    }

    public virtual void Awake()
    {
        correctPos = transform.position;
        correctRot = transform.rotation;

        //Falling object
        if (photonView.instantiationData != null && photonView.instantiationData.Length > 0)
        {
            state = eState.state_once;
            // Gravity is off because Update moves the object down itself; the Rigidbody lets its
            // trigger collider report contacts.
            Rigidbody r = gameObject.AddComponent<Rigidbody>();
            r.useGravity = false;
        }
        else
        {
            state = eState.state_active;
        }

        GameFacade.eventController.Subscribe(eEventType.EVENT_ROUND_START, this);
        GameFacade.eventController.Subscribe(eEventType.EVENT_NETWORK_PLAYER_JOIN_ROOM, this);
    }

    public virtual void OnTriggerEnter(Collider collider)
    {
        // A falling pickup stops when it reaches the map; any other contact goes on to the pickup
        // check.
        if (state == eState.state_once && mFalling && collider.gameObject.layer == LayerMask.NameToLayer("Map"))
        {
            mFalling = false;
        }
        else if (state == eState.state_active || state == eState.state_once)
        {

            // Only the client that owns the touching player sends the RPC, so one touch makes one
            // request even though every client sees the collision.
            if (collider.gameObject.tag == "Player" && collider.gameObject.GetPhotonView().isMine && CanPickup(collider.gameObject.GetComponent<PlayerController>()))
            {
                    photonView.RPC("RPC_NetworkPickup", PhotonTargets.All, collider.gameObject.GetPhotonView().viewID);
            }
        }
    }

    public virtual void Update()
    {

        if (photonView.isMine)
        {
            if (state == eState.state_once)
            {
                if (mFalling)
                {
                    transform.position += Vector3.down * Time.deltaTime * fallingSpeed;
                }

                // Lifetime starts at 20 seconds; when it runs out the owner destroys the object
                // across the network.
                if (mLifeTime > 0)
                {
                    mLifeTime -= Time.deltaTime;

                    if (mLifeTime <= 0f)
                    {
                        PhotonNetwork.Destroy(gameObject);
                    }
                }
            }
            else if (state == eState.state_inactive)
            {
                if (mRespawnTimeout > 0 || (mRespawnTimeout <= 0 && (state == eState.state_inactive)))
                {
                    // Once the countdown passes zero the owner asks all clients to respawn.
                    mRespawnTimeout -= Time.deltaTime;

                    if (mRespawnTimeout <= 0f)
                    {
                        photonView.RPC("RPC_Respawn", PhotonTargets.All);
                    }
                }
            }
        }
        else
        {
            if (state == eState.state_once)
            {
                // Non-owners close Time.deltaTime*5 of the remaining gap each frame, about 8% at
                // 60 fps.
                transform.position = Vector3.Lerp(transform.position, correctPos, Time.deltaTime * 5);
                transform.rotation = Quaternion.Lerp(transform.rotation, correctRot, Time.deltaTime * 5);
            }
        }

    }

    [RPC]
    public void RPC_NetworkPickup(int playerViewID)
    {
        // Runs on every client; mPickedUp drops a second request that arrives before a reset, e.g.
        // two players touching it at once.
        if (mPickedUp || state == eState.state_inactive)
        {
            return;
        }

        PhotonView playerView = PhotonView.Find(playerViewID);
        if (playerView == null)
        {
            return;
        }

        PlayerController player = playerView.GetComponent<PlayerController>();
        if (player == null)
        {
            return;
        }

        mPickedUp = true;
        OnPickup(player);
        Deactivate();

        // A placed pickup goes inactive and its owner starts the countdown set in OnPickup; a
        // dropped one stays state_once and is destroyed by its owner.
        if (state == eState.state_active)
        {
            state = eState.state_inactive;
        }

        if (photonView.isMine && state == eState.state_once)
        {
            PhotonNetwork.Destroy(gameObject);
        }
    }

    [RPC]
    public virtual void RPC_Respawn()
    {
        Activate();
        mPickedUp = false;
        state = eState.state_active;
    }

    // Activate any colliders and renderers on this gameObject 
    public virtual void Activate()
    {
        Collider[] colliders = GetComponentsInChildren<Collider>(true);
        Renderer[] renderers = GetComponentsInChildren<Renderer>(true);

        foreach (Collider c in colliders)
        {
            c.enabled = true;
        }

        foreach (Renderer r in renderers)
        {
            r.enabled = true;
        }
    }

    // Deactivate any colliders and renderers
    public virtual void Deactivate()
    {
        Collider[] colliders = GetComponentsInChildren<Collider>(true);
        Renderer[] renderers = GetComponentsInChildren<Renderer>(true);

        foreach (Collider c in colliders)
        {
            c.enabled = false;
        }

        foreach (Renderer r in renderers)
        {
            r.enabled = false;
        }
    }

    public virtual void OnPickup(PlayerController player)
    {
        if (!string.IsNullOrEmpty(pickupSound))
        {
            SoundObject sound = GameFacade.soundPlayer.GetSoundObject(pickupSound);
            sound.SetTransform(transform);
            sound.Start();
        }
        ParticleEffect.CreateEffect(ParticleEffect.eParticleEffectType.PICKUP_YELLOW, transform.position);
        mRespawnTimeout = respawnTimeout;
    }

    public virtual void OnEvent(eEvent e)
    {
        if (e.mType == eEventType.EVENT_ROUND_START)
        {
            // A tiny timeout makes inactive pickups respawn right after the round starts.
            mRespawnTimeout = 0.1f;
        }else if(e.mType == eEventType.EVENT_NETWORK_PLAYER_JOIN_ROOM)
        {
            if (photonView.isMine)
            {
                // Only the owner replies, sending its state to the player carried in mData1.
                photonView.RPC("RPC_Sync", (PhotonPlayer)e.mData1, Serialize());
            }
        }
    }

    [RPC]
    public void RPC_Sync(Hashtable table)
    {
        Deserialize(table);
    }

    public virtual void Deserialize(Hashtable table)
    {
        // Needs the "state" entry written by Serialize; an inactive state hides the pickup at
        // once.
        state = (eState)table["state"];

        if (state == eState.state_inactive)
        {
            Deactivate();
        }
    }

    public virtual Hashtable Serialize()
    {
        return iTween.Hash("state", state);
    }

    public virtual void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            // The reading side must use the same order: position, then rotation.
            stream.SendNext(transform.position);
            stream.SendNext(transform.rotation);
        }else{
            correctPos = (Vector3)stream.ReceiveNext();
            correctRot = (Quaternion)stream.ReceiveNext();
        }
    }

    public virtual void OnDestroy()
    {
        GameFacade.eventController.UnsubscribeAll(this);
    }
}
