/*
 * Runs the main menu. Panels slide between their recorded positions and a hidden spot below them.
 * The player name is loaded from and saved to PlayerPrefs, and a Photon connection opens on start.
 * A coroutine refreshes the room table every 1.5 seconds. Creating or joining a room ends in
 * MoveToGameScene, which loads the game scene. Entries in controllablePanels and panelOrigins
 * share indices, so Awake fills both lists together before any panel moves.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

internal class MenuController : MonoBehaviour {
    private const float tween_time = 2.0f;
    /// <summary>
    /// A hidden panel sits 2 world units below its origin, with no sideways shift.
    /// </summary>
    private const int menu_screen_offset_x = 0;
    private const int menu_screen_offset_y = -2;
    public RoomInfo[] roomList;
    public GameObject playerSettingsPanel;
    public GameObject mainPanel;
    public GameObject optionsPanel;
    public GameObject lobbyPanel;
    public UIInput playerNameInput;
    public RoomListTable roomListTable;
    public List<GameObject> controllablePanels = new List<GameObject>();
    public List<Vector3> panelOrigins = new List<Vector3>();

    /// <summary>
    /// Moves the given panel back to its recorded origin. When hideOthers is set, every other panel
    /// except excludePanel slides to its origin plus the offset. When hideOthers is false, the
    /// other panels stay where they are. Reading panelOrigins by i relies on Awake having added the
    /// entries in the same order.
    /// </summary>
    public void ShowPanel(GameObject panel, bool hideOthers = true, GameObject excludePanel = null) {
        for (int i = 0; i < controllablePanels.Count; i++) {
            if(controllablePanels[i] != panel && hideOthers && controllablePanels[i] != excludePanel)
                iTween.MoveTo(controllablePanels[i], iTween.Hash("position", panelOrigins[i] + Vector3.right * menu_screen_offset_x + Vector3.up * menu_screen_offset_y, "time", tween_time));
            else if(panel == controllablePanels[i]) {
                iTween.MoveTo(panel, iTween.Hash("position", panelOrigins[i], "time", tween_time));
            }
        }
    }

    public void ShowLobby() {
        ShowPanel(lobbyPanel);
    }

    public void ShowOptions() {
        ShowPanel(optionsPanel);
    }

    public void ShowMain() {
        // Shows the main panel without hiding the settings panel, then brings the settings panel
        // back too, so both end up visible.
        ShowPanel(mainPanel, true, playerSettingsPanel);
        ShowPanel(playerSettingsPanel, false);
    }

    public void Awake() {
        // The fallback name is "Guest" plus a number from 1000 to 9998, because the int overload
        // of Random.Range excludes its upper bound.
        playerNameInput.text = PlayerPrefs.GetString("playerName", "Guest" + UnityEngine.Random.Range(1000, 9999));

        controllablePanels.Add(playerSettingsPanel);
        controllablePanels.Add(mainPanel);
        controllablePanels.Add(lobbyPanel);
        controllablePanels.Add(optionsPanel);

        // Each panel is switched on and its current position is stored as its shown position.
        // ShowMain then slides away every panel except the main and settings panels.
        for (int i = 0; i < controllablePanels.Count; i++) {
            controllablePanels[i].SetActive(true);
            panelOrigins.Add(controllablePanels[i].transform.position);
        }
        ShowMain();

        if (!PhotonNetwork.connected) {
            PhotonNetwork.ConnectUsingSettings("1.0");
        }

        if (string.IsNullOrEmpty(PhotonNetwork.playerName)) {
            PhotonNetwork.playerName = "Guest" + UnityEngine.Random.Range(1, 9999);
        }
        // Started by name, so StopCoroutine with the same string can stop it. Until then it loops
        // forever.
        StartCoroutine("_SetupRoomList");
    }

    IEnumerator _SetupRoomList() {
        while (true) {
            SetupRoomList();
            yield return new WaitForSeconds(1.5f);
        }
    }

    public void OnSubmitPlayerName() {
        // An empty name is not saved, so the previously stored name stays in place.
        if(playerNameInput.text.Length > 0)
            PlayerPrefs.SetString("playerName", playerNameInput.text);
    }

    public void OnPlayButton() {
        ShowLobby();
    }

    public void OnOptionsButton() {
        ShowOptions();
    }

    public void OnCreditsButton() {
    }

    public void OnLobbyCreateRoomButton() {
        DialogMessage.ShowPrompt("Input name of new room", PlayerPrefs.GetString("playerName", "Guest" + UnityEngine.Random.Range(1000, 9000)), OnLobbyCreateRoomButtonConfirm);
    }

    public void OnLobbyCreateRoomButtonConfirm(bool result, string roomName) {
        if (result) {
            RoomInfo[] rooms = PhotonNetwork.GetRoomList();
            foreach (RoomInfo room in rooms) {
                // Each listed room name is compared with the trimmed input, so " Arena " matches
                // an existing room called "Arena".
                if (room.name == roomName.Trim()) {
                    DialogMessage.ShowMessage("Room with this name already exists!");
                    return;
                }
            }
            PhotonNetwork.CreateRoom(roomName, true, true, 0, new Hashtable() { { "roundTime", GameFacade.ROUND_LENGTH }, { "minPlayers", 2 }, { "gamemode", GameLogicManager.eGameMode.deathmatch } }, null);
        }
    }

    public void OnLobbyBackButton() {
        ShowMain();
    }
    public void OnLobbyJoinRandomButton() {
        PhotonNetwork.JoinRandomRoom();
    }

    public void OnExitButton() {
        DialogMessage.ShowConfirm("Are you sure?", OnExitButtonConfirm);
    }

    public void OnExitButtonConfirm(bool result) {
        if (result) {
            Application.Quit();
        }
    }

    public void OnOptionsCancelButton() {
        ShowMain();
    }
    public void OnOptionsApplyButton() {
        ShowMain();
    }

    //PHOTON 

    void OnJoinedRoom() {
        // Both this callback and OnCreatedRoom start MoveToGameScene. The message-queue check
        // inside it lets only the first run load the scene.
        StartCoroutine(MoveToGameScene());
    }

    void OnCreatedRoom() {
        Debug.Log("OnCreatedRoom");
        StartCoroutine(MoveToGameScene());
    }

    void OnDisconnectedFromPhoton() {
        Debug.Log("Disconnected from Photon.");
    }

    void OnFailedToConnectToPhoton(object parameters) {
        Debug.Log("OnFailedToConnectToPhoton. StatusCode: " + parameters);
    }


    private IEnumerator MoveToGameScene() {
        Debug.Log("MoveToGameScene");
        while (PhotonNetwork.room == null) {
            yield return 0;
        }
        if (!PhotonNetwork.isMessageQueueRunning) yield break; // the other callback's load has begun
        Debug.Log("Level loading: gametest");
        // Pausing the queue stops Photon from handling incoming messages while the scene changes,
        // until the flag is set back to true.
        PhotonNetwork.isMessageQueueRunning = false;
        Application.LoadLevel("gametest");
    }

    public void SetupRoomList() {
        roomList = PhotonNetwork.GetRoomList();
        roomListTable.UpdateRooms(roomList);
    }
}
