/*
 * Main menu that opens the match or options window, and quits the application only after the
 * player confirms through a yes/no dialog.
 */
using UnityEngine;

class UIMainMenuWindow : UIWindow {

	public const string PREFAB_PATH = "UI/UIMainMenu";

	public void OnPlayButton() {
        GameFacade.windowManager.ShowWindow(UIMatch.PREFAB_PATH, false);
	}

	public void OnOptionsButton() {
        GameFacade.windowManager.ShowWindow(UIOptionsWindow.PREFAB_PATH, false);
	}

	public void OnCreditsButton() {
	}

	public void OnExitButton() {
        GameFacade.dialogManager.ShowConfirm("Are you sure?", OnExitButtonConfirm);
	}

   	public void OnExitButtonConfirm(bool result) {
		if (result) {
			Application.Quit();			
		}
	}
}
