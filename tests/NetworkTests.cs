/*
 * These tests check the networked main menu, lobby and network test scene end to end. Each test
 * may start a room server on the port picked in the constructor, starts a scene in this process
 * with TestHost.Start, and may launch Peer processes as more clients. Progress is awaited with
 * TestHost.Until, which runs frames until the screen dump, GUI text or Photon state matches. The
 * constructor and Dispose bracket every test, so server, peers, environment and engine state do
 * not carry over into the next test.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The in-process client plays one side (polled frame by frame); a second client is the host program (Host.dll) driven
// line by line through its standard input. The room server runs in-process on a free port.
public class NetworkTests : IDisposable
{
    /// <summary>
    /// Its joined field is static, so the last connected player stays readable after scene loads
    /// destroy objects; the constructor clears it because statics outlive the per-test instance.
    /// PUN calls OnPhotonPlayerConnected by name.
    /// </summary>
    class Recorder : MonoBehaviour
    {
        public static PhotonPlayer joined;
        void OnPhotonPlayerConnected(PhotonPlayer p) { joined = p; }
    }

    HostConsole host;
    /// <summary>
    /// Assigned only by Serve, so it stays null in tests that start no server, which Dispose
    /// checks.
    /// </summary>
    PhotonServer.Server server;
    /// <summary>
    /// Every Peer started, kept so Dispose ends each process even when an assertion fails midway.
    /// </summary>
    readonly List<Peer> peers = new List<Peer>();
    int port;

    /// <summary>
    /// Binding to port 0 lets the OS pick a free loopback port; the listener is stopped at once so
    /// the server can bind that port. PHOTON_PORT is set so the in-process client connects to it.
    /// </summary>
    public NetworkTests()
    {
        Recorder.joined = null;
        TcpListener free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        Environment.SetEnvironmentVariable("PHOTON_PORT", port.ToString());
    }

    public void Dispose()
    {
        PhotonNetwork.Disconnect();
        // Scenes may turn these flags off, so both are set back to true for the next test.
        PhotonNetwork.isMessageQueueRunning = PhotonNetwork.autoJoinLobby = true;
        foreach (Peer p in peers) p.Dispose();
        if (server != null) server.Stop();
        // 5399 is the value TestHost.Init sets at module start.
        Environment.SetEnvironmentVariable("PHOTON_PORT", "5399");
        EngineHost.Reset();
    }

    /// <summary>
    /// The limit is passed through to the server; with 1, a second client is refused with "Server
    /// is full".
    /// </summary>
    void Serve(int limit = 0) { server = PhotonServer.Server.Start(port, limit); }

    Peer StartPeer(string scene)
    {
        Peer p = new Peer(port, scene);
        peers.Add(p);
        return p;
    }

    // This client (and a recorder of PUN callbacks that outlives scene loads) in the scene.
    void Start(string scene)
    {
        host = TestHost.Start(scene);
        GameObject go = new GameObject("Recorder");
        go.AddComponent<Recorder>();
        UnityEngine.Object.DontDestroyOnLoad(go);
    }

    /// <summary>
    /// A fresh dump on each call, so every assertion sees the current screen.
    /// </summary>
    string Screen() { return host.Execute("screen"); }

    /// <summary>
    /// Multiline makes ^ and $ match per line, so only lines that are exactly two spaces plus the
    /// clone name in a scene listing count.
    /// </summary>
    static int Count(string sceneText) { return Regex.Matches(sceneText, @"^  ClickToDestroy\(Clone\)$", RegexOptions.Multiline).Count; }

    static GameObject[] Clones() { return EngineHost.LiveObjects.Where(g => g.name == "ClickToDestroy(Clone)").ToArray(); }

    [Fact]
    public void MenuConnectsShowsMatchWindowAndCountsBothClients()
    {
        // The peer starts before this client, so once both connect the count reads 2.
        Serve();
        Peer peer = StartPeer("mainmenu");
        Start("mainmenu");
        TestHost.Until(host, () => Screen().Contains("Players online: 2"), "both clients counted");
        Assert.Contains("ConnectedAsLabel: Connected as " + GameFacade.username, Screen());
        Assert.Contains("Rooms online: 0", Screen());
        Assert.Matches(@"\[PING \d+ms\]", Screen());
    }

    [Fact]
    public void ConnectionRefusedShowsTheCauseAndReconnectTriesAgain()
    {
        // No server is running yet, so the first connection attempt fails with the default
        // message.
        Start("mainmenu");
        TestHost.Until(host, () => Screen().Contains("MessageReconnect(Clone)/Label: Can't connect to the server or server is full!"), "the default cause");

        Serve(1);
        host.Execute("send MessageReconnect OnApplyButton");
        TestHost.Until(host, () => Screen().Contains("Players online: 1"), "connecting after Reconnect");
        Assert.DoesNotContain("MessageReconnect", Screen());

        Peer peer = StartPeer("mainmenu");
        // With the limit of 1 taken by this client, the peer is the one refused.
        TestHost.Until(host, () => peer.Ask("screen").Contains("MessageReconnect(Clone)/Label: Server is full! Try again later."), "the peer refused past the limit");
    }

    [Fact]
    public void QuickPlayCreatesARandomMapRoomAndTheNextPlayerJoinsIt()
    {
        Serve();
        Start("mainmenu");
        TestHost.Until(host, () => Screen().Contains("Players online"), "the match window");
        host.Execute("send UIMatch OnQuickPlayButton");
        TestHost.Until(host, () => GameFacade.mapList.Contains(Application.loadedLevelName), "the created room's map");
        Hashtable props = PhotonNetwork.room.customProperties;
        string map = (string)props["map"];
        Assert.Contains(map, GameFacade.mapList);
        Assert.Equal(map, Application.loadedLevelName);
        // The quick-play room must have a round time of 300, at least 2 players and room for 6.
        Assert.Equal(new object[] { 300, 2, 6 }, new object[] { props["roundTime"], props["minPlayers"], PhotonNetwork.room.maxPlayers });
        Assert.Equal(GameLogicManager.eGameMode.deathmatch, (GameLogicManager.eGameMode)(int)props["gamemode"]);

        Peer peer = StartPeer("mainmenu");
        TestHost.Until(host, () => peer.Ask("screen").Contains("Players online"), "the peer's match window");
        peer.Ask("send UIMatch OnQuickPlayButton");
        PhotonView[] players = null;
        // Only network-instantiated views have a nonzero instantiationId, so scene views are left
        // out; two means one per player.
        TestHost.Until(host, () => (players = EngineHost.LiveObjects.Select(g => g.GetComponent<PhotonView>()).Where(v => v != null && v.instantiationId != 0).ToArray()).Length == 2,
            "the other player's object");
        // OrderBy on !m puts true before false, so this holds only for exactly one local and one
        // remote view.
        Assert.Equal(new[] { true, false }, players.Select(v => v.isMine).OrderBy(m => !m));
        Assert.Equal(Recorder.joined, players.Single(v => !v.isMine).owner);
        TestHost.Until(host, () => peer.Ask("scene").StartsWith("scene " + map), "the peer in the same map");
    }

    [Fact]
    public void PrivateRoomIsJoinedByItsSixDigitPinOnly()
    {
        Serve();
        Peer peer = StartPeer("mainmenu");
        Start("mainmenu");
        TestHost.Until(host, () => Screen().Contains("Players online: 2"), "both clients");
        // No room has this pin, so the join must fail.
        host.Run("type UIMatch/PinInput 000000\nsend UIMatch OnJoinPrivateButton");
        TestHost.Until(host, () => Screen().Contains("Message(Clone)/Label: Error: room is full or doesn't exists"), "the join failure");

        string pin = null;
        TestHost.Until(host, () => (pin = Regex.Match(peer.Ask("screen"), @"PinLabel: (\d{6})").Groups[1].Value).Length == 6, "the peer's pin");
        // Unchecking visibility creates a hidden room: the server counts it, but the room list
        // stays empty.
        peer.Ask("check UIMatch/VisibleCheckbox off\nsend UIMatch OnCreatePrivateButton");
        TestHost.Until(host, () => PhotonNetwork.countOfRooms == 1, "the private room");
        Assert.Empty(PhotonNetwork.GetRoomList());
        // The error window is dismissed first, then the peer's pin is typed and joined.
        host.Run("send Message OnApplyButton\ntype UIMatch/PinInput " + pin + "\nsend UIMatch OnJoinPrivateButton");
        TestHost.Until(host, () => GameFacade.mapList.Contains(Application.loadedLevelName), "joining by pin");
        Assert.Equal(pin, PhotonNetwork.room.name);
        Assert.Equal((string)PhotonNetwork.room.customProperties["map"], Application.loadedLevelName);
    }

    [Fact]
    public void LobbyRetriesTheConnectionListsTheRoomAndJoinsIt()
    {
        Start("lobby");
        // No server exists yet, so the lobby shows its failure text until Try Again is clicked
        // after Serve.
        TestHost.Until(host, () => EngineHost.GuiText.Contains("Connection failed. Check setup"), "the failure text");
        Serve();
        Peer peer = StartPeer("lobby");
        TestHost.Until(host, () => peer.Ask("screen").Contains("users are online"), "the peer connected");
        peer.Ask("field 2 alpha\nclick Create Room");

        host.Execute("click Try Again");
        // The listing shows the room name and its player count of 1 out of 10.
        TestHost.Until(host, () => EngineHost.GuiText.Contains("alpha 1/10"), "the room list");
        host.Execute("click Join");
        TestHost.Until(host, () => PhotonNetwork.room != null && Application.loadedLevelName == "gametest", "joining alpha");
        Assert.Equal("alpha", PhotonNetwork.room.name);
        Assert.Equal(300, PhotonNetwork.room.customProperties["roundTime"]);
    }

    [Fact]
    public void NetworkTestSharesManualViewsDestroysThemByClickAndKeepsItsObject()
    {
        Serve();
        Start("networktest");
        InputToEvent.inputHitPos = Vector3.zero;
        TestHost.Until(host, () => PhotonNetwork.room != null, "TestBase's room");
        Peer peer = StartPeer("networktest");
        TestHost.Until(host, () => Recorder.joined != null, "the peer joining");

        peer.Ask("send ManualPhotonViewAllocator AllocateManualPhotonView");
        // The peer's first manual view ID is its actor ID times 1000 plus 1; actor 2 gives 2001.
        int id = Recorder.joined.ID * 1000 + 1;
        TestHost.Until(host, () => Clones().Length == 1, "the peer's manual view");
        Assert.Equal(id, Clones()[0].GetPhotonView().viewID);
        host.Execute("mouse left");
        // A left click prints the clicked view's details, which mark it as remote.
        Assert.Contains("ViewID " + id + " InstID 0 Lvl 0 remote", EngineHost.GuiText);
        TestHost.Until(host, () => Clones().Length == 0 && Count(peer.Ask("scene")) == 0, "destroyed on both");
        peer.Ask("send ManualPhotonViewAllocator AllocateManualPhotonView");
        // After the destroy, the same ID is handed out again.
        TestHost.Until(host, () => Clones().Length == 1, "the id allocated again");
        Assert.Equal(id, Clones()[0].GetPhotonView().viewID);

        Assert.Matches(@"Time Offset: -?\d+", EngineHost.GuiText);
        GameObject kept = GameObject.Find("DontDestroyOnLoad");
        host.Execute("send ReloadButton OnClick");
        // Runs simulated time so the reload finishes before the checks.
        host.Wait(0.1f);
        // Unity's bool conversion is false for a destroyed object, so this checks the object
        // survived the reload.
        Assert.True(kept);
        // The reloaded scene adds its own copy next to the kept one, giving 2.
        Assert.Equal(2, EngineHost.LiveObjects.Count(g => g.name == "DontDestroyOnLoad"));
    }
}
