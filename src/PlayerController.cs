/*
 * Runs a networked player's life cycle on every client. Awake subscribes the owner to round,
 * respawn and menu events, and turns off input, camera and audio listener on remote copies. A
 * respawn goes out as an RPC to all clients with one spawn point, then Reset lets each component
 * restore health, body visibility, ragdoll and control. RPC_UserShot applies damage on each client
 * that receives it and raises GUI events for the shooter and the victim. On a kill, the victim's
 * owner announces it and broadcasts RPC_Death, which shows either a ragdoll or a splash effect.
 */
using UnityEngine;

[RequireComponent(typeof(SoundsController))]
[RequireComponent(typeof(PlayerSync))]
[RequireComponent(typeof(WeaponController))]
[RequireComponent(typeof(PlayerInfo))]
[RequireComponent(typeof(PlayerAnimation))]
public class PlayerController : PlayerBehaviour {

    private Material mMaterial;
    public GameObject jetpack;
    public GameObject bip;
    public GameObject body;
    public GameObject[] bodyParts;
    public GameObject impulsePart;

    private Vector3 mRagdollImpulse;
    /// <summary>
    /// Renderer.materials returns a copy of the array, so the setter edits slot 0 of that copy and
    /// assigns the whole array back.
    /// </summary>
    public Material material {
        get {
            if (mMaterial == null) {
                mMaterial = body.renderer.materials[0];
            }
            return mMaterial;
        }
        set {
            mMaterial = value;
            Material[] materials = body.renderer.materials;
            materials[0] = value;
            body.renderer.materials = materials;
        }
    }

    public void Awake() {
        if (isMine){//если управляем только своим персонажем
            GameFacade.eventController.Subscribe(eEventType.EVENT_ROUND_START, this);
            GameFacade.eventController.Subscribe(eEventType.EVENT_USER_RESPAWN_GUI, this);
            GameFacade.eventController.Subscribe(eEventType.EVENT_USER_MENU_ENTER, this);
            GameFacade.eventController.Subscribe(eEventType.EVENT_USER_MENU_EXIT, this);
        }
        else{//для остальных равнять в ноль управление
            // Remote copies get no input, and their camera and audio listener are switched off, so
            // only the local player's camera renders and hears.
            DisableControl();
            playerCamera.enabled = false;
            playerCamera.GetComponent<AudioListener>().enabled = false;
        }
    }

    public void Start() {
        if (playerInfo.isAlive) {
            Reset();
        }
    }

    public override void OnEvent(eEvent e) {
        base.OnEvent(e);
        switch (e.mType) { 
            case eEventType.EVENT_USER_RESPAWN_GUI:
                // The owner's client picks the spawn point and sends it to everyone, so all copies
                // move to the same place.
                photonView.RPC("RPC_Respawn", PhotonTargets.All, GameFacade.gameLogicManager.GetRandomSpawnPoint(this));
                break;
            case eEventType.EVENT_ROUND_START:
                photonView.RPC("RPC_Respawn", PhotonTargets.All, GameFacade.gameLogicManager.GetRandomSpawnPoint(this));

                playerInfo.killsInRound = 0;
                playerInfo.deathInRound = 0;
                // Round stats are zeroed locally, then sent to the other clients so their copies
                // show the same values.
                photonView.RPC("RPC_PlayerInfoSync", PhotonTargets.Others, playerInfo.SerializeData());
                break;
            case eEventType.EVENT_USER_MENU_ENTER:
                EnableMouseLook(false);
                break;
            case eEventType.EVENT_USER_MENU_EXIT:
                EnableMouseLook(true);
                break;
			}
		}

    void EnableMouseLook(bool state) {
        MouseLook[] mouseLooks = GetComponentsInChildren<MouseLook>();
        foreach (MouseLook mouseLook in mouseLooks) {
            mouseLook.enabled = state;
        }
    }
    /// <summary>
    /// Returns the angle in degrees of the vector from pos1 to pos2, measured from the +x axis, in
    /// the range 0 to 360. The z of the cross product works out to -v1.y: for v1 (0,-1),
    /// Vector2.Angle gives 90 and z is 1, so the result is 270.
    /// </summary>
    private float Angle(Vector2 pos1, Vector2 pos2) {
        Vector2 v1 = pos2 - pos1;
        Vector2 v2 = new Vector2(1, 0);
        float angle = Vector2.Angle(v1, v2);
        if (Vector3.Cross(v1, v2).z > 0) // Если угол больше 180 градусов
        {
            angle = 360 - angle; // То вычисляем обратный угол
        }
        return angle; // В любом случае возвращаем результат
    }

    /// <summary>
    /// Uses the x and z ground coordinates and adds the camera's yaw. The sum is not wrapped, so
    /// 270 plus a yaw of 120 gives 390, and the cast drops any fraction.
    /// </summary>
    public int GetDamageAngle(Vector3 targetPosition) {
        Vector2 tpos = new Vector2(targetPosition.x, targetPosition.z);
        Vector2 mypos = new Vector2(cachedTransform.position.x, cachedTransform.position.z);
        return (int)(Angle(mypos, tpos) + playerCamera.transform.eulerAngles.y);
    }

    [RPC] public void RPC_Respawn(Vector3 point) {
        // The event carries the position before the move, so listeners see where the player was.
        GameFacade.eventController.DispatchEvent(new eEvent(eEventType.EVENT_PLAYER_RESPAWN, cachedTransform.position));

        cachedTransform.position = point;
        Reset();
    }

    /// <summary>
    /// Armor absorbs damage first and any overflow comes off health. Example: armor 20 and damage
    /// 50 leave armor at -30, so 30 is taken from health and armor is set to 0.
    /// </summary>
    public void DecreaseHealth(int damage) {
        playerInfo.armor -= damage;
        if (playerInfo.armor < 0f){
            playerInfo.health += playerInfo.armor;
            playerInfo.armor = 0f;
        }
    }

    [RPC] public void RPC_UserShot(int sourceId, int weaponId, string shootId, int damage) {
        // Hits on a dead player are ignored, and a hit whose shooter view cannot be found is
        // dropped before any damage.
        if (playerInfo.isAlive) {
            PhotonView playerView = PhotonView.Find (sourceId);
            if (playerView == null) {
                return;
            }
            DecreaseHealth(damage);

            // True on the shooter's own client, which shows the hit marker and, on a kill, the
            // victim's name.
            if (playerView.isMine) {
                GameFacade.eventController.DispatchEvent(new eEvent(eEventType.EVENT_USER_HIT_GUI));
                if (playerInfo.health <= 0f) {
                    GameFacade.eventController.DispatchEvent(new eEvent(eEventType.EVENT_USER_KILL_PLAYER_GUI, photonView.owner.name));
                }
            }
            // True on the victim's own client, which gets the damage direction and, on a kill, the
            // killer's name.
            if (isMine) {
                GameFacade.eventController.DispatchEvent(new eEvent(eEventType.EVENT_USER_GET_DAMAGE_GUI, cachedTransform.position, GetDamageAngle(playerView.transform.position)));

                if (playerInfo.health <= 0f) {
                    GameFacade.eventController.DispatchEvent(new eEvent(eEventType.EVENT_USER_KILLED_BY_PLAYER_GUI, playerView.GetComponent<PlayerInfo>().photonView.owner.name));
                }

            }

            if (playerInfo.health <= 0) {
                playerInfo.state = PlayerInfo.eState.death;
                playerInfo.health = 0f;

                var isTeamKill = false;
                if (GameFacade.gameLogicManager.gameMode == GameLogicManager.eGameMode.teamdeathmatch)
                    if (playerView.GetComponent<PlayerInfo>().teamId == playerInfo.teamId)
                        isTeamKill = true;

                // The shooter gains one kill, but a self-kill, or a team kill in team deathmatch,
                // costs one kill instead. This counter changes on every client that runs this RPC.
                if (sourceId != photonView.viewID && !isTeamKill) {
                     playerView.gameObject.GetComponent<PlayerInfo>().killsInRound++;
                } else {
                     playerView.gameObject.GetComponent<PlayerInfo>().killsInRound--;
                }
                // Direction from shooter to victim, stored for the ragdoll push in RPC_Death.
                mRagdollImpulse = (cachedTransform.position - playerView.transform.position).normalized;
                playerInfo.deathInRound++;

                // Only the victim's owner announces the death and sends RPC_Death, so this happens
                // once per kill.
                if (isMine) {
                    if (sourceId == photonView.viewID) {
                        MagicChat.SP.SendService(PhotonTargets.AllBuffered, photonView.owner.name + " accidentally killed himself");
                    } else {

                        MagicChat.SP.SendService(PhotonTargets.AllBuffered, GetRandomKillString(playerView.owner.name, photonView.owner.name));

                    }
                    bool explode = false;
                    // An out-of-range weaponId leaves explode false. Rocket launchers and grenades
                    // make the body burst instead of falling as a ragdoll.
                    if (weaponId >= 0 && weaponId < weaponController.possibleWeapons.Length) {
                        explode = weaponController.possibleWeapons[weaponId].weaponType == "rocket_launcher";
                        explode = explode || weaponController.possibleWeapons[weaponId].weaponType == "grenade";
                    }
                    photonView.RPC("RPC_Death", PhotonTargets.All, explode);
                }
            }
        }
    }

    [RPC]
    public void RPC_Suicide() {
        playerInfo.killsInRound--;
        playerInfo.deathInRound++;
        if (isMine) {
            photonView.RPC("RPC_Death", PhotonTargets.All, true);
        }
    }

    [RPC]
    public void RPC_Death(bool explode) {
        if (isMine) {
            // Only the owner's GUI gets the death event with the death position. Every client gets
            // the general death event.
            GameFacade.eventController.DispatchEvent(new eEvent(eEventType.EVENT_USER_DEATH_GUI, photonView.viewID) { mPos = cachedTransform.position });
        }
        GameFacade.eventController.DispatchEvent(new eEvent(eEventType.EVENT_USER_DEATH, photonView.viewID));
        playerInfo.health = 0.0f;
        playerInfo.state = PlayerInfo.eState.death;
        DisableControl();

        if (!explode) {
            EnableRagdoll();
            // Pushes the ragdoll along the stored shot direction, scaled by 1000.
            if (impulsePart != null) impulsePart.rigidbody.AddForce(mRagdollImpulse*1000);
            body.SetActive(true);
            foreach (GameObject bodyPart in bodyParts) {
                bodyPart.SetActive(true);
            }
        } else {
            ParticleEffect.CreateEffect(ParticleEffect.eParticleEffectType.BODY_SPLASH, cachedTransform.position + Vector3.up * 1f);
            body.SetActive(false);
            foreach (GameObject bodyPart in bodyParts) {
                bodyPart.SetActive(false);
            }
        }

        gameObject.SendMessage("OnDeath");
    }

    [RPC]
    public void RPC_ExternalForce(Vector3 force){
        fpsWalker.AddExternalVelocity (force);
    }

    public void DisableControl() {
        MouseLook[] lookScripts = GetComponentsInChildren<MouseLook>();
        for (int i = 0; i < lookScripts.Length; i++) {
            lookScripts[i].enabled = false;
        }
        fpsWalker.enabled = false;

        animation.enabled = false;
    }
    public void EnableControl() {
        // Animation resumes on every copy, but mouse look and walking come back only for the
        // owner.
        animation.enabled = true;

        if (isMine) {
            MouseLook[] lookScripts = GetComponentsInChildren<MouseLook>();
            for (int i = 0; i < lookScripts.Length; i++) {
                lookScripts[i].enabled = true;
            }
            fpsWalker.enabled = true;
        }
    }
    public void DisableRagdoll() {
        Collider[] colliders = bip.GetComponentsInChildren<Collider>();
        foreach (Collider collider in colliders) {
            collider.enabled = false;
        }

        Rigidbody[] rigidbodies = bip.GetComponentsInChildren<Rigidbody>();
        foreach (Rigidbody rigidb in rigidbodies) {
            // Velocities are cleared while the body is still simulated. Then every bone becomes
            // kinematic and stops detecting collisions, so the ragdoll no longer moves on its own.
            if (!rigidb.isKinematic) {
                rigidb.velocity = Vector3.zero;
                rigidb.angularVelocity = Vector3.zero;
            }
            rigidb.isKinematic = true;
            rigidb.detectCollisions = false;
        }

        fpsWalker.ResetSpeed();
    }

    public void EnableRagdoll() {
        Collider[] colliders = bip.GetComponentsInChildren<Collider>();
        foreach (Collider collider in colliders) {
            collider.enabled = true;
        }

        Rigidbody[] rigidbodies = bip.GetComponentsInChildren<Rigidbody>();
        foreach (Rigidbody rigidb in rigidbodies) {
            rigidb.isKinematic = false;
            rigidb.detectCollisions = true;
        }
    }

    public override void OnReset() {
        // Turns the jetpack particles off on all clients through an RPC, and hides the jetpack
        // model on this client.
        OnJetpackDeactivated();
        OnJetpackDisabled();
        if (isMine) {
            body.SetActive(false);
            foreach (GameObject bodyPart in bodyParts){
                bodyPart.SetActive(false);
            }
        } else {
            body.SetActive(true);
            foreach (GameObject bodyPart in bodyParts) {
                bodyPart.SetActive(true);
            }
        }


        DisableRagdoll();
        EnableControl();
    }

    public void OnUpdateSkin(Material skin) {
            material = skin;
    }
    public string GetRandomKillString(string killer, string target) {
        string[] killStrings = new string[]{"%1 kill %2 with cruelty", "%1 kill %2 and laughed", "%2 was killed by %1"};
        // %1 is replaced by the killer and %2 by the target. With killer "A" and target "B", the
        // third template gives "B was killed by A".
        return killStrings[Random.Range(0, killStrings.Length)].Replace("%1", killer).Replace("%2", target);
    }

    public void OnJetpackActivated() {
        photonView.RPC("RPC_ActivateJetpack", PhotonTargets.All, true);
    }
    
    [RPC]
    public void RPC_ActivateJetpack(bool state) {
        // The owner never shows the jetpack particles; only other clients toggle them.
        if (!isMine) {
            jetpack.transform.FindChild("Particles").gameObject.active = state;
        }
    }

    public void OnJetpackDeactivated() {
        photonView.RPC("RPC_ActivateJetpack", PhotonTargets.All, false);
    }

    public void OnJetpackEnabled() {
        if (!isMine) {
            jetpack.active = true;
        }
    }

    public void OnJetpackDisabled() {
        jetpack.active = false;
    }
	
}
