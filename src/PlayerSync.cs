/*
 * Keeps a player's pose in step across clients. The owner streams position, rotation and spine
 * rotation, and other clients ease toward the last values each frame. The spine follows camera
 * pitch on the owner, and a newly joined player receives the current position directly by RPC.
 */
using System;
using PlayerIOClient;
using UnityEngine;

public class PlayerSync : PlayerBehaviour{

    public Transform spine;

    private Vector3 correctPlayerPos = Vector3.zero;
    private Quaternion correctPlayerRot = Quaternion.identity;
    private Quaternion correctSpineRot = Quaternion.identity;
    private Quaternion currentSpineRot = Quaternion.identity;

    public void Awake(){
        GameFacade.eventController.Subscribe(eEventType.EVENT_NETWORK_PLAYER_JOIN_ROOM, this);
    }

    public override void OnEvent(eEvent e){
        base.OnEvent(e);
        // Broadcasts OnPlayerJoined to every component on this object, including the override
        // below.
        if(e.mType == eEventType.EVENT_NETWORK_PLAYER_JOIN_ROOM)
            gameObject.SendMessage("OnPlayerJoined", (PhotonPlayer)e.mData1);
    }

    public void Update(){
        if (!isMine){
            cachedTransform.position = Vector3.Lerp(
                transform.position,
                correctPlayerPos,
                Time.deltaTime * 5.0f
            );

            transform.rotation = Quaternion.Lerp(
                transform.rotation,
                correctPlayerRot,
                Time.deltaTime * 5.0f
            );
        }
    }

    public void LateUpdate(){
        if(playerInfo.isAlive){
            if(isMine){
                // Set in LateUpdate so it overrides the animated spine pose; the negative camera
                // pitch tilts the spine around its local z axis.
                spine.transform.localEulerAngles = new Vector3(0, 0, -playerCamera.transform.eulerAngles.x);
            }else{
                currentSpineRot = Quaternion.Lerp(currentSpineRot, correctSpineRot, Time.deltaTime * 5.0f);
                spine.transform.rotation = currentSpineRot;
            }
        }
    }

    private void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info){
        if (stream.isWriting){
            stream.SendNext(transform.position);
            stream.SendNext(transform.rotation);
            stream.SendNext(spine.transform.rotation);
        }else{
            correctPlayerPos = (Vector3)stream.ReceiveNext();
            correctPlayerRot = (Quaternion)stream.ReceiveNext();
            correctSpineRot = (Quaternion)stream.ReceiveNext();
        }
    }

    public override void OnReset(){
        // Retargets interpolation to the current position so remote copies stay put after a reset.
        correctPlayerPos = cachedTransform.position;
    }

    public override void OnPlayerJoined(PhotonPlayer player){
        // Sent only to the new player, so it starts at the current position without waiting for
        // interpolation.
        photonView.RPC("RPC_PlayerPosSync", player, cachedTransform.position);
    }

    [RPC]
    public void RPC_PlayerPosSync(Vector3 pos){
        cachedTransform.position = pos;
    }

} // class PlayerSync
