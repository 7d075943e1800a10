/*
 * Runs a round loop over Photon. On load it spawns the local player. The master client, when it
 * owns this view, moves rounds through warmup, running and finished by sending buffered RPCs that
 * every client executes. Round timing uses PhotonNetwork.time, so all clients share the start time
 * passed to RoundStart. Connection and room callbacks either log or send the client to the main
 * menu, and the master announces joins, leaves and round changes through MagicChat service
 * messages.
 */
using UnityEngine;

public class MagicGameManager : Photon.MonoBehaviour
{
    public enum eGameState { warmup, running, finished };
    public eGameState gameState;
    public double roundStartedTime;
    public double roundLengthTime = 300;
    public string playerPrefab;
    public int minPlayers = 2;
    public PhotonView localPlayer;

    public void Awake()
    {
        // Without a connection, the scene is left for the main menu before anything spawns.
        if (!PhotonNetwork.connected)
        {
            Application.LoadLevel("mainmenu");
            return;
        }
        // Turns on Photon message dispatch so incoming RPCs are processed in this scene.
        PhotonNetwork.isMessageQueueRunning = true;
        // The player prefab is instantiated over the network, so each client gets a copy; only
        // this client's view is kept here.
        localPlayer = PhotonNetwork.Instantiate(playerPrefab, GameFacade.gameLogicManager.GetRandomSpawnPoint(null), Quaternion.identity, 0).GetComponent<PhotonView>();
        Screen.lockCursor = true;
        Screen.showCursor = false;
    }
    
    public static Vector3 GetRandomSpawnPoint()
    {
        // Returns the fixed point (0, 5, 0).
        return Vector3.zero + Vector3.up * 5f;
    }

    public void Update()
    {
        // Only the master client that owns this view drives round changes. AllBuffered RPCs are
        // also replayed to players who join later.
        if (PhotonNetwork.isMasterClient && photonView.isMine)
        {
            if (gameState == eGameState.running)
            {
                // For example, with a start at 1000 and a length of 300, RoundEnd is sent once
                // network time passes 1300.
                if (PhotonNetwork.time - roundStartedTime > roundLengthTime)
                {
                    photonView.RPC("RoundEnd", PhotonTargets.AllBuffered);
                }
            }
            else
            {
                if(gameState == eGameState.warmup)
                {
                    // Warmup ends as soon as the room holds at least minPlayers.
                    if (PhotonNetwork.room.playerCount >= minPlayers)
                    {
                        photonView.RPC("RoundStart", PhotonTargets.AllBuffered, PhotonNetwork.time);
                    }
                }
                else
                {
                    if (gameState == eGameState.finished)
                    {
                        photonView.RPC("RoundFinished", PhotonTargets.AllBuffered);
                    }
                }
            }
        }
    }

    public void OnGUI()
    {
        if (GUILayout.Button("Return to Lobby"))
        {
            PhotonNetwork.LeaveRoom();
        }       
    }

    public void OnLeftRoom()
    {
        Debug.Log("OnLeftRoom (local)");
        Application.LoadLevel("mainmenu");
    }

    public void OnMasterClientSwitched(PhotonPlayer player)
    {
        Debug.Log("OnMasterClientSwitched: " + player);
    }

    public void OnDisconnectedFromPhoton()
    {
        Debug.Log("OnDisconnectedFromPhoton");
        // Reloads the current scene; Awake then sends the client to the main menu because it is no
        // longer connected.
        Application.LoadLevel(Application.loadedLevelName);
    }

    public void OnPhotonPlayerConnected(PhotonPlayer player)
    {
    if (PhotonNetwork.isMasterClient)
        {
    // Only the master announces, so each join is reported once.
    MagicChat.SP.SendService (PhotonTargets.AllBuffered, "New player jointd the room: " + player.name);
        }
    }

    public void OnPhotonPlayerDisconnected(PhotonPlayer player)
    {
    if (PhotonNetwork.isMasterClient) {
    MagicChat.SP.SendService (PhotonTargets.AllBuffered, "Player disconnected: " + player.name);
        }
    }

    public void OnReceivedRoomList()
    {
    Debug.Log ("OnReceivedRoomList");
    }

    public void OnReceivedRoomListUpdate()
    {
    Debug.Log ("OnReceivedRoomListUpdate");
    }

    public void OnConnectedToPhoton()
    {
    Debug.Log ("OnConnectedToPhoton");
    }

    public void OnFailedToConnectToPhoton()
    {
    Debug.Log ("OnFailedToConnectToPhoton");
    }

    public void OnPhotonInstantiate(PhotonMessageInfo info)
    {
        Debug.Log("OnPhotonInstantiate " + info.sender);
    }

    [RPC]
    public void RoundStart(double time)
    {
        if (PhotonNetwork.isMasterClient)
        {
            MagicChat.SP.SendService(PhotonTargets.AllBuffered, "Round started");
        }
        // Runs on every client. It records the shared start time, marks the round running and
        // respawns this client's player at the fixed spawn point on all clients.
        roundStartedTime = time;
        gameState = eGameState.running;
        localPlayer.RPC("Respawn", PhotonTargets.All, GetRandomSpawnPoint());
    }

    [RPC]
    public void RoundEnd()
    {
        if (PhotonNetwork.isMasterClient)
        {
            MagicChat.SP.SendService(PhotonTargets.AllBuffered, "Round ended");
        }
        gameState = eGameState.finished;
    }

    [RPC]
    public void RoundFinished()
    {

    }
}
