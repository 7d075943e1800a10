// The match window, status and message prefabs, and the network scenes `lobby` and `networktest`.
using UnityEngine;
using static SceneKit;

public static partial class Scenes
{
    /// <summary>
    /// The same path is both registered as a prefab below and loaded with Resources.Load in
    /// NetworkTest, so the two must stay equal.
    /// </summary>
    public const string ClickToDestroyPrefab = "Test/ClickToDestroy";

    /// <summary>
    /// Called once from RegisterAll. Each call pairs a path or scene name with a builder delegate,
    /// and the two message prefabs reuse Message with a different object name and caption.
    /// </summary>
    static partial void RegisterNetwork()
    {
        EngineHost.RegisterPrefab(UIMatch.PREFAB_PATH, MatchWindow);
        EngineHost.RegisterPrefab(UIStatusWindow.PREFAB_PATH, StatusWindow);
        EngineHost.RegisterPrefab("UI/Message", () => Message("Message", "Ok"));
        EngineHost.RegisterPrefab("UI/MessageReconnect", () => Message("MessageReconnect", "Reconnect"));
        // The BoxCollider is what the click ray cast from the scene camera can hit.
        EngineHost.RegisterPrefab(ClickToDestroyPrefab, () => Go("ClickToDestroy", null, typeof(OnClickDestroy), typeof(BoxCollider)));
        EngineHost.RegisterScene("lobby", () => Go("LobbyGUI", null, typeof(LobbyGUI)));
        EngineHost.RegisterScene("networktest", NetworkTest);
    }

    // Both models share seven skins (UIMatch picks one of 0..6); the second is sold as GirlModel1.
    static GameObject MatchWindow()
    {
        // The window is a root object. Every widget below is parented to it and stored in the
        // UIMatch field the window reads, and the labels start empty.
        UIMatch w = Add<UIMatch>("UIMatch", null);
        Transform t = w.transform;
        w.playersOnlineLabel = Label(t, "PlayersOnlineLabel", "");
        w.roomsOnlineLabel = Label(t, "RoomsOnlineLabel", "");
        w.pingLabel = Label(t, "PingLabel", "");
        w.pinLabel = Label(t, "PinLabel", "");
        w.inputPin = Add<UIInput>("PinInput", t);
        w.visibleCheckbox = Add<UICheckbox>("VisibleCheckbox", t);
        w.skins = Skins("");
        // Index 0 is the warrior, with an empty purchase id, and index 1 is the girl. Both are
        // handed the same skins array, not separate ones.
        w.models = new[] { Model(t, "WarriorModel", "", w.skins).gameObject, Model(t, "GirlModel", PlayerIOManager.INAPP_MODEL_GIRL, w.skins).gameObject };
        return Buttons(t, w.gameObject, "QuickPlay:OnQuickPlayButton", "CreatePrivate:OnCreatePrivateButton",
            "JoinPrivate:OnJoinPrivateButton", "Back:OnBackButton", "Customize:OnCustomize");
    }

    static GameObject StatusWindow()
    {
        UIStatusWindow w = Add<UIStatusWindow>("UIStatusWindow", null);
        w.statusLabel = Label(w.transform, "StatusLabel", "");
        return w.gameObject;
    }

    // DialogManager or DialogMessage is added on show; its OnApplyButton closes the message (and calls back).
    static GameObject Message(string name, string button)
    {
        GameObject go = Go(name, null);
        Label(go.transform, "Label", "");
        // For the two registrations this yields Ok:OnApplyButton and Reconnect:OnApplyButton.
        return Buttons(go.transform, go, button + ":OnApplyButton");
    }

    // Scene views: the allocator's (id 1) and the floor's (id 2), so pointing at the floor shows its view.
    static void NetworkTest()
    {
        Go("TestBase", null, typeof(TestBase)).GetComponent<TestBase>().AutoConnect = true;
        ManualPhotonViewAllocator allocator = Add<ManualPhotonViewAllocator>("ManualPhotonViewAllocator", null);
        // Resources.Load finds the prefab registered in RegisterNetwork, which RegisterAll runs
        // before Program loads any scene.
        allocator.Prefab = (GameObject)Resources.Load(ClickToDestroyPrefab);
        // Because the ids are set by hand, every client that builds this scene gives these views
        // the same numbers.
        allocator.GetComponent<PhotonView>().viewID = 1;

        GameObject floor = Go("Floor", null, typeof(BoxCollider), typeof(PhotonView));
        // A centre at y = -0.5 with a height of 1 puts the floor's top face at y = 0, over a 40 by
        // 40 area.
        floor.transform.position = new Vector3(0, -0.5f, 0);
        floor.GetComponent<BoxCollider>().size = new Vector3(40, 1, 40);
        floor.GetComponent<PhotonView>().viewID = 2;

        // The MainCamera tag lets Camera.main find this camera, and InputToEvent uses Camera.main
        // for its click ray. At 20 units up and pitched 90 degrees, the camera looks straight down
        // on the floor.
        GameObject cam = Go("Main Camera", null, typeof(Camera), typeof(InputToEvent), typeof(PointedAtGameObjectInfo));
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 20, 0);
        cam.transform.rotation = Quaternion.Euler(90, 0, 0);

        Go("ServerTime", null, typeof(ServerTime));
        Go("DontDestroyOnLoad", null, typeof(TestDontDestroyOnLoad));
        // The button gets no target or function. The added OnClickLoadSomething names this same
        // scene, networktest, as what to load.
        OnClickLoadSomething reload = Button(null, "ReloadButton", "Reload", null, null).gameObject.AddComponent<OnClickLoadSomething>();
        reload.ResourceToLoad = "networktest";
        LooseComponents();
    }
}
