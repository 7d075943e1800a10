/*
 * Registers a new Player.IO account from a username, password and email. The attempt hides this
 * window behind a "Registering" status. Success saves the login the same way the login window
 * does, sets the username, and opens the connecting window. Failure shows the collected field
 * errors and restores this window.
 */
using UnityEngine;

using PlayerIOClient;

class UIRegisterWindow : UIWindow {

	public const string PREFAB_PATH = "UI/UIRegisterWindow";

    public UIInput username;
    public UIInput password;
    public UIInput email;
    public UICheckbox storepassword;

	public override void OnWindowShow() {
		base.OnWindowShow();
	}

	public void OnRegister() {
        GameFacade.playerIOManager.Register(username.text, password.text, email.text, OnRegisterSuccess, OnRegisterError);

        GameFacade.windowManager.HideCurrentWindow();
        GameFacade.dialogManager.ShowStatus("Registering");
	}

    public void OnRegisterSuccess(Client client) {
        GameFacade.dataStorage.SetBool(DataStorage.KEY_STORE_PASSWORD, storepassword.isChecked);

        if (storepassword.isChecked) {
            GameFacade.dataStorage.SetString(DataStorage.KEY_PASSWORD, password.text);
            GameFacade.dataStorage.SetString(DataStorage.KEY_USERNAME, username.text);
        } else {
            GameFacade.dataStorage.SetString(DataStorage.KEY_USERNAME, username.text);
            GameFacade.dataStorage.SetString(DataStorage.KEY_PASSWORD, string.Empty);
        }

        GameFacade.dialogManager.HideStatus();

        GameFacade.username = username.text;
        GameFacade.windowManager.ShowWindow(UIConnectingWindow.PREFAB_PATH, true);
    }

    public void OnRegisterError(PlayerIORegistrationError error) {
        GameFacade.dialogManager.HideStatus();
              
        // Each non-empty field error goes on its own line, in username, email, password order. A
        // username error "taken" and a password error "short" give "taken\nshort\n"; with no field
        // errors, an empty message is shown.
        string message = string.Empty;
        if (!string.IsNullOrEmpty(error.UsernameError)) {
            message = error.UsernameError + "\n";
        }
        if (!string.IsNullOrEmpty(error.EmailError)) {
            message = message + error.EmailError + "\n";
        }
        if (!string.IsNullOrEmpty(error.PasswordError)) {
            message = message + error.PasswordError + "\n";
        }

        GameFacade.dialogManager.ShowMessage(message);
        GameFacade.windowManager.ShowCurrentWindow();
    }

    public void OnBack() {
        GameFacade.windowManager.ShowWindow(UILoginWindow.PREFAB_PATH, false);
    }

}
