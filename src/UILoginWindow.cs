/*
 * Drives account and guest login through the Player.IO manager. Each attempt hides this window and
 * shows a "Logging in" status. The success handlers fill GameFacade with the client, username and
 * guest flag, then open the connecting window. The error handlers clear the status, show the error
 * text, and bring this window back.
 */
using PlayerIOClient;

class UILoginWindow : UIWindow {

	public const string PREFAB_PATH = "UI/UILoginWindow";

    public UIInput username;
    public UIInput password;
    public UICheckbox storepassword;

	public override void OnWindowShow() {
		base.OnWindowShow();

        username.text = GameFacade.dataStorage.GetString(DataStorage.KEY_USERNAME, string.Empty);
        password.text = GameFacade.dataStorage.GetString(DataStorage.KEY_PASSWORD, string.Empty);

        // The store-password box defaults to checked when no choice was saved.
        storepassword.isChecked = GameFacade.dataStorage.GetBool(DataStorage.KEY_STORE_PASSWORD, true);
	}

    public void OnLogin() {
        GameFacade.playerIOManager.Login(username.text, password.text, OnLoginSuccess, OnLoginError);
        GameFacade.windowManager.HideCurrentWindow();
        GameFacade.dialogManager.ShowStatus("Logging in");
    }

    /// <summary>
    /// The username is saved either way. The password is saved only when the box is checked;
    /// otherwise it is overwritten with an empty string, so unchecking also forgets an earlier
    /// saved password.
    /// </summary>
    public void OnLoginSuccess(Client client) {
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
        GameFacade.pioClient = client;
        GameFacade.isGuest = false;

        OnLoggedIn();
    }

    public void OnLoginError(PlayerIOError error) {
        GameFacade.dialogManager.HideStatus();
        GameFacade.dialogManager.ShowMessage(error.Message);

        GameFacade.windowManager.ShowCurrentWindow();
    }

    public void OnGuest() {
        GameFacade.playerIOManager.LoginGuest(OnGuestSuccess, OnGuestError);

        GameFacade.windowManager.HideCurrentWindow();
        GameFacade.dialogManager.ShowStatus("Logging in");
    }

    public void OnGuestSuccess(Client client) {
        GameFacade.dialogManager.HideStatus();

        GameFacade.pioClient = client;
        GameFacade.isGuest = true;
        // Guests type no name, so the Player.IO connect user id becomes the username.
        GameFacade.username = client.ConnectUserId;

        OnLoggedIn();
    }

    public void OnGuestError(PlayerIOError error) {
        GameFacade.dialogManager.HideStatus();
        GameFacade.dialogManager.ShowMessage(error.Message);

        GameFacade.windowManager.ShowCurrentWindow();
    }

    public void OnRegister() {
        GameFacade.windowManager.ShowWindow(UIRegisterWindow.PREFAB_PATH, false);
    }

    public void OnLoggedIn() {
        GameFacade.windowManager.ShowWindow(UIConnectingWindow.PREFAB_PATH, true);
    }

}
