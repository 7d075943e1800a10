/*
 * Holds a player's state, health, armor, round stats, team and skin. Setting skinId sends
 * RPC_UpdateSkin to all clients, which pass the chosen material on to PlayerController through
 * OnUpdateSkin, and setting a team picks a skin. The full state is sent to players who join later
 * as a Hashtable built by SerializeData, and DeserializeData reads it back using the same keys.
 */
using UnityEngine;
using System.Collections;

public class PlayerInfo : PlayerBehaviour{

    public enum eState { alive, death}
    private int mSkinId = -1;
    private int mTeamId = -1;
    public Material[] skins;


    public eState state;

    public int skinId {
        get { return mSkinId; }
        set { mSkinId = value; photonView.RPC("RPC_UpdateSkin", PhotonTargets.All, value); }
    }

    public int teamId {
        get { return mTeamId; }
        set { 
            mTeamId = value;
            // Team 0 gets skin 2 and any other team gets skin 1. A team of -1 leaves the skin
            // unchanged.
            if(mTeamId > -1)
                skinId = mTeamId == 0 ? 2 : 1;
        }
    }

    public float health = 100f;
    public int deathInRound, killsInRound;
    public float armor = 0f;
    public int damageMultiply = 1;

    public bool isAlive {
        get { return state == eState.alive; }
    }
    public bool isDeath {
        get { return state == eState.death; }
    }

    public void Awake() {
        if (isMine) {
            GameFacade.eventController.Subscribe(eEventType.EVENT_ROUND_FINISH, this);
            GameFacade.localPlayer = this;
        }

        // The skin index comes from the first instantiation data item, which must be a boxed int.
        skinId = (int)photonView.instantiationData[0];
        if (isMine && GameFacade.gameLogicManager.gameMode == GameLogicManager.eGameMode.teamdeathmatch) {
            // In team deathmatch, the owner asks the master client for a team.
            GameFacade.gameLogicManager.photonView.RPC("RPC_RequestTeam", PhotonNetwork.masterClient, photonView.viewID);
        }
    }

	public void Start (){}

    public override void OnPlayerJoined(PhotonPlayer player) {
        photonView.RPC("RPC_PlayerInfoSync", player, SerializeData());
    }

    [RPC]
    public void RPC_SetTeam(int teamId) {
		// Only the owner announces the join; team 0 is named blue and any other team red.
		if(photonView.isMine)
			MagicChat.SP.SendService(PhotonTargets.AllBuffered, photonView.owner.name + " joined the " + (teamId == 0 ? "blue" : "red") + " team");
        this.teamId = teamId;
    }

    [RPC]
	public void RPC_PlayerInfoSync(Hashtable hash){
        DeserializeData(hash);
	}

	public void DeserializeData(Hashtable hash){
        // Each value is unboxed to an exact type, so health and armor must arrive as floats and
        // the counters as ints. A dead state also turns off control and turns on the ragdoll on
        // this client.
        state = (eState)(int)hash["state"];
        if (state != eState.alive) {
            playerController.DisableControl();
            playerController.EnableRagdoll();
        }
        teamId = (int)hash["teamId"];
        deathInRound = (int)hash["deathInRound"];
        killsInRound = (int)hash["killsInRound"];

            health = (float)hash ["health"];
		// Assigning skinId here also broadcasts RPC_UpdateSkin from this client.
		skinId = (int)hash["skinId"];
		armor = (float)hash ["armor"];
	}
	public Hashtable SerializeData(){
        return iTween.Hash("state", state, "deathInRound", deathInRound,
                           "killsInRound", killsInRound, "health", health, 
                           "armor", armor, "skinId", skinId, "teamId", teamId);
	}

    public override void OnReset()
    {
        base.OnReset();
        // Armor is not restored on reset.
        health = 100;

        damageMultiply = 1;
        state = eState.alive;
        // These self-assignments rerun the setters, so the team skin is applied again and, for the
        // owner, the skin is broadcast again.
        teamId = teamId;
        if (isMine) {
            skinId = skinId;
        }
    }

    public void Update() {
        if (isMine) {
            // Values are truncated for the GUI, so health 99.7 shows as 99.
            GameFacade.eventController.DispatchEvent(new eEvent(eEventType.EVENT_UPDATE_HEALTH_GUI, (int)health));
            GameFacade.eventController.DispatchEvent(new eEvent(eEventType.EVENT_UPDATE_ARMOR_GUI, (int)armor));
        }
    }
    public void OnGUI() {
    }

    public int GetRandomSkinId() {
        return Random.Range(0, skins.Length);
    }

    [RPC]
    public void RPC_UpdateSkin(int skinId) {
        // Out-of-range indices, including the default -1, are ignored.
        if (skinId < 0 || skinId >= skins.Length) {
            return;
        }
        gameObject.SendMessage("OnUpdateSkin", skins[skinId]);
    }

    public override void OnEvent(eEvent e) {
        base.OnEvent(e);
        if (isMine) {
            if (e.mType == eEventType.EVENT_ROUND_FINISH && !GameFacade.isGuest) {
            }
        }
    }
}
