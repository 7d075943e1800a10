/*
 * Per-player weapon selection and firing over Photon. Awake gathers every BaseWeapon among the
 * children, links each back to this controller and deselects it. The owning client turns mouse and
 * key input into weapon calls in Update and changes weapons only through the RPC_SetWeapon RPC
 * sent to all clients, so every copy of the player keeps the same currentWeaponId. RPC_Shoot and
 * RPC_ShowRail replay shots and rail effects on each client, and a newly joined player is sent the
 * current weapon directly. Array order in possibleWeapons defines the IDs used by number keys,
 * scrolling and previousWeaponId.
 */
using UnityEngine;

public class WeaponController : PlayerBehaviour
{
    [HideInInspector]
    public BaseWeapon[] possibleWeapons;
    [HideInInspector]
    public GrenadeWeapon grenadeLauncher;

    public int currentWeaponId;
    public int previousWeaponId;

    /// <summary>
    /// Indexes possibleWeapons directly, so currentWeaponId must be in range.
    /// </summary>
    public BaseWeapon currentWeapon { get { return possibleWeapons[currentWeaponId]; } }

    public void OnDeath()
    {
        // drop the weapon
        if (!string.IsNullOrEmpty(currentWeapon.throwPrefab) && isMine)
        {
            // Only the owner spawns the dropped weapon, 1.5 units above the player, because
            // PhotonNetwork.Instantiate creates it for every client; true is passed as
            // instantiation data.
            PhotonNetwork.Instantiate(currentWeapon.throwPrefab, cachedTransform.position + Vector3.up * 1.5f, Quaternion.identity, 0, new object[] { true });
        }
        for (int i = 0; i < possibleWeapons.Length; ++ i)
        {
            possibleWeapons[i].OnDeselect(true);
        }
    }

    public void Awake()
    {
        // The order found here becomes the weapon IDs.
        possibleWeapons = gameObject.GetComponentsInChildren<BaseWeapon>();
        grenadeLauncher = gameObject.GetComponentInChildren<GrenadeWeapon>();
        
        for (int i = 0; i < possibleWeapons.Length; ++i)
        {
            possibleWeapons[i].weaponController = this;
            // Nothing is selected until RPC_SetWeapon runs.
            possibleWeapons[i].OnDeselect(true);
        }
    }

    [RPC]
    public void RPC_SetWeapon(int weaponId)
    {
        // IDs arrive over the network, so they are range-checked before indexing.
        if (!IsValidWeaponId(weaponId))
        {
            return;
        }
        previousWeaponId = currentWeaponId;
        currentWeaponId = weaponId;
        // Deselect runs before select, so choosing the current weapon again deselects and
        // reselects it; the switch event fires only for a real change.
        possibleWeapons[previousWeaponId].OnDeselect(false);
        possibleWeapons[currentWeaponId].OnSelect();
        if (currentWeaponId != previousWeaponId)
        {
            GameFacade.eventController.DispatchEvent(new eEvent(eEventType.EVENT_PLAYER_SWITCH_WEAPON, cachedTransform.position));
        }
    }


    [RPC]
    public void RPC_Shoot(int weaponId, string shootId)
    {
        if (!IsValidWeaponId(weaponId))
        {
            return;
        }
        // Only the owner's GUI is told about the shot and its interval; the shot itself runs on
        // every client.
        if (isMine)
        {
            eEvent e = new eEvent(eEventType.EVENT_USER_SHOOT_GUI);
            e.mData1 = possibleWeapons[weaponId].shootInterval;
            GameFacade.eventController.DispatchEvent(e);
        }
        possibleWeapons[weaponId].Shoot(this, shootId);
    }

    [RPC]
    public void RPC_ShowRail(string prefabPath, Vector3 target)
    {
        GameObject go = (GameObject)Instantiate(Resources.Load(prefabPath));
        RailLine line = go.GetComponent<RailLine>();
        // The line starts one unit from the shoot point toward the target: shootPoint (0,0,0) and
        // target (0,0,10) give a line from (0,0,1) to (0,0,10).
        Vector3 direction = (target - currentWeapon.shootPoint).normalized;
        line.SetPoints(currentWeapon.shootPoint + direction, target);
    }

    public void SwitchWeapon(int weaponId)
    {
        // Sent to all clients including this one, so even the local switch happens through the
        // RPC.
        photonView.RPC("RPC_SetWeapon", PhotonTargets.All, weaponId);
    }

    private bool IsValidWeaponId(int weaponId)
    {
        return possibleWeapons != null && weaponId >= 0 && weaponId < possibleWeapons.Length;
    }



    public void Update()
    {
        // Input is read only on the owning client while its player is alive.
        if (isMine && playerInfo.isAlive)
        {
            // Input is ignored while the GUI is in any state other than normal.
            if (GameGUI.instance.state != GameGUI.eState.normal)
            {
                return;
            }

            // GUI ammo counters are pushed every frame, not only on change.
            GameFacade.eventController.DispatchEvent(new eEvent(eEventType.EVENT_UPDATE_AMMO_GUI, possibleWeapons[currentWeaponId].ammoCount));
            GameFacade.eventController.DispatchEvent(new eEvent(eEventType.EVENT_UPDATE_GRENADE_GUI, grenadeLauncher.ammoCount));
            
            
            if (Input.GetKeyDown(KeyCode.G) || Input.GetMouseButtonDown(2))
            {
                if (grenadeLauncher.HasAmmo())
                {
                    grenadeLauncher.OnMouseDown();
                }
            }

            if (Input.GetMouseButtonDown(0))
            {
                possibleWeapons[currentWeaponId].OnMouseDown();
            }
            if (Input.GetMouseButtonUp(0))
            {
                possibleWeapons[currentWeaponId].OnMouseUp();
            }


            if (Input.GetMouseButtonDown(1))
            {
                possibleWeapons[currentWeaponId].OnAlternateMouseDown();
            }
            if (Input.GetMouseButtonUp(1))
            {
                possibleWeapons[currentWeaponId].OnAlternateMouseUp();
            }

            // An empty current weapon triggers a backward search for the nearest usable one,
            // wrapping around.
            if (!possibleWeapons[currentWeaponId].HasAmmo())
            {
                SwitchWeapon(GetNextWeaponId(currentWeaponId, -1));
            }

            // Scroll and number keys are exclusive per frame: only the first matching branch
            // switches. Keys 1–5 map to IDs 0–4 and are skipped when CanSwitchToWeapon rejects
            // them.
            if (Input.GetAxis("Mouse ScrollWheel") > 0)
            {
                SwitchWeapon(GetNextWeaponId(currentWeaponId, 1));
            }
            else if (Input.GetAxis("Mouse ScrollWheel") < 0)
            {
                SwitchWeapon(GetNextWeaponId(currentWeaponId, -1));
            }
            else if (Input.GetKeyDown(KeyCode.Alpha1) && CanSwitchToWeapon(0))
            {
                SwitchWeapon(0);
            }
            else if (Input.GetKeyDown(KeyCode.Alpha2) && CanSwitchToWeapon(1))
            {
                SwitchWeapon(1);
            }
            else if (Input.GetKeyDown(KeyCode.Alpha3) && CanSwitchToWeapon(2))
            {
                SwitchWeapon(2);
            }
            else if (Input.GetKeyDown(KeyCode.Alpha4) && CanSwitchToWeapon(3))
            {
                SwitchWeapon(3);
            }
            else if (Input.GetKeyDown(KeyCode.Alpha5) && CanSwitchToWeapon(4))
            {
                SwitchWeapon(4);
            }

            // Q returns to the weapon held before the last switch.
            if (Input.GetKeyDown(KeyCode.Q) && CanSwitchToWeapon(previousWeaponId))
            {
                SwitchWeapon(previousWeaponId);
            }
        }
    }

    /// <summary>
    /// A weapon is switchable when its index is in range, it has ammo and it is marked selectable.
    /// </summary>
    public bool CanSwitchToWeapon(int weaponIdx)
    {
        return weaponIdx >= 0 && 
            weaponIdx < possibleWeapons.Length 
            && possibleWeapons[weaponIdx].HasAmmo()
            && possibleWeapons[weaponIdx].selectable;
    }

    /// <summary>
    /// Steps from curId in the given direction, wrapping at both ends, until a switchable weapon is
    /// found. With 4 weapons, curId 3 and step 1, it checks 0, 1, 2 and then 3, so the starting ID
    /// is tested last.
    /// </summary>
    public int GetNextWeaponId(int curId, int step)
    {
        int result = -1;
        while (result == -1)
        {
            curId += step;
            if (curId >= possibleWeapons.Length)
            {
                curId = 0;
            }
            else if (curId < 0)
            {
                curId = possibleWeapons.Length - 1;
            }
            if (CanSwitchToWeapon(curId))
            {
                result = curId;
            }
        }

        return curId;
    }

    public override void OnPlayerJoined(PhotonPlayer player)
    {
        // Sent only to the joining player, so its copy shows the same weapon.
        photonView.RPC("RPC_SetWeapon", player, currentWeaponId); 
    }

    public override void OnReset()
    {
        foreach (BaseWeapon weapon in possibleWeapons)
        {
            // Positive ammo counts are zeroed; zero or negative ones are left unchanged.
            if (weapon.ammoCount > 0)
            {
                weapon.ammoCount = 0;
            }
        }
        if (isMine)
        {
            // Starting from −1 with step 1 searches from index 0 upward for the first switchable
            // weapon.
            SwitchWeapon(GetNextWeaponId(-1, 1));
        }
    }

    public string GetNewShootId()
    {
        // Shoot IDs join this view ID and a counter from GameFacade: view 1001 and counter 7 give
        // "1001x7".
        return photonView.viewID.ToString() + "x" + GameFacade.GetNextId().ToString();
    }

    public void AddAmmo(string weaponType, int ammoCount)
    {
        foreach (BaseWeapon weapon in possibleWeapons)
        {
            // Only the first weapon with a matching type gets the ammo, and the player switches to
            // it when it is selectable.
            if (weapon.weaponType == weaponType)
            {
                weapon.ammoCount += ammoCount;//добавление патронов
                if(weapon.selectable)
                {
                    SwitchWeapon(weapon.weaponId);
                }
                break;
            }
        }
    }

    public void OnUpdateSkin(Material skin)
    {
        for (int i = 0; i < possibleWeapons.Length; ++i)
        {
            // Hands the new skin material to every weapon.
            possibleWeapons[i].OnUpdateSkin(skin);
        }
    }
}
