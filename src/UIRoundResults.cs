/*
 * End-of-round window that puts the winner into the label's %1 placeholder and leaves the Photon
 * room from its menu button.
 */
using UnityEngine;

class UIRoundResults : UIWindow {

    public const string PREFAB_PATH = "UI/UIRoundResults";
    public const string TEAM_PREFAB_PATH = "UI/UIRoundResultsTeam";

	public UILabel winnerLabel;

	public override void OnWindowShow() {
		base.OnWindowShow();

		winnerLabel.text = winnerLabel.text.Replace("%1", GameFacade.gameLogicManager.GetWinner());
    }

	public void OnMenuButton() {
		PhotonNetwork.LeaveRoom();
	}

}
