/*
 * Lobby window with a nickname field; each frame the player and room counts are written into the
 * info label's %1 and %2 placeholders. Quick play joins a random room, and creates an unnamed
 * public room if none exists. Private rooms go through DialogManager: one dialog gives a
 * four-digit code and a visibility choice, and a prompt asks for a code to join. A join or
 * creation loads the fixed scene "gametest".
 */
using System.Collections;

class UIMatchMakingWindow : UIWindow {

	public const string PREFAB_PATH = "UI/UIMatchMaking";

	public UIInput nicknameInput;
	public UILabel infoLabel;

	protected string infoLabelOriginal = string.Empty;

	public override void OnWindowShow() {
		base.OnWindowShow();

		// With no saved name, the field gets "Guest" plus a number from 1000 to 9998. This default
		// is not written back to storage.
		nicknameInput.text = GameFacade.dataStorage.GetString(DataStorage.KEY_PLAYER_NAME, "Guest" + UnityEngine.Random.Range(1000, 9999).ToString());
		// The template is kept because Update overwrites the label every frame; without it, the
		// placeholders would be gone after the first substitution.
		infoLabelOriginal = infoLabel.text;
	}

	public void Update() {
		infoLabel.text = infoLabelOriginal.Replace("%1", PhotonNetwork.countOfPlayers.ToString())
										  .Replace("%2", PhotonNetwork.countOfRooms.ToString());
	}

	public void OnQuickPlayButton() {
		PhotonNetwork.JoinRandomRoom();
        GameFacade.windowManager.HideCurrentWindow();
	}

	public void OnPhotonRandomJoinFailed() {
		Hashtable roomProperty = new Hashtable();
		roomProperty.Add("roundTime", GameFacade.ROUND_LENGTH);
		roomProperty.Add("minPlayers", 2);
		roomProperty.Add("gamemode", GameLogicManager.eGameMode.deathmatch);

		PhotonNetwork.CreateRoom(null, true, true, 6, roomProperty, null);
		UnityEngine.Debug.Log("Attempt to create new room!");
	}

	public void OnPhotonJoinRoomFailed() {
		GameFacade.dialogManager.ShowMessage("Error: room is full or doesn't exists");
	}

	public void OnCreatePrivateButton() {
        GameFacade.windowManager.HideCurrentWindow();
		GameFacade.dialogManager.ShowPrivateRoomDialog(OnPrivateRoomCallback);
    }

	public void OnPhotonCreateRoomFailed() {
		GameFacade.dialogManager.ShowMessage("Failed to create room!");
		GameFacade.windowManager.ShowCurrentWindow();
	}

	/// <summary>
	/// Cancelling brings back the window hidden in OnCreatePrivateButton. Confirming creates a room
	/// named by the dialog's code.
	/// </summary>
	public void OnPrivateRoomCallback(bool result, bool isVisible, string roomName) {
		if (result) {
			Hashtable roomProperty = new Hashtable();
			roomProperty.Add("roundTime", GameFacade.ROUND_LENGTH);
			roomProperty.Add("minPlayers", 2);
			roomProperty.Add("gamemode", GameLogicManager.eGameMode.deathmatch);

			PhotonNetwork.CreateRoom(roomName, isVisible, true, 6, roomProperty, null);						
		} else {
			GameFacade.windowManager.ShowCurrentWindow();
		}
	}

	public void OnJoinPrivateButton() {
		GameFacade.dialogManager.ShowPrompt("Input room code", string.Empty, OnJoinPrivateButtonCallback);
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
        UnityEngine.Debug.Log("OnCreatedRoom");
        StartCoroutine(MoveToGameScene());
	}

	IEnumerator MoveToGameScene() {
		OnSubmitNickname();
		while (PhotonNetwork.room == null) {
			yield return null;
		}
		if (!PhotonNetwork.isMessageQueueRunning) yield break; // the other callback's load has begun
		PhotonNetwork.isMessageQueueRunning = false;
		GameFacade.LoadScene("gametest");
	}

	public void OnSubmitNickname() {
		if (nicknameInput.text.Trim().Length > 0) {
		}
	}

	public void OnBackButton() {
		GameFacade.windowManager.ShowWindow(UIMainMenuWindow.PREFAB_PATH, false);	
	}
}
