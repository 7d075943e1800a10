/*
 * Runs the round cycle warmup, preparestart, round, preparefinish, finished, then back to warmup.
 * Only the master client advances the state in Update, broadcasting SwitchState as a buffered RPC
 * with its Photon time so every client shares the same state and start time. SwitchState turns
 * each state into an event on GameFacade.eventController. A player who joins later gets the
 * current state through Sync. The class also picks spawn points, balances teams and works out
 * scores and the winner.
 */
using UnityEngine;
using System.Collections;

class GameLogicManager : Photon.MonoBehaviour
{
    public enum eState
    {
        warmup = 0,
        preparestart = 1,
        round = 2,
        preparefinish = 3,
        finished = 4
    }

    public enum eGameMode
    {
        deathmatch = 0,
        teamdeathmatch = 1,
    }

    public bool switchMap = false;
    public eGameMode gameMode;
    public eState state;
    /// <summary>
    /// Photon time at which the current state began; every timing check measures from here.
    /// </summary>
    public double latestStateTime;
    public int roundLength;
    public int minPlayers;

    /// <summary>
    /// Seconds spent in preparestart and preparefinish, and the minimum warmup length.
    /// </summary>
    public const int wait_between_states = 4;
    public const int wait_between_rounds = 15;

	//----------------------------------------------
	public double estimatedTime{
		get{
			// Always measured against roundLength: with roundLength 300 and 120 seconds since the
			// last state change, this gives 180.
			return roundLength - (PhotonNetwork.time - latestStateTime);
		}
	}

    //-----------------------------------------------
    public int GetNextTeamId()
    {
        GameObject[] gos = GameObject.FindGameObjectsWithTag("Player");

        int t0 = 0;
        int t1 = 0;

        for (int i = 0; i < gos.Length; i++) {
            PlayerInfo pi = gos[i].GetComponent<PlayerInfo>();
            // Players with any other team id are not counted.
            if (pi.teamId == 0) t0++;
            if (pi.teamId == 1) t1++;
        }

        // Only a strictly larger team 0 sends the player to team 1, so ties go to team 0; 3
        // against 2 gives 1.
        if (t0 > t1) {
            return 1;
        }
        else {
            return 0;
        }
    }

    //-----------------------------------------------
    public void Awake(){
        if (PhotonNetwork.room != null)
        {
            // The casts throw unless the room stores these properties as ints.
            roundLength = (int)PhotonNetwork.room.customProperties[GameFacade.ROOM_PROPERTY_ROUND_TIME];
            minPlayers = (int)PhotonNetwork.room.customProperties[GameFacade.ROOM_PROPERTY_MIN_PLAYERS];
            gameMode = (eGameMode)(int)PhotonNetwork.room.customProperties[GameFacade.ROOM_PROPERTY_GAME_MODE];
        }

        // With no room, roundLength and minPlayers stay at their serialized values and timing
        // starts now.
        latestStateTime = PhotonNetwork.time;
    }

    //----------------------------------------------
    public void Start()
    {
        // Warmup is announced locally only; later states arrive through SwitchState.
        eEvent e = new eEvent(eEventType.EVENT_ROUND_WARMUP);
        e.mData1 = PhotonNetwork.time;
        GameFacade.eventController.DispatchEvent(e);
    }

    //---------------------------------------------
    public Vector3 GetRandomSpawnPoint(PlayerController player)
    {
        GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
        GameObject[] goSpawns = GameObject.FindGameObjectsWithTag("Respawn");

        if (goSpawns.Length > 0)
        {
            float farestDistance = 0;
            // Kept when no spawn has a nearer player further away than 0, and returned directly
            // when there is no player to place.
            int randomSpawn = Random.Range(0,goSpawns.Length);

            //can't find the player in case of new players
            if (player == null) return goSpawns[randomSpawn].transform.position;

            // Picks the spawn whose nearest other player is farthest away: spawns with nearest
            // players 5 and 12 units off give the second one. With no other players each distance
            // stays at float.MaxValue, so the first spawn wins.
            for (int i = 0; i < goSpawns.Length; i++)
            {
                float nearestDistance = float.MaxValue;
                for (int j = 0; j < players.Length; j++)
                {
                    if (player != null && player.gameObject == players[j]) continue;

                    float dist = (players[j].transform.position - goSpawns[i].transform.position).magnitude;
                    if (dist < nearestDistance)
                    {
                        nearestDistance = dist;
                    }
                }

                if (nearestDistance > farestDistance)
                {
                    farestDistance = nearestDistance;
                    randomSpawn = i;
                }
            }

            return goSpawns[randomSpawn].transform.position;
        }
        else
        {
            // Without Respawn-tagged objects every player spawns at the world origin.
            return Vector3.zero;
        }
    }

    //---------------------------------------------
    void Update()
    {
        // Only the master client drives the state machine; other clients just receive the
        // SwitchState RPCs.
        if (PhotonNetwork.isMasterClient && photonView.isMine)
        {
            switch (state)
            {
                case eState.warmup:
                    // Warmup ends only when enough players are in the room and more than
                    // wait_between_states seconds have passed.
                    if (PhotonNetwork.room.playerCount >= minPlayers && PhotonNetwork.time - latestStateTime > wait_between_states )
                    {
                        photonView.RPC("SwitchState", PhotonTargets.AllBuffered, (int)eState.preparestart, PhotonNetwork.time);

                        // switchMap is set when a round finishes, so after the first completed
                        // round every warmup exit also moves all clients to the next map in the
                        // rotation.
                        if (switchMap && PhotonNetwork.isMasterClient)
                        {
                            Hashtable roomProperties = PhotonNetwork.room.customProperties;
                            // The next map follows the currently loaded level name; an unknown
                            // name restarts at the first map.
                            roomProperties[GameFacade.ROOM_PROPERTY_MAP_NAME] = GameFacade.GetNextMap(Application.loadedLevelName);
                            PhotonNetwork.room.SetCustomProperties(roomProperties);
                            photonView.RPC("RPC_SwitchMap", PhotonTargets.All, (string)PhotonNetwork.room.customProperties[GameFacade.ROOM_PROPERTY_MAP_NAME]);
                        }
                    }
                break;

                case eState.preparestart:
                    if (PhotonNetwork.time - latestStateTime >= wait_between_states)
                        photonView.RPC("SwitchState", PhotonTargets.AllBuffered, (int)eState.round, PhotonNetwork.time);
                break;

                case eState.round:
                    // For example, a round starting at Photon time 1000 with roundLength 300 ends
                    // once the time reaches 1300.
                    if (PhotonNetwork.time - latestStateTime >= roundLength)
                        {
                            photonView.RPC("SwitchState", PhotonTargets.AllBuffered, (int)eState.preparefinish, PhotonNetwork.time);
                        }
                break;

                case eState.preparefinish:
                    if (PhotonNetwork.time - latestStateTime >= wait_between_states)
                        photonView.RPC("SwitchState", PhotonTargets.AllBuffered, (int)eState.finished, PhotonNetwork.time);
                break;

                case eState.finished:
                    // Finished lasts wait_between_rounds seconds, longer than the other pauses,
                    // before warmup returns.
                    if (PhotonNetwork.time - latestStateTime >= wait_between_rounds)
                        {
                        photonView.RPC("SwitchState", PhotonTargets.AllBuffered, (int)eState.warmup, PhotonNetwork.time);
                        }
                break;
            } 
        }
    }

    //----------------------------------------
    [RPC]
    public void RPC_RequestTeam(int viewId)
    {
        // The team is chosen on the client that runs this RPC, and RPC_SetTeam then goes to every
        // copy of the requesting view.
        PhotonView.Find(viewId).RPC("RPC_SetTeam", PhotonTargets.All, GetNextTeamId());
    }

    //---------------------------------------
    [RPC]
    public void SwitchState(int newState, double time)
    {
        state = (eState)newState;
        latestStateTime = time;

        // The initial type is replaced below for every eState value.
        eEvent e = new eEvent(eEventType.EVENT_ROUND_FINISH);
        e.mData1 = time;

        switch (state)
        {
            case eState.warmup:
                e.mType = eEventType.EVENT_ROUND_WARMUP;
            break;
            case eState.preparestart:
                e.mType = eEventType.EVENT_ROUND_PREPARESTART;
            break;
            case eState.preparefinish:
                e.mType = eEventType.EVENT_ROUND_PREPAREFINISH;
            break;
            case eState.finished:
                e.mType = eEventType.EVENT_ROUND_FINISH;
                // Marks that the next warmup exit should switch maps.
                switchMap = true;
            break;
            case eState.round:
                e.mType = eEventType.EVENT_ROUND_START;
            break;
        }

        GameFacade.eventController.DispatchEvent(e);
    }

    //-------------------------------------
    public int GetTeamScore(int teamId)
    {
         GameObject[] gos = GameObject.FindGameObjectsWithTag("Player");

        int count = 0;
        for (int i = 0; i < gos.Length; i++) {
            PlayerInfo p = gos[i].GetComponent<PlayerInfo>();
            // Team score is the sum of kills this round by the team's players.
            if (p.teamId == teamId)
                count += p.killsInRound;
        }
        return count;
    }

    //-------------------------------------
    public string GetWinner()
    {

        if (gameMode == eGameMode.deathmatch)
        {
            GameObject[] gos = GameObject.FindGameObjectsWithTag("Player");

            // Starting at -1 ensures the first player examined is always taken, even with zero
            // kills; no players gives an empty string.
            int mostKills = -1;
            int minDeaths = -1;
            string nick = string.Empty;

            for (int i = 0; i < gos.Length; i++) {
                PlayerInfo p = gos[i].GetComponent<PlayerInfo>();

                // Ties on kills go to fewer deaths: 5 kills with 3 deaths loses to 5 kills with 1
                // death.
                if (p.killsInRound > mostKills || (p.killsInRound == mostKills && p.deathInRound < minDeaths))
                {
                    mostKills = p.killsInRound;
                    minDeaths = p.deathInRound;
                    
                    nick = p.photonView.owner.name;
                }
            }

            return nick;
        }
        else
        {
            // Team 0 wins only with a strictly higher score, so a tie names the red team.
            if (GetTeamScore(0) > GetTeamScore(1)) return "Blue team";
            else return "Red team";
        }
    }

    //------------------------------------------------
    public bool IsRoundActive(){
        // Preparefinish counts as active, so the round stays active for its closing seconds.
        return state == eState.round || state == eState.preparefinish;
    }

    //--------------------------------------------
    public void OnPhotonPlayerConnected(PhotonPlayer player)
    {
        if (PhotonNetwork.isMasterClient)
        {
            // Sends the state to the new player alone; minPlayers and gameMode are not included
            // because Awake reads them from the room.
            photonView.RPC("Sync", player, Serialize());
        }
    }

    //---------------------------------------------
    [RPC]
    public void Sync(Hashtable hash)
    {
        Deserialize(hash);
    }

    //----------------------------------------------
    [RPC]
    public void RPC_SwitchMap(string map)
    {
        GameFacade.LoadScene(map);
    }

    //-----------------------------------------
    public void Deserialize(Hashtable hash)
    {
        state = (eState)(int)hash["state"];
        latestStateTime = (double)hash["latestStateTime"];
        roundLength = (int)hash["roundLength"];

        // Calling SwitchState again raises the event for the received state, so listeners on the
        // joining client catch up.
        SwitchState((int)state, latestStateTime);
    }

    //------------------------------------
    public Hashtable Serialize()
    {
        Hashtable ht = new Hashtable();
        ht.Add("state", state);
        ht.Add("latestStateTime", latestStateTime);
        ht.Add("roundLength", roundLength);
        return ht;
    }
}
