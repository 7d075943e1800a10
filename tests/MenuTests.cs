/*
 * Drives menu windows and dialogs through the host's script commands (send, type, slide, check,
 * key, wait) and checks the results in the screen dump, PlayerPrefs and GameFacade. Every test
 * begins from Fresh, either directly or through Registered. Fresh deletes the prefs file, writes
 * PlayerIO data whose PlayerObjects table is indexed on kills in descending order, clears the
 * login statics and starts the host. A restart with TestHost.Start alone keeps the prefs file, so
 * the options and login tests can check what a previous host saved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests
{
    const string Custom = UICustomizeCharacter.PREFAB_PATH;

    // Fresh prefs, the given PlayerIO data (PlayerObjects players "simple<name>" with kills), nobody logged in.
    static HostConsole Fresh(string scene = null, params (string name, int kills)[] players)
    {
        // Both paths come from environment variables, so the host and this test use the same prefs
        // and PlayerIO data files.
        File.Delete(Environment.GetEnvironmentVariable("PLAYERPREFS_FILE"));
        // Each player becomes a PlayerObjects entry keyed "simple" plus the name, holding its
        // kills. ("Ann", 5) gives "simpleAnn":{"kills":5}.
        string objects = string.Join(",", players.Select(p => "\"simple" + p.name + "\":{\"kills\":" + p.kills + "}"));
        File.WriteAllText(Environment.GetEnvironmentVariable("PLAYERIO_DATA"), "{\"tables\":{\"PlayerObjects\":{\"indexes\":{\"top\":"
            + "[{\"property\":\"kills\",\"descending\":true}]},\"objects\":{" + objects + "}}}}");
        // Clearing these statics leaves nobody logged in, even when an earlier test logged in
        // within the same process.
        GameFacade.pioClient = null;
        GameFacade.username = null;
        GameFacade.isGuest = false;
        HostConsole host = TestHost.Start(scene);
        host.Wait(0.5f);
        return host;
    }

    static void Open(string path) { GameFacade.windowManager.ShowWindow(path, false); }

    /// <summary>
    /// The short wait lets the last command reach the UI before the dump.
    /// </summary>
    static string Screen(HostConsole host) { host.Wait(0.05f); return host.Execute("screen"); }

    static T Find<T>() where T : UnityEngine.Object { return (T)UnityEngine.Object.FindObjectOfType(typeof(T)); }

    [Fact]
    public void MainMenuOpensMatchAndOptionsAndExitsOnlyAfterYes()
    {
        HostConsole host = Fresh();
        Open(UIMainMenuWindow.PREFAB_PATH);
        // Options opens with an Apply button, Cancel closes it, and Play opens the match window.
        host.Execute("send UIMainMenu OnOptionsButton");
        Assert.Contains("UIOptions(Clone)/ApplyButton", Screen(host));
        host.Execute("send UIOptions OnCancelButton");
        host.Execute("send UIMainMenu OnPlayButton");
        Assert.NotNull(Find<UIMatch>());

        Open(UIMainMenuWindow.PREFAB_PATH);
        host.Execute("send UIMainMenu OnExitButton");
        // Exit only asks for confirmation. Cancel closes the dialog without quitting, and Apply
        // quits.
        Assert.Contains("MessageYesNo(Clone)/Label: Are you sure?", Screen(host));
        host.Execute("send MessageYesNo OnCancelButton");
        Assert.DoesNotContain("MessageYesNo", Screen(host));
        Assert.False(host.Quit);
        host.Run("send UIMainMenu OnExitButton\nwait 0.05\nsend MessageYesNo OnApplyButton");
        Assert.True(host.Quit);
    }

    [Fact]
    public void OptionsApplySavesAndAppliesTheValuesAndCancelKeepsThem()
    {
        HostConsole host = Fresh();
        Open(UIOptionsWindow.PREFAB_PATH);
        // After Fresh, mouse sensitivity starts at 0.4.
        Assert.Contains("MouseSensitivitySlider: 0.4", Screen(host));
        host.Run("slide SoundSlider 0.3\nslide MusicSlider 0.6\nslide MouseSensitivitySlider 0.8\n"
            + "check MouseInvertedCheckbox on\ncheck FullscreenCheckbox on\nsend UIOptions OnApplyButton");
        // Apply sets the sensitivity, inversion and fullscreen at once.
        Assert.Equal(0.8f, MouseLook.sensitivityValue);
        Assert.True(MouseLook.mouseInverted);
        Assert.True(UnityEngine.Screen.fullScreen);

        // The restarted host keeps the prefs file. The changes made before Cancel are dropped, so
        // reopening shows the values saved by Apply.
        host = TestHost.Start(null);
        Open(UIOptionsWindow.PREFAB_PATH);
        host.Run("slide SoundSlider 0.1\ncheck FullscreenCheckbox off\nsend UIOptions OnCancelButton");
        Open(UIOptionsWindow.PREFAB_PATH);
        string screen = Screen(host);
        foreach (string s in new[] { "SoundSlider: 0.3", "MusicSlider: 0.6", "MouseSensitivitySlider: 0.8", "MouseInvertedCheckbox: on", "FullscreenCheckbox: on" })
            Assert.Contains(s, screen);
    }

    [Fact]
    public void CustomizeCyclesModelsSetsTheSkinAndCancelReturnsToTheMatchWindow()
    {
        HostConsole host = Fresh();
        Open(Custom);
        UICustomizeCharacter w = Find<UICustomizeCharacter>();
        // Pressing colour 3 stores skin 3 at once and applies Skin3 to every model. Next then
        // shows the second model and hides the choose button for it.
        host.Run("send ColorButton3 OnPress\nsend UICustomizeCharacter OnNextButton");
        Assert.Equal(3, PlayerPrefs.GetInt("skin"));
        Assert.All(w.models, m => Assert.Equal("Skin3", m.GetComponent<UIModel>().mainRenderer.sharedMaterial.name));
        Assert.Equal(new[] { false, true }, w.models.Select(m => m.activeSelf));
        Assert.False(w.chooseButton.gameObject.activeSelf);

        // With two models, Next on the second wraps to the first, and Previous from the first
        // wraps back to the second.
        host.Execute("send UICustomizeCharacter OnNextButton");
        Assert.Equal(new[] { true, false }, w.models.Select(m => m.activeSelf));
        Assert.True(w.chooseButton.gameObject.activeSelf);
        host.Execute("send UICustomizeCharacter OnPreviousButton");
        Assert.True(w.models[1].activeSelf);

        // Cancel returns to the match window and stores no model, so the lookup falls back to −1.
        host.Execute("send UICustomizeCharacter OnCancel");
        Assert.NotNull(Find<UIMatch>());
        Assert.Equal(-1, PlayerPrefs.GetInt("model", -1));
    }

    [Fact]
    public void ChooseSavesOnlyAnAvailableModel()
    {
        HostConsole host = Fresh();
        Open(Custom);
        GameObject girl = Find<UICustomizeCharacter>().models[1];
        // The second model's Rotate360 is disabled while the first model is shown.
        Assert.False(girl.GetComponent<Rotate360>().enabled);
        // Choosing the second model stores nothing. Reopening and choosing the first model stores
        // 0.
        host.Run("send UICustomizeCharacter OnNextButton\nsend UICustomizeCharacter OnChoose\nwait 0.05");
        Assert.Equal(-1, PlayerPrefs.GetInt("model", -1));

        Open(Custom);
        host.Execute("send UICustomizeCharacter OnChoose");
        Assert.Equal(0, PlayerPrefs.GetInt("model", -1));
    }

    [Fact]
    public void RegisteredPlayerLogsInAndSeesTheTopList()
    {
        HostConsole host = Fresh("mainmenu", ("Ann", 5));
        Open(UIRegisterWindow.PREFAB_PATH);
        // Registering sets the username but does not log in, so pioClient stays null.
        host.Run("type UIRegisterWindow/Username Bo\ntype UIRegisterWindow/Password pw\n"
            + "type UIRegisterWindow/Email bo@example.com\nsend UIRegisterWindow OnRegister\nwait 0.5");
        Assert.Equal("Bo", GameFacade.username);
        Assert.Null(GameFacade.pioClient);

        Open(UILoginWindow.PREFAB_PATH);
        string screen = Screen(host);
        // The login window is pre-filled with the registered name and password.
        Assert.Contains("UILoginWindow(Clone)/Username: Bo", screen);
        Assert.Contains("UILoginWindow(Clone)/Password: pw", screen);
        host.Execute("send UILoginWindow OnLogin");
        host.Wait(0.2f);
        // The login id is "simple" plus the name, which matches the keys Fresh writes, and the top
        // list then shows Ann's 5 kills in its first row.
        Assert.Equal("simpleBo", GameFacade.pioClient.ConnectUserId);
        Assert.False(GameFacade.isGuest);
        screen = Screen(host);
        Assert.Contains("Row01/Player: Ann", screen);
        Assert.Contains("Row01/Kills: 5", screen);
    }

    [Fact]
    public void RegistrationReportsEachFieldErrorAndATakenName()
    {
        HostConsole host = Fresh();
        Open(UIRegisterWindow.PREFAB_PATH);
        // Only an email without "@" is given, so the message lists all three field errors in order
        // and the register window stays open.
        host.Run("type UIRegisterWindow/Email bo.example.com\nsend UIRegisterWindow OnRegister\nwait 0.1");
        string screen = Screen(host);
        Assert.Contains("Message(Clone)/Label: Username is required.\nEmail is not a valid address.\nPassword is required.", screen);
        Assert.True(Find<UIRegisterWindow>().gameObject.activeSelf);

        // Bo is registered successfully. A second registration with the same name, even with a
        // different password and email, is refused as taken.
        host.Run("send Message OnApplyButton\ntype UIRegisterWindow/Username Bo\ntype UIRegisterWindow/Password pw\n"
            + "type UIRegisterWindow/Email bo@example.com\nsend UIRegisterWindow OnRegister\nwait 0.1");
        Open(UIRegisterWindow.PREFAB_PATH);
        host.Run("type UIRegisterWindow/Username Bo\ntype UIRegisterWindow/Password x\n"
            + "type UIRegisterWindow/Email b@example.com\nsend UIRegisterWindow OnRegister\nwait 0.1");
        Assert.Contains("Message(Clone)/Label: Username is already taken.\n", Screen(host));
    }

    static HostConsole Registered(string user, string password)
    {
        HostConsole host = Fresh();
        // Registers the user straight through the PlayerIO manager with empty callbacks. The prefs
        // file is then deleted and the host restarted, so the login window opens without
        // remembered credentials, while the PlayerIO data still holds the account.
        GameFacade.playerIOManager.Register(user, password, user + "@example.com", c => { }, e => { });
        host.Wait(0.05f);
        File.Delete(Environment.GetEnvironmentVariable("PLAYERPREFS_FILE"));
        host = TestHost.Start(null);
        Open(UILoginWindow.PREFAB_PATH);
        return host;
    }

    [Fact]
    public void WrongPasswordShowsTheErrorAndTheLoginWindowAgain()
    {
        HostConsole host = Registered("Bo", "pw");
        host.Run("type UILoginWindow/Username Bo\ntype UILoginWindow/Password nope\nsend UILoginWindow OnLogin\nwait 0.1");
        // A wrong password shows a message instead of the status window and reopens the login
        // window without a client.
        Assert.Contains("Message(Clone)/Label: ", Screen(host));
        Assert.DoesNotContain("UIStatusWindow", Screen(host));
        Assert.True(Find<UILoginWindow>().gameObject.activeSelf);
        Assert.Null(GameFacade.pioClient);
    }

    [Fact]
    public void LoginStoresThePasswordOnlyWhenAsked()
    {
        HostConsole host = Registered("Bo", "pw");
        host.Run("type UILoginWindow/Username Bo\ntype UILoginWindow/Password pw\nsend UILoginWindow OnLogin\nwait 0.1");
        // By default the password is stored and the store_password flag is 1.
        Assert.Equal(new[] { "Bo", "pw" }, new[] { PlayerPrefs.GetString("username"), PlayerPrefs.GetString("password") });
        Assert.Equal(1, PlayerPrefs.GetInt("store_password"));

        Open(UILoginWindow.PREFAB_PATH);
        // When StorePassword is unchecked, the login keeps the username, blanks the stored
        // password and sets the flag to 0. The reopened window shows the checkbox off.
        host.Run("check UILoginWindow/StorePassword off\nsend UILoginWindow OnLogin\nwait 0.1");
        Assert.Equal(new[] { "Bo", "" }, new[] { PlayerPrefs.GetString("username"), PlayerPrefs.GetString("password") });
        Assert.Equal(0, PlayerPrefs.GetInt("store_password"));
        Open(UILoginWindow.PREFAB_PATH);
        Assert.Contains("StorePassword: off", Screen(host));
    }

    [Fact]
    public void TopListShowsTheTenBestByKillsAfterAGuestLogin()
    {
        // Player i gets i·7 mod 13 kills. For example, P11 gets 77 mod 13 = 12, P9 gets 11, P7
        // gets 10. The top ten runs from 12 down to 3, which leaves out P4 (2) and P2 (1).
        HostConsole host = Fresh("mainmenu", Enumerable.Range(1, 12).Select(i => ("P" + i, i * 7 % 13)).ToArray());
        Open(UILoginWindow.PREFAB_PATH);
        host.Run("send UILoginWindow OnGuest\nwait 0.2");
        Assert.True(GameFacade.isGuest);
        // A guest login uses the client's ConnectUserId as the username.
        Assert.Equal(GameFacade.pioClient.ConnectUserId, GameFacade.username);

        UITopList top = Find<UITopList>();
        List<string> rows = new List<string>();
        // Only active rows count, so the list shows exactly the rows the top list filled.
        foreach (Transform row in top.transform)
            if (row.gameObject.activeSelf) rows.Add(row.Find("Player").GetComponent<UILabel>().text + ":" + row.Find("Kills").GetComponent<UILabel>().text);
        Assert.Equal(new[] { "P11:12", "P9:11", "P7:10", "P5:9", "P3:8", "P1:7", "P12:6", "P10:5", "P8:4", "P6:3" }, rows);
    }

    [Fact]
    public void DialogsCloseWithTheirCallbacksAnswer()
    {
        HostConsole host = Fresh();
        List<string> got = new List<string>();
        DialogManager d = GameFacade.dialogManager;
        // DialogManager and the static DialogMessage helpers are both exercised. Each callback
        // records its result, and the expected list at the end traces them in order.
        d.ShowMessage("Hi");
        Assert.Contains("Message(Clone)/Label: Hi", Screen(host));
        host.Execute("send Message OnApplyButton");
        d.ShowConfirm("Sure?", r => got.Add("confirm " + r));
        host.Execute("send MessageYesNo OnCancelButton");
        d.ShowPrompt("Name?", "Bob", (r, t) => got.Add("prompt " + r + " " + t));
        Assert.Contains("InputPrompt(Clone)/Input: Bob", Screen(host));
        host.Run("type InputPrompt/Input Al\nsend InputPrompt OnApplyButton\nwait 0.05");
        d.ShowMessageReconnect("Lost", r => got.Add("reconnect " + r));
        host.Run("wait 0.05\nsend MessageReconnect OnApplyButton\nwait 0.05");
        // In this callback, r is the result and visible is the checkbox state, which was turned
        // off. The code is the 4-digit number shown in the label.
        d.ShowPrivateRoomDialog((r, visible, code) => got.Add("private " + r + " " + visible + " " + code.Length));
        Assert.Matches("PrivateRoom\\(Clone\\)/Label: Room code: \\d{4}\n", Screen(host));
        host.Run("check PrivateRoom/Checkbox off\nsend PrivateRoom OnApplyButton\nwait 0.05");

        DialogMessage.ShowConfirm("Sure?", r => got.Add("confirm " + r));
        host.Run("wait 0.05\nsend MessageYesNo OnApplyButton\nwait 0.05");
        DialogMessage.ShowPrompt("Room?", "x", (r, t) => got.Add("prompt " + r + " " + t));
        host.Run("wait 0.05\nsend InputPrompt OnCancelButton\nwait 0.05");
        DialogMessage.ShowMessage("Hey");
        Assert.Contains("Message(Clone)/Label: Hey", Screen(host));
        host.Execute("send Message OnApplyButton");

        // The status label adds dots over time: "Wait." at first and "Wait..." after 0.4 s.
        // HideStatus then removes the last dialog.
        d.ShowStatus("Wait");
        Assert.Contains("StatusLabel: Wait.\n", Screen(host));
        host.Wait(0.4f);
        Assert.Contains("StatusLabel: Wait...\n", Screen(host));
        d.HideStatus();
        Assert.Equal(new[] { "confirm False", "prompt True Al", "reconnect True", "private True False 4", "confirm True", "prompt False x" }, got);
        Assert.DoesNotContain("(Clone)", Screen(host));
    }

    [Fact]
    public void OlderMatchWindowShowsCountsNicknameAndItsDialogs()
    {
        HostConsole host = Fresh();
        // The saved playerName fills the nickname input of the older match-making window.
        PlayerPrefs.SetString("playerName", "Zed");
        Open(UIMatchMakingWindow.PREFAB_PATH);
        string screen = Screen(host);
        Assert.Matches("InfoLabel: Players online: \\d+, rooms: \\d+\n", screen);
        Assert.Contains("NicknameInput: Zed", screen);

        host.Execute("send UIMatchMaking OnJoinPrivateButton");
        Assert.Contains("InputPrompt(Clone)/Label: Input room code", Screen(host));
        // Opening the private-room dialog hides the current window, and cancelling it shows the
        // window again.
        host.Run("send InputPrompt OnCancelButton\nsend UIMatchMaking OnCreatePrivateButton");
        Assert.Matches("PrivateRoom\\(Clone\\)/Label: Room code: \\d{4}", Screen(host));
        Assert.False(GameFacade.windowManager.IsWindowShowed());
        host.Execute("send PrivateRoom OnCancelButton");
        Assert.True(GameFacade.windowManager.IsWindowShowed());
    }

    [Fact]
    public void NicknameLabelMoreGamesAndLoadSomething()
    {
        HostConsole host = Fresh("menu");
        PhotonNetwork.playerName = "Neo";
        // TestHost.Log captures the log of the action, where the website button's OpenURL call is
        // recorded. The main menu button loads mainmenu, and its label shows the Photon player
        // name.
        string log = TestHost.Log(() => host.Run("send WebsiteButton OnClick\nsend MainMenuButton OnClick\nwait 0.1"));
        Assert.Contains("OpenURL: " + GameFacade.more_games_url, log);
        Assert.Equal("mainmenu", Application.loadedLevelName);
        Assert.Contains("ConnectedAsLabel: Connected as Neo", Screen(host));

        Open(UIMainMenuWindow.PREFAB_PATH);
        log = TestHost.Log(() => host.Execute("send MoreGamesButton OnClick"));
        // The main menu's More Games button opens the same URL through ExternalEval instead of
        // OpenURL.
        Assert.Contains("ExternalEval: window.open('" + GameFacade.more_games_url + "', '_blank')", log);
    }

    [Fact]
    public void PanelMenuMovesPanelsSavesTheNameAndConfirmsExit()
    {
        HostConsole host = Fresh("menu");
        MenuController m = Find<MenuController>();
        // Play moves the lobby panel from y = −2 toward zero. After 1 s it is partway, and after
        // about 2 s it sits at zero while the main panel has moved to y = −2.
        host.Run("send MenuController OnPlayButton\nwait 1");
        Assert.InRange(m.lobbyPanel.transform.position.y, -1.9f, -0.1f);
        host.Wait(1.1f);
        Assert.Equal(Vector3.zero, m.lobbyPanel.transform.position);
        Assert.Equal(-2f, m.mainPanel.transform.position.y, 3);

        // Submitting the name input saves it as playerName, and the create-room prompt is
        // pre-filled with it.
        host.Run("type PlayerNameInput Alice\nsend PlayerNameInput Submit");
        Assert.Equal("Alice", PlayerPrefs.GetString("playerName"));
        host.Execute("send MenuController OnLobbyCreateRoomButton");
        Assert.Contains("InputPrompt(Clone)/Input: Alice", Screen(host));
        host.Run("send InputPrompt OnCancelButton\nsend MenuController OnExitButton\nwait 0.05\nsend MessageYesNo OnApplyButton");
        Assert.True(host.Quit);
    }

    [Fact]
    public void JoinByPinNeedsSixDigits()
    {
        HostConsole host = Fresh();
        Open(UIMatch.PREFAB_PATH);
        UIMatch w = Find<UIMatch>();
        // The window shows its own 6-digit pin.
        Assert.Matches("^\\d{6}$", w.pinLabel.text);
        // Five digits are rejected with a message. Six digits start the join, shown by the status
        // label.
        w.inputPin.text = "12345";
        host.Execute("send UIMatch OnJoinPrivateButton");
        Assert.Contains("Message(Clone)/Label: Incorrect pin code!", Screen(host));
        host.Execute("send Message OnApplyButton");
        w.inputPin.text = "123456";
        host.Execute("send UIMatch OnJoinPrivateButton");
        string screen = Screen(host);
        Assert.Contains("StatusLabel: Join private match.", screen);
        Assert.DoesNotContain("Incorrect pin", screen);
    }
}
