/*
 * Lobby window for starting a Photon match. On show it restores the saved model and skin for
 * preview and creates a pin for a private room; each frame it refreshes player, room and ping
 * figures. Quick play joins a random room and creates an unnamed one for up to 6 players if none
 * is found. Private rooms are created or joined by pin. The Photon success callbacks load the
 * room's map.
 */
using UnityEngine;
using System.Collections;

class UIMatch : UIWindow {

    public const string PREFAB_PATH = "UI/UIMatch";

    public UILabel playersOnlineLabel;
    public UILabel pingLabel;
    public UILabel roomsOnlineLabel;
    public UILabel pinLabel;
    public UIInput inputPin;
    public GameObject[] models;
    public Material[] skins;

    public UICheckbox visibleCheckbox;

    protected string infoLabelOriginal = string.Empty;

    public override void OnWindowShow() {
        base.OnWindowShow();

        // When no skin was saved, one from 0 to 6 is picked at random and saved at once, so later
        // visits keep it.
        int skin = GameFacade.dataStorage.GetInt(DataStorage.KEY_PLAYER_SKIN, Random.Range(0, 7));
        GameFacade.dataStorage.SetInt(DataStorage.KEY_PLAYER_SKIN, skin);

        int model = GameFacade.dataStorage.GetInt(DataStorage.KEY_PLAYER_MODEL, 0);

        // Every model except the saved index is deactivated, and all of them get the skin. A saved
        // index outside the array leaves every model hidden.
        for (int i=0; i<models.Length; i++) {
            if (i != model) {
                models[i].SetActive(false);
            }
            models[i].GetComponent<UIModel>().SetSkin(skin);
        }

        // Random.Range with ints excludes the upper bound, so the pin is 100000 to 999998, always
        // six digits, which matches the length check in OnJoinPrivateButton.
        pinLabel.text = Random.Range(100000, 999999).ToString();
    }

    public void Update() {
        playersOnlineLabel.text = "Players online: " + PhotonNetwork.countOfPlayers;
        roomsOnlineLabel.text = "Rooms online: " + PhotonNetwork.countOfRooms;
        pingLabel.text = "[PING " + PhotonNetwork.GetPing() + "ms]";
    }

    public void OnQuickPlayButton() {
        PhotonNetwork.JoinRandomRoom();
        GameFacade.windowManager.HideCurrentWindow();
        GameFacade.dialogManager.ShowStatus("Join random room");
    }

    public void OnPhotonRandomJoinFailed() {
        Hashtable roomProperty = new Hashtable();
        roomProperty.Add("roundTime", GameFacade.ROUND_LENGTH);
        roomProperty.Add("minPlayers", 2);
        roomProperty.Add("map", GameFacade.GetRandomMap());
        roomProperty.Add("gamemode", GameLogicManager.eGameMode.deathmatch);

        PhotonNetwork.CreateRoom(null, true, true, 6, roomProperty, null);
        GameFacade.dialogManager.ShowStatus("Create random room");
    }

    public void OnPhotonJoinRoomFailed() {
        GameFacade.windowManager.ShowCurrentWindow();
        GameFacade.dialogManager.ShowMessage("Error: room is full or doesn't exists");
    }

    public void OnCreatePrivateButton() {
        Hashtable roomProperty = new Hashtable();
        roomProperty.Add("roundTime", GameFacade.ROUND_LENGTH);
        roomProperty.Add("minPlayers", 2);
        roomProperty.Add("map", GameFacade.GetRandomMap());
        roomProperty.Add("gamemode", GameLogicManager.eGameMode.deathmatch);

        // The pin is the room name, so other players join with the same six digits. The checkbox
        // decides whether the room is listed in the lobby.
        PhotonNetwork.CreateRoom(pinLabel.text, visibleCheckbox.isChecked, true, 6, roomProperty, null);

        GameFacade.windowManager.HideCurrentWindow();
        GameFacade.dialogManager.ShowStatus("Create room");
    }

    public void OnPhotonCreateRoomFailed() {
        GameFacade.dialogManager.ShowMessage("Failed to create room!");
        GameFacade.windowManager.ShowCurrentWindow();
    }

    public void OnJoinPrivateButton() {
        if (inputPin.text.Length == 6) {
            PhotonNetwork.JoinRoom(inputPin.text);
            GameFacade.dialogManager.ShowStatus("Join private match");
        } else {
            GameFacade.dialogManager.ShowMessage("Incorrect pin code!");
        }
    }

    public void OnJoinPrivateButtonCallback(bool result, string text) {
        if (result) {
            PhotonNetwork.JoinRoom(text);
        }
    }

    void OnJoinedRoom() {
        StartCoroutine(MoveToGameScene());
    }

    void OnCreatedRoom() {        
        StartCoroutine(MoveToGameScene());        
    }

    /// <summary>
    /// Both room callbacks start this coroutine, so two copies may run. Each waits until the room
    /// object exists. The first one stops the message queue, so no network messages are handled
    /// while the scene named by the room's "map" property loads.
    /// </summary>
    IEnumerator MoveToGameScene() {
        while (PhotonNetwork.room == null) {
            yield return null;
        }
        if (!PhotonNetwork.isMessageQueueRunning) yield break; // the other callback's load has begun
        PhotonNetwork.isMessageQueueRunning = false;
        GameFacade.LoadScene((string)PhotonNetwork.room.customProperties["map"]);
    }

    public void OnBackButton() {
        GameFacade.windowManager.ShowWindow(UIMainMenuWindow.PREFAB_PATH, false);
    }

	public void OnCustomize(){
		GameFacade.windowManager.ShowWindow(UICustomizeCharacter.PREFAB_PATH, false);
	}
}
