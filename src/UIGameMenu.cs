/*
 * In-game pause menu: showing it frees and shows the cursor, and closing it locks and hides it
 * again. It edits mouse sensitivity live, leaves the Photon room, or moves the local player to the
 * other team.
 */
using UnityEngine;

class UIGameMenu : UIWindow {

    public const string PREFAB_PATH = "UI/UIGameMenu";
    public const string TEAM_PREFAB_PATH = "UI/UIGameMenuTeam";


    public UISlider mouseSensSlider;

    public override void OnWindowShow() {
        base.OnWindowShow();

        Screen.lockCursor = false;
        Screen.showCursor = true;

        mouseSensSlider.sliderValue = GameFacade.dataStorage.GetFloat(DataStorage.KEY_MOUSE_SENSITIVITY, 0.5f);
    }

    public void OnSliderChange() {
        // The stored value is clamped to 0.05–1.0 and then read back, so MouseLook gets the
        // clamped value even when the slider sits at 0. The slider itself stays unclamped.
        GameFacade.dataStorage.SetFloat(DataStorage.KEY_MOUSE_SENSITIVITY, Mathf.Clamp(mouseSensSlider.sliderValue, 0.05f, 1.0f));
        MouseLook.sensitivityValue = GameFacade.dataStorage.GetFloat(DataStorage.KEY_MOUSE_SENSITIVITY, 0.5f);
    }

    public override void OnWindowClose() {
        base.OnWindowClose();

        Screen.lockCursor = true;
        Screen.showCursor = false;
    }

    public void OnDisconnectButton() {
        PhotonNetwork.LeaveRoom();
    }

    public void OnContinueButton() {
        GameGUI.instance.ExitMenu();
        GameFacade.windowManager.CloseCurrentWindow(true);
    }

    /// <summary>
    /// Only players owned by this client are switched: team 0 goes to 1, and any other id goes to
    /// 0. The RPC targets all clients, so every copy of the player updates.
    /// </summary>
    public void OnSwitchTeam() {
        GameObject[] objects = GameObject.FindGameObjectsWithTag("Player");
        for (int i=0; i<objects.Length; i++) {
            PlayerInfo info = objects[i].GetComponent<PlayerInfo>();
            if (info.isMine) {
                info.photonView.RPC("RPC_SetTeam", PhotonTargets.All, new object[]{
                    (info.teamId == 0) ? 1 : 0
                });
            }
        }

        GameFacade.windowManager.CloseCurrentWindow(true);
    }

}
