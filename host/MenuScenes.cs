// The menu windows and dialogs the scripts load by path, and the panel menu scene `menu`.
using UnityEngine;
using static SceneKit;

public static partial class Scenes
{
    /// <summary>
    /// Registers builders for the menu windows, dialogs and room entries that the scripts load by
    /// path, and the builder for the panel scene "menu". Each window is a root object holding its
    /// script, with child widgets assigned to the script's fields. Buttons builds named buttons
    /// from "NAME:METHOD" pairs that call methods on a target, while Clicked makes a button whose
    /// handler is a script on the button itself. PanelMenu builds separate root panels, all wired
    /// to one MenuController object.
    /// </summary>
    static partial void RegisterMenus()
    {
        EngineHost.RegisterPrefab(UIMainMenuWindow.PREFAB_PATH, MainMenuWindow);
        EngineHost.RegisterPrefab(UIOptionsWindow.PREFAB_PATH, OptionsWindow);
        EngineHost.RegisterPrefab(UILoginWindow.PREFAB_PATH, LoginWindow);
        EngineHost.RegisterPrefab(UIRegisterWindow.PREFAB_PATH, RegisterWindow);
        EngineHost.RegisterPrefab(UICustomizeCharacter.PREFAB_PATH, CustomizeWindow);
        EngineHost.RegisterPrefab(UIMatchMakingWindow.PREFAB_PATH, MatchMakingWindow);
        EngineHost.RegisterPrefab("UI/MessageYesNo", () => Dialog("MessageYesNo", "Yes", "No", null));
        EngineHost.RegisterPrefab("UI/InputPrompt", () => Dialog("InputPrompt", "Ok", "Cancel", typeof(UIInput)));
        EngineHost.RegisterPrefab("UI/PrivateRoom", () => Dialog("PrivateRoom", "Create", "Cancel", typeof(UICheckbox)));
        EngineHost.RegisterPrefab("UI/RoomEntry", RoomEntry);
        EngineHost.RegisterScene("menu", PanelMenu);
    }

    // Buttons NAMEButton labelled NAME that call METHOD on target, from "NAME:METHOD" pairs; returns the parent.
    static GameObject Buttons(Transform parent, GameObject target, params string[] pairs)
    {
        foreach (string pair in pairs)
        {
            string[] p = pair.Split(':');
            // For example, "Play:OnPlayButton" makes PlayButton, labelled Play, which calls
            // OnPlayButton on target. Returning parent.gameObject lets window builders return the
            // result directly.
            Button(parent, p[0] + "Button", p[0], target, p[1]);
        }
        return parent.gameObject;
    }

    // A button whose own script T handles the click (method).
    static T Clicked<T>(Transform parent, string name, string text, string method) where T : Component
    {
        UIButton b = Button(parent, name, text, null, method);
        // The button is created with no target, then pointed at its own object, where the
        // component added next provides the method.
        b.target = b.gameObject;
        return b.gameObject.AddComponent<T>();
    }

    static GameObject MainMenuWindow()
    {
        UIMainMenuWindow w = Add<UIMainMenuWindow>("UIMainMenu", null);
        Buttons(w.transform, w.gameObject, "Play:OnPlayButton", "Options:OnOptionsButton", "Exit:OnExitButton");
        // This one button handles its click through its own UIMoreGames script, not the window.
        Clicked<UIMoreGames>(w.transform, "MoreGamesButton", "More games", "OnClick");
        return w.gameObject;
    }

    static GameObject OptionsWindow()
    {
        UIOptionsWindow w = Add<UIOptionsWindow>("UIOptions", null);
        w.soundSlider = Add<UISlider>("SoundSlider", w.transform);
        w.musicSlider = Add<UISlider>("MusicSlider", w.transform);
        w.mouseSensitivitySlider = Add<UISlider>("MouseSensitivitySlider", w.transform);
        w.mouseInvertedCheckBox = Add<UICheckbox>("MouseInvertedCheckbox", w.transform);
        w.fullscreenCheckbox = Add<UICheckbox>("FullscreenCheckbox", w.transform);
        // The options window has no buttons besides Apply and Cancel, which call OnApplyButton and
        // OnCancelButton on the window.
        return Buttons(w.transform, w.gameObject, "Apply:OnApplyButton", "Cancel:OnCancelButton");
    }

    static GameObject LoginWindow()
    {
        UILoginWindow w = Add<UILoginWindow>("UILoginWindow", null);
        w.username = Add<UIInput>("Username", w.transform);
        w.password = Add<UIInput>("Password", w.transform);
        w.storepassword = Add<UICheckbox>("StorePassword", w.transform);
        // Each button calls the matching method on the login window's own script.
        return Buttons(w.transform, w.gameObject, "Login:OnLogin", "Guest:OnGuest", "Register:OnRegister");
    }

    static GameObject RegisterWindow()
    {
        UIRegisterWindow w = Add<UIRegisterWindow>("UIRegisterWindow", null);
        w.username = Add<UIInput>("Username", w.transform);
        w.password = Add<UIInput>("Password", w.transform);
        w.email = Add<UIInput>("Email", w.transform);
        w.storepassword = Add<UICheckbox>("StorePassword", w.transform);
        return Buttons(w.transform, w.gameObject, "Register:OnRegister", "Back:OnBack");
    }

    // Two models (the second sold as GirlModel1) sharing seven skins, a colour button for each skin.
    static GameObject CustomizeWindow()
    {
        UICustomizeCharacter w = Add<UICustomizeCharacter>("UICustomizeCharacter", null);
        Material[] skins = Skins("");
        // The warrior's item is empty, so only the girl model gets an Unlock label, reading
        // "Locked: " plus its item.
        UIModel[] models = { Model(w.transform, "WarriorModel", "", skins), Model(w.transform, "GirlModel", PlayerIOManager.INAPP_MODEL_GIRL, skins) };
        w.models = new[] { models[0].gameObject, models[1].gameObject };
        w.colorButtons = new UIColorButton[skins.Length];
        for (int i = 0; i < skins.Length; i++)
        {
            // There is one button per skin, so the count follows Skins(""). Every button knows
            // both models and its own skin and index.
            UIColorButton b = Clicked<UIColorButton>(w.transform, "ColorButton" + i, "Skin" + i, "OnPress");
            b.uiModels = models;
            b.skinMaterial = skins[i];
            b.skinId = i;
            w.colorButtons[i] = b;
        }
        w.chooseButton = Button(w.transform, "ChooseButton", "Choose", w.gameObject, "OnChoose");
        return Buttons(w.transform, w.gameObject, "Previous:OnPreviousButton", "Next:OnNextButton", "Cancel:OnCancel");
    }

    static UIModel Model(Transform parent, string name, string item, Material[] skins)
    {
        UIModel m = Go(name, parent, typeof(Rotate360), typeof(UIModel)).GetComponent<UIModel>();
        m.mainRenderer = Add<MeshRenderer>("Body", m.transform);
        // Each model starts out wearing the first skin.
        m.mainRenderer.sharedMaterial = skins[0];
        m.skins = skins;
        Label(m.transform, "Name", name);
        m.itemName = item;
        if (item.Length > 0) m.unlock = Label(m.transform, "Unlock", "Locked: " + item).gameObject;
        return m;
    }

    static GameObject MatchMakingWindow()
    {
        UIMatchMakingWindow w = Add<UIMatchMakingWindow>("UIMatchMaking", null);
        w.infoLabel = Label(w.transform, "InfoLabel", "Players online: %1, rooms: %2");
        w.nicknameInput = Add<UIInput>("NicknameInput", w.transform);
        // Four buttons, each calling its On...Button method on the matchmaking window.
        return Buttons(w.transform, w.gameObject, "QuickPlay:OnQuickPlayButton", "CreatePrivate:OnCreatePrivateButton",
            "JoinPrivate:OnJoinPrivateButton", "Back:OnBackButton");
    }

    // A dialog: its Label, an optional input or checkbox, and apply/cancel buttons (DialogManager or DialogMessage is added on show).
    static GameObject Dialog(string name, string apply, string cancel, System.Type widget)
    {
        GameObject go = Go(name, null);
        Label(go.transform, "Label", "");
        // Cutting the first two characters of the type name gives the child's name.
        // typeof(UIInput) gives "Input", and typeof(UICheckbox) gives "Checkbox".
        if (widget != null) Go(widget.Name.Substring(2), go.transform, widget);
        // Whatever the labels, the apply button calls OnApplyButton and the cancel button calls
        // OnCancelButton. MessageYesNo, for example, gets YesButton and NoButton.
        return Buttons(go.transform, go, apply + ":OnApplyButton", cancel + ":OnCancelButton");
    }

    static GameObject RoomEntry()
    {
        UIRoom r = Add<UIRoom>("RoomEntry", null);
        r.labelName = Label(r.transform, "Name", "");
        r.labelCount = Label(r.transform, "Count", "");
        // The connect button calls OnConnect on the room entry's own UIRoom.
        r.connectButton = Button(r.transform, "ConnectButton", "Connect", r.gameObject, "OnConnect");
        return r.gameObject;
    }

    static void PanelMenu()
    {
        MenuController m = Add<MenuController>("MenuController", null);
        GameObject c = m.gameObject;
        // Each panel is a separate root object, not a child of the controller, and every button is
        // wired back to the controller object c.
        m.playerSettingsPanel = Go("PlayerSettingsPanel", null);
        m.playerNameInput = Add<UIInput>("PlayerNameInput", m.playerSettingsPanel.transform);
        m.playerNameInput.eventReceiver = c;
        // Submitting the name input calls OnSubmitPlayerName on the controller.
        m.playerNameInput.functionName = "OnSubmitPlayerName";
        m.mainPanel = Buttons(Go("MainPanel", null).transform, c, "Play:OnPlayButton", "Options:OnOptionsButton", "Exit:OnExitButton");
        m.lobbyPanel = Buttons(Go("LobbyPanel", null).transform, c, "CreateRoom:OnLobbyCreateRoomButton", "JoinRandom:OnLobbyJoinRandomButton", "Back:OnLobbyBackButton");
        m.optionsPanel = Buttons(Go("OptionsPanel", null).transform, c, "Apply:OnOptionsApplyButton", "Cancel:OnOptionsCancelButton");
        // The room list sits under the lobby panel, so it is shown or hidden with that panel.
        m.roomListTable = Go("RoomListTable", m.lobbyPanel.transform, typeof(UITable), typeof(RoomListTable)).GetComponent<RoomListTable>();
        // This button loads "mainmenu" using the script's default resource type.
        Clicked<OnClickLoadSomething>(m.mainPanel.transform, "MainMenuButton", "Main menu", "OnClick").ResourceToLoad = "mainmenu";
        OnClickLoadSomething site = Clicked<OnClickLoadSomething>(m.mainPanel.transform, "WebsiteButton", "Website", "OnClick");
        // The website button switches the resource type to Web and loads the address held in
        // GameFacade.more_games_url.
        site.ResourceTypeToLoad = OnClickLoadSomething.ResourceTypeOption.Web;
        site.ResourceToLoad = GameFacade.more_games_url;
    }
}
