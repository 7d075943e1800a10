/*
 * Immediate-mode Photon lobby. Awake starts the connection and makes sure a player name exists.
 * OnGUI redraws every frame, showing connection status and a retry button until connected, then a
 * centred panel to edit the name, create or join a named room, join a random room or pick one from
 * the list. When Photon reports a created or joined room, a coroutine waits for the room, pauses
 * the network message queue and loads the "gametest" scene.
 */
using UnityEngine;
using System.Collections;

public class LobbyGUI : MonoBehaviour
{
    /// <summary>
    /// Set by OnFailedToConnectToPhoton; while true the offline view shows server details and a Try
    /// Again button, which clears it and reconnects.
    /// </summary>
    private bool connectFailed=false;
    private string roomName = "myRoom";
    private Vector2 scrollPos = Vector2.zero;

    private void Awake()
    {
        if (!PhotonNetwork.connected)
        {
            // Skipped when a connection already exists, so coming back to this scene does not
            // start a second one.
            PhotonNetwork.ConnectUsingSettings("1.0"); // this one is "vital"
        }

        if (string.IsNullOrEmpty(PhotonNetwork.playerName))
        {
            // Random.Range with ints excludes the upper bound, giving names from Guest1 to
            // Guest9998.
            PhotonNetwork.playerName = "Guest" + UnityEngine.Random.Range(1, 9999);
        }
    }

    private void OnGUI()
    {
        if (!PhotonNetwork.connected)
        {
            if (PhotonNetwork.connectionState == ConnectionState.Connecting)
            {
                GUILayout.Label("Connecting " + PhotonNetwork.PhotonServerSettings.ServerAddress);
                GUILayout.Label(Time.time.ToString());
            }
            else
            {
                GUILayout.Label("Not connected. Check console output.");
            }

            if(connectFailed)
            {
                GUILayout.Label("Connection failed. Check setup and use Setup Wizard to fix configuration.");
                GUILayout.Label(string.Format("Server: {0}:{1}", new object[]
				{
					PhotonNetwork.PhotonServerSettings.ServerAddress, PhotonNetwork.PhotonServerSettings.ServerPort
				}));
				GUILayout.Label("AppId: " + PhotonNetwork.PhotonServerSettings.AppID);
				if (GUILayout.Button("Try Again", new GUILayoutOption[]
				{
					GUILayout.Width(100f)
				}))
				{                   
					this.connectFailed = false;
					PhotonNetwork.ConnectUsingSettings("1.0");
				}
            }

            return;
        }


        GUI.skin.box.fontStyle = FontStyle.Bold;
        // The box is 400 by 300 and centred horizontally; its top is computed with a height of
        // 350, which puts it 25 pixels above true centre, e.g. on 1280x720 it sits at (440, 185).
        // The layout area uses the same rectangle so the controls sit inside the box.
        GUI.Box(new Rect((Screen.width - 400) / 2, (Screen.height - 350) / 2, 400f, 300f), "Join or Create a Room");
        GUILayout.BeginArea(new Rect((Screen.width - 400) / 2, (Screen.height - 350) / 2, 400f, 300f));
        GUILayout.Space(25f);
        GUILayout.BeginHorizontal(new GUILayoutOption[0]);
        GUILayout.Label("Player name:", new GUILayoutOption[]
        {
            GUILayout.Width(100f)
        });
        PhotonNetwork.playerName = GUILayout.TextField(PhotonNetwork.playerName, new GUILayoutOption[0]);
        GUILayout.Space(105f);
        // GUI.changed reports a change by any control drawn so far in this pass, and here only the
        // name field has been drawn, so the name is saved to PlayerPrefs as it is typed.
        if (GUI.changed)
        {
            PlayerPrefs.SetString("playerName", PhotonNetwork.playerName);
        }
        GUILayout.EndHorizontal();
        GUILayout.Space(15f);
        GUILayout.BeginHorizontal(new GUILayoutOption[0]);
        GUILayout.Label("Roomname:", new GUILayoutOption[] 
        {
            GUILayout.Width(100f)
        });
        roomName = GUILayout.TextField(roomName, new GUILayoutOption[0]);
        if (GUILayout.Button("Create Room", new GUILayoutOption[]
        {
            GUILayout.Width(100f)
        }))
        {
            // Creates a room with custom properties for round length, a minimum of two players and
            // deathmatch mode; entering the game is left to the callbacks below.
            PhotonNetwork.CreateRoom(roomName, true, true, 10, new Hashtable() { { "roundTime", GameFacade.ROUND_LENGTH }, { "minPlayers", 2 }, { "gamemode", GameLogicManager.eGameMode.deathmatch } }, null);
        }
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal(new GUILayoutOption[0]);
        GUILayout.FlexibleSpace();
        if (GUILayout.Button("Join Room", new GUILayoutOption[]
        {
            GUILayout.Width(100f)
        }))
        {
            PhotonNetwork.JoinRoom(roomName);
        }
        GUILayout.EndHorizontal();
        GUILayout.Space(15f);
        GUILayout.BeginHorizontal(new GUILayoutOption[0]);
        GUILayout.Label(PhotonNetwork.countOfPlayers + " users are online in " + PhotonNetwork.countOfRooms + " rooms.", new GUILayoutOption[0]);
        GUILayout.FlexibleSpace();
        if (GUILayout.Button("Join Random", new GUILayoutOption[]
        {
            GUILayout.Width(100f)
        }))
        {
            PhotonNetwork.JoinRandomRoom();
        }
        GUILayout.EndHorizontal();
        GUILayout.Space(15f);
        // The room list is fetched again for each use; each row joins by its listed room name.
        if (PhotonNetwork.GetRoomList().Length == 0)
        {
            GUILayout.Label("Currently no games are available.", new GUILayoutOption[0]);
            GUILayout.Label("Rooms will be listed here, when they become available.", new GUILayoutOption[0]);
        }
        else
        {
            GUILayout.Label(PhotonNetwork.GetRoomList().Length + " currently available. Join either:", new GUILayoutOption[0]);
            this.scrollPos = GUILayout.BeginScrollView(this.scrollPos, new GUILayoutOption[0]);
            RoomInfo[] rooms = PhotonNetwork.GetRoomList();
            for (int i = 0; i < rooms.Length; i++)
            {
				RoomInfo roomInfo = rooms[i];
                GUILayout.BeginHorizontal(new GUILayoutOption[0]);
                GUILayout.Label(roomInfo.name + " " + roomInfo.playerCount + "/" + roomInfo.maxPlayers, new GUILayoutOption[0]);
                if (GUILayout.Button("Join", new GUILayoutOption[0]))
                {
                    PhotonNetwork.JoinRoom(roomInfo.name);
                }
                GUILayout.EndHorizontal();
            }
            GUILayout.EndScrollView();
        }
        GUILayout.EndArea();
    }

    private void OnJoinedRoom()
    {
        StartCoroutine(MoveToGameScene());
    }

    /// <summary>
    /// If both this and OnJoinedRoom fire, two coroutines start, and MoveToGameScene lets only one
    /// of them load the scene.
    /// </summary>
    private void OnCreatedRoom()
    {
        Debug.Log("OnCreatedRoom");
        StartCoroutine(MoveToGameScene());
    }

    private void OnDisconnectedFromPhoton()
    {
        Debug.Log("Disconnected from Photon.");
    }

    private void OnFailedToConnectToPhoton(object parameters)
    {
        this.connectFailed = true;
        Debug.Log("OnFailedToConnectToPhoton. StatusCode: " + parameters);
    }

    private IEnumerator MoveToGameScene()
    {
        Debug.Log("MoveToGameScene");
        // Waits frame by frame until Photon reports a current room.
        while (PhotonNetwork.room == null)
        {
            yield return 0;
        }
        if (!PhotonNetwork.isMessageQueueRunning) yield break; // the other callback's load has begun

        Debug.Log("Level loading: gametest");

        // Pausing the queue holds incoming network messages while the scene loads; it is also the
        // flag checked above, so a second coroutine stops there.
        PhotonNetwork.isMessageQueueRunning = false; //Будет выключено при подключении к раунду
        Application.LoadLevel("gametest");
    }

}
