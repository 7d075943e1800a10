// The host's scenes and prefabs, built in code from the project's components (placeholders stand in for art).
using UnityEngine;
using static SceneKit;

public static partial class Scenes
{
    /// <summary>
    /// Every scene and prefab must be registered here before Program loads the first scene. The
    /// main menu and connecting window come first, then the four groups.
    /// </summary>
    public static void RegisterAll()
    {
        EngineHost.RegisterScene("mainmenu", MainMenu);
        EngineHost.RegisterPrefab("UI/UIConnectingWindow", ConnectingWindow);
        RegisterNetwork();
        RegisterMenus();
        RegisterGame();
        RegisterCombat();
    }

    static partial void RegisterNetwork();
    static partial void RegisterMenus();
    static partial void RegisterGame();
    static partial void RegisterCombat();

    static void MainMenu()
    {
        Go("MenuInitializer", null, typeof(MenuInitializer));
        // The nickname label is an ordinary UILabel, with UINicknameLabel added afterwards to the
        // same object.
        Label(null, "ConnectedAsLabel", "").gameObject.AddComponent<UINicknameLabel>();

        Transform panel = Go("TopListPanel", null).transform;
        UITopList top = Add<UITopList>("TopList", panel);
        top.label = Label(panel, "TopListLabel", "Top players");
        // The 00 format gives the rows the names Row01 to Row10. Each row holds a Player and a
        // Kills label under the TopList object.
        for (int i = 1; i <= 10; i++)
        {
            Transform row = Go("Row" + i.ToString("00"), top.transform).transform;
            Label(row, "Player", "");
            Label(row, "Kills", "");
        }

        // AudioSource is listed before AudioManager, so it is added first on the same object.
        AudioManager audio = Go("AudioManager", null, typeof(AudioSource), typeof(AudioManager)).GetComponent<AudioManager>();
        audio.clips = new[] { new AudioClip("menu_music", 120f), new AudioClip("game_music", 120f) };
    }

    static GameObject ConnectingWindow()
    {
        UIConnectingWindow window = Add<UIConnectingWindow>("UIConnectingWindow", null);
        window.stateLabel = Label(window.transform, "StateLabel", "");
        // The button targets the window itself, so a click calls the window's OnReconnectButton.
        window.reconnectButton = Button(window.transform, "ReconnectButton", "Reconnect", window.gameObject, "OnReconnectButton");
        return window.gameObject;
    }
}
