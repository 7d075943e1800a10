// The game scene's jobs (G1-G6, G12 players) through the host, and the rules they rest on.
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;
using State = GameLogicManager.eState;

public class GameTests : IDisposable
{
    /// <summary>
    /// The static initializer starts a single server for the whole class, and every test shares it.
    /// It is started on port 0, and the peer test reads the actual port from Server.Port.
    /// </summary>
    static readonly PhotonServer.Server Server = PhotonServer.Server.Start(0);
    HostConsole host;
    /// <summary>
    /// JSON prefs passed to TestHost.Connect. A test sets this before Enter to choose the saved
    /// model and skin.
    /// </summary>
    string prefs = "{}";

    /// <summary>
    /// xUnit disposes each test's instance after the test, so every test leaves Photon disconnected
    /// for the next one.
    /// </summary>
    public void Dispose() { PhotonNetwork.Disconnect(); }

    void Connect()
    {
        host = TestHost.Connect(Server, prefs);
    }

    // A new room with these properties, then into its map as the match window goes.
    void Enter(string map, int mode = 0, int minPlayers = 2, int roundTime = 300)
    {
        Connect();
        // Room of up to 6 players whose custom properties hold roundTime, minPlayers, map and
        // gamemode (as the enum). The round loop test later expects the map entry to change to the
        // next map.
        PhotonNetwork.CreateRoom(null, true, true, 6, new Hashtable { { "roundTime", roundTime }, { "minPlayers", minPlayers }, { "map", map }, { "gamemode", (GameLogicManager.eGameMode)mode } }, null);
        TestHost.Until(host, () => PhotonNetwork.room != null);
        Load(map);
    }

    void Load(string map)
    {
        // The queue is paused before loading. Until then waits for both the loaded level and a
        // spawned local player.
        PhotonNetwork.isMessageQueueRunning = false;
        GameFacade.LoadScene(map);
        TestHost.Until(host, () => Application.loadedLevelName == map && GameFacade.localPlayer != null);
    }

    /// <summary>
    /// The short wait lets the previous step reach the UI before the screen dump.
    /// </summary>
    string Screen() { host.Wait(0.05f); return host.Execute("screen"); }

    // Holds the room's events from the join on, as the match window does until the map is loaded.
    class HoldEvents : MonoBehaviour { void OnJoinedRoom() { PhotonNetwork.isMessageQueueRunning = false; } }

    static PlayerInfo Me { get { return GameFacade.localPlayer; } }

    static void Score(PlayerInfo p, int kills, int deaths) { p.killsInRound = kills; p.deathInRound = deaths; }

    static string Skin(PlayerInfo p) { return p.playerController.body.renderer.sharedMaterial.name; }

    static bool AtSpawnPoint(Vector3 at)
    {
        // Compares only x and z, with a summed difference under 0.01, so height is ignored.
        return GameObject.FindGameObjectsWithTag("Respawn").Any(s => Mathf.Abs(s.transform.position.x - at.x) + Mathf.Abs(s.transform.position.z - at.z) < 0.01f);
    }

    static string[] Rows(Transform table)
    {
        // Reads a scoreboard table's rows from top to bottom, ordered by local y, and returns
        // their player names.
        return table.Cast<Transform>().OrderByDescending(r => r.localPosition.y).Select(r => r.GetComponent<EntryUserList>().playerName).ToArray();
    }

    [Fact]
    public void EnteringSpawnsTheSavedModelAndSkinAtASpawnPointAndNeedsAConnection()
    {
        // Saved model 1 with skin 4 must spawn as SpaceGirl wearing SpaceGirlSkin4.
        prefs = "{\"model\":1,\"skin\":4}";
        Enter("map_dm2");
        Assert.Equal("SpaceGirl(Clone)", Me.name);
        Assert.Equal("SpaceGirlSkin4", Skin(Me));
        Assert.True(AtSpawnPoint(Me.transform.position));

        // Starting the map with no connection must send the host back to mainmenu.
        PhotonNetwork.Disconnect();
        host = TestHost.Start("map_dm2");
        host.Wait(0.1f);
        Assert.Equal("mainmenu", Application.loadedLevelName);
    }

    // Each state: a second before its time nothing happens, past it the next one comes; then the next map.
    [Fact]
    public void MasterRunsTheRoundStatesOnTheirTimesThenLoadsTheNextMap()
    {
        Enter("map_dm2", minPlayers: 1, roundTime: 60);
        GameLogicManager logic = GameFacade.gameLogicManager;
        Assert.Contains("StateLabel: Warmup... Waiting for other players", Screen());
        // waits[i] is how long state i lasts before the next one. The round (i = 2) uses the
        // roundTime of 60. Each step moves the state index up by one modulo 5, so the fifth step
        // returns to warmup.
        double[] waits = { 4, 4, 60, 4, 15 };
        string[] shown = { "StateLabel: Prepare: ", "RoundLabel: (0:59|1:00)", "StateLabel: Finish: ", "WinnerLabel: Winner: Ann", "StateLabel: Warmup... Waiting" };
        for (int i = 0; i < waits.Length; i++)
        {
            State before = logic.state;
            // latestStateTime is backdated. At one second short of the wait, the state must not
            // change; at half a second past, it must advance. For the round, 59 s elapsed keeps it
            // and 60.5 s moves on.
            logic.latestStateTime = PhotonNetwork.time - waits[i] + 1;
            host.Wait(0.05f);
            Assert.Equal(before, logic.state);
            logic.latestStateTime = PhotonNetwork.time - waits[i] - 0.5;
            host.Wait(0.05f);
            Assert.Equal((State)((i + 1) % 5), logic.state);
            Assert.Matches(shown[i], host.Execute("screen"));
            host.Wait(4.1f);
        }
        // Back in warmup, 4.5 s elapsed loads the next map: map_dm2 becomes map_dm3, both in the
        // loaded level and in the room's map property.
        logic.latestStateTime = PhotonNetwork.time - 4.5;
        host.Wait(0.1f);
        Assert.Equal("map_dm3", Application.loadedLevelName);
        Assert.Equal("map_dm3", PhotonNetwork.room.customProperties["map"]);
    }

    [Fact]
    public void TeamRoomPutsThePlayerInATeamAndSwitchTeamChangesItAndTheSkin()
    {
        Enter("map_dm4", mode: 1);
        // A team room puts Ann in team 0 with skin 2. Switching moves her to team 1 with skin 1,
        // and both join lines stay on screen.
        Assert.Equal(0, Me.teamId);
        Assert.Equal("SpaceWarriorSkin2", Skin(Me));
        // Escape opens the team variant of the game menu, and OnSwitchTeam is sent to it.
        host.Run("key Escape\nwait 0.1\nsend UIGameMenuTeam(Clone) OnSwitchTeam\nwait 0.1");
        Assert.Equal(1, Me.teamId);
        Assert.Equal("SpaceWarriorSkin1", Skin(Me));
        string screen = Screen();
        Assert.Contains("Ann joined the blue team", screen);
        Assert.Contains("Ann joined the red team", screen);
    }

    [Fact]
    public void NextTeamIsRedOnlyWhileBlueHasMorePlayers()
    {
        Enter("map_dm2");
        GameLogicManager logic = GameFacade.gameLogicManager;
        PlayerInfo bob = TestHost.Remote<PlayerInfo>(host, 2, "Bob"), cid = TestHost.Remote<PlayerInfo>(host, 3, "Cid");
        // Team 0 is returned while blue is not ahead. Ann alone in 0 gives 1:0, so red is next.
        // Bob in 1 gives 1:1, so blue is next. Cid in 0 gives 2:1, so red is next.
        Assert.Equal(0, logic.GetNextTeamId());
        Me.teamId = 0;
        Assert.Equal(1, logic.GetNextTeamId());
        bob.teamId = 1;
        Assert.Equal(0, logic.GetNextTeamId());
        cid.teamId = 0;
        Assert.Equal(1, logic.GetNextTeamId());
    }

    [Fact]
    public void HudFollowsHealthAndAmmoAndCountsDownToAClickRespawn()
    {
        Enter("map_dm3");
        string screen = Screen();
        // A freshly spawned player shows full health, infinite ammo, no grenades, a ping and the
        // crosshair.
        Assert.Contains("HealthLabel: 100", screen);
        Assert.Contains("AmmoLabel: inf", screen);
        Assert.Contains("GrenadeLabel: 0", screen);
        Assert.Matches("PingLabel: \\d+ms", screen);
        Assert.Contains("[texture crosshair]", screen);

        PlayerController me = Me.playerController;
        PlayerInfo bob = TestHost.Remote<PlayerInfo>(host, 2, "Bob");
        // RPC_UserShot goes through the victim's view, with the shooter's viewID first and the
        // damage last. Here Bob hits Ann for 60, which leaves 40.
        me.photonView.RPC("RPC_UserShot", PhotonTargets.All, bob.photonView.viewID, 0, "s1", 60);
        Assert.Contains("HealthLabel: 40", Screen());
        // Ann hits Bob for 100, which produces her kill label.
        bob.photonView.RPC("RPC_UserShot", PhotonTargets.All, me.photonView.viewID, 0, "s2", 100);
        Assert.Contains("KillLabel: YOU KILL Bob", Screen());
        // Another 60 on Ann's 40 kills her, starting a 2-second respawn countdown and a kill line
        // naming both players.
        me.photonView.RPC("RPC_UserShot", PhotonTargets.All, bob.photonView.viewID, 0, "s3", 60);
        screen = Screen();
        Assert.Contains("KillLabel: YOU KILLED BY Bob", screen);
        Assert.Contains("DeathLabel: Respawn at 2 seconds", screen);
        Assert.Matches("Bob kill Ann|Ann was killed by Bob", screen);
        Assert.True(Me.isDeath);
        // After the countdown the label asks for a click, and the click respawns Ann with 100
        // health at a spawn point.
        host.Wait(3f);
        Assert.Contains("DeathLabel: Click to respawn", Screen());
        host.Execute("mouse left");
        Assert.True(Me.isAlive);
        Assert.Equal(100, Me.health);
        Assert.True(AtSpawnPoint(me.transform.position));
        // Ann dies again, then a switch to the round state follows. After 3.5 s the
        // click-to-respawn flag must be off.
        me.photonView.RPC("RPC_UserShot", PhotonTargets.All, bob.photonView.viewID, 0, "s4", 100);
        GameFacade.gameLogicManager.SwitchState((int)State.round, PhotonNetwork.time);
        host.Wait(3.5f);
        Assert.False(GameGUI.instance.mRestartOnClick);
    }

    // The round state as a late joiner gets it from the master, then the timer text.
    [Fact]
    public void HudTextsForTimerAndAmmo()
    {
        Enter("map_dm2");
        GameGUI gui = GameGUI.instance;
        GameLogicManager logic = GameFacade.gameLogicManager;
        // Sync applies the state as a late joiner gets it. 120 − 55.5 leaves 64.5 s, shown as
        // 1:04, so seconds are truncated.
        logic.Sync(new Hashtable { { "state", State.round }, { "latestStateTime", PhotonNetwork.time - 55.5 }, { "roundLength", 120 } });
        Assert.Equal(State.round, logic.state);
        Assert.Contains("RoundLabel: 1:04", Screen());
        // 65 − 55.5 leaves about 9.5 s, which is shown as 0:09.
        logic.roundLength = 65;
        Assert.Contains("RoundLabel: 0:09", Screen());
        // 7 rounds show "7" with a 0.35 fill, while −1 shows "inf" with a full bar.
        gui.OnEvent(new eEvent(eEventType.EVENT_UPDATE_AMMO_GUI, 7));
        Assert.Equal("7", gui.ammoLabel.text);
        Assert.Equal(0.35f, gui.ammoSprite.fillAmount, 3);
        gui.OnEvent(new eEvent(eEventType.EVENT_UPDATE_AMMO_GUI, -1));
        Assert.Equal("inf", gui.ammoLabel.text);
        Assert.Equal(1f, gui.ammoSprite.fillAmount);
    }

    [Fact]
    public void EscMenuSavesSensitivityTabShowsScoresAndResultsMenuLeaves()
    {
        Enter("map_dm2");
        // The slider in the Escape menu applies at once and is stored under KEY_MOUSE_SENSITIVITY.
        // Mouse look is off while the menu is open and on again after Continue.
        host.Run("key Escape\nwait 0.1\nslide SensitivitySlider 0.8\nwait 0.1");
        Assert.Equal(0.8f, MouseLook.sensitivityValue, 3);
        Assert.Equal(0.8f, GameFacade.dataStorage.GetFloat(DataStorage.KEY_MOUSE_SENSITIVITY, 0), 3);
        Assert.False(Me.mouseLook.enabled);
        host.Run("send UIGameMenu(Clone) OnContinueButton\nwait 0.1");
        Assert.DoesNotContain("UIGameMenu", Screen());
        Assert.True(Me.mouseLook.enabled);

        // The dump right after the hold has no wait and still lists the statistics table, while a
        // dump after a short wait has none.
        host.Execute("hold Tab 0.1");
        Assert.Contains("UIStatistic(Clone)/Table/900/Player: Ann", host.Execute("screen"));
        Assert.DoesNotContain("UIStatistic", Screen());

        // A finished state sent by RPC opens the results window naming Ann, and its menu button
        // returns to mainmenu.
        GameFacade.gameLogicManager.photonView.RPC("SwitchState", PhotonTargets.All, (int)State.finished, PhotonNetwork.time);
        Assert.Contains("UIRoundResults(Clone)/WinnerLabel: Winner: Ann", Screen());
        host.Execute("send UIRoundResults(Clone) OnMenuButton");
        TestHost.Until(host, () => Application.loadedLevelName == "mainmenu");
    }

    [Fact]
    public void WinnerHasMostKillsThenFewestDeathsOrIsTheTeamWithMoreKills()
    {
        Enter("map_dm3");
        GameLogicManager logic = GameFacade.gameLogicManager;
        PlayerInfo bob = TestHost.Remote<PlayerInfo>(host, 2, "Bob"), cid = TestHost.Remote<PlayerInfo>(host, 3, "Cid");
        // Ann and Bob tie on 2 kills, and Bob wins with fewer deaths. When Ann reaches 3 kills she
        // wins despite 5 deaths, so kills come first.
        Score(Me, 2, 1);
        Score(bob, 2, 0);
        Score(cid, 1, 0);
        Assert.Equal("Bob", logic.GetWinner());
        Score(Me, 3, 5);
        Assert.Equal("Ann", logic.GetWinner());

        // Team 1 (Ann, 3 kills) ties team 0 (Bob 2 plus Cid 1), and the tie is shown as "Red
        // team". With Bob at 3, team 0 totals 4 and "Blue team" wins.
        logic.gameMode = GameLogicManager.eGameMode.teamdeathmatch;
        Me.teamId = 1;
        bob.teamId = 0;
        cid.teamId = 0;
        Assert.Equal("Red team", logic.GetWinner());
        bob.killsInRound = 3;
        Assert.Equal("Blue team", logic.GetWinner());
    }

    [Fact]
    public void ScoreboardRowsSortByKillsAndTeamTablesSumTheirKills()
    {
        Enter("map_dm4", mode: 1);
        PlayerInfo bob = TestHost.Remote<PlayerInfo>(host, 2, "Bob"), cid = TestHost.Remote<PlayerInfo>(host, 3, "Cid");
        // Ann is already in team 0 from entering the team room, so the blue table holds Bob and
        // Ann and the red table holds Cid.
        bob.teamId = 0;
        cid.teamId = 1;
        Score(Me, 1, 0);
        Score(bob, 5, 0);
        Score(cid, 2, 0);
        // The team statistics prefab is instantiated directly, and the wait lets it fill its
        // tables.
        Transform window = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load(UIStatistic.TEAM_PREFAB_PATH))).transform;
        host.Wait(0.05f);
        Transform blue = window.Find("BlueTable");
        UILabel blueScore = window.Find("BlueTeamScore").GetComponent<UILabel>();
        Assert.Equal(new[] { "Bob", "Ann" }, Rows(blue));
        Assert.Equal(new[] { "Cid" }, Rows(window.Find("RedTable")));
        // The blue score sums 5 + 1 = 6 and the red score is Cid's 2.
        Assert.Equal("6", blueScore.text);
        Assert.Equal("2", window.Find("RedTeamScore").GetComponent<UILabel>().text);
        // After Bob is destroyed, the blue table shows only Ann with a score of 1. Moving Cid to
        // team 0 empties the red table after the next refresh.
        UnityEngine.Object.Destroy(bob.gameObject);
        host.Wait(0.1f);
        Assert.Equal(new[] { "Ann" }, Rows(blue));
        Assert.Equal("1", blueScore.text);
        cid.teamId = 0;
        host.Wait(0.1f);
        Assert.Empty(Rows(window.Find("RedTable")));
    }

    [Fact]
    public void ChatSendsNamedLinesAndKeepsTheLastEight()
    {
        Enter("map_dm2");
        // Return opens the chat, the field is filled, and a second Return sends it. The posted
        // line is prefixed with the sender's name.
        host.Run("key Return\nwait 0.1\nfield ChatField hello all\nwait 0.1\nkey Return\nwait 0.1");
        Assert.Contains("[label] [Ann] hello all", Screen());
        for (int i = 0; i < 9; i++) MagicChat.SP.SendService(PhotonTargets.All, "line " + i);
        Assert.Equal(Enumerable.Range(1, 8).Select(i => "line " + i), MagicChat.SP.messages);
    }

    [Fact]
    public void ConsoleEchoesAnObjectNameAndAnswersAnUnknownOneWithTheError()
    {
        Enter("map_dm3");
        GameFacade.Init();
        // BackQuote opens the console. Each entry is echoed with ">" and then answered with an
        // object's name, or with the exception for an unknown name.
        host.Run("key BackQuote\nwait 0.1\nfield input GameGUI\nwait 0.1\nkey Return\nwait 0.1\nfield input Nobody\nwait 0.1\nkey Return");
        string screen = Screen();
        Assert.Contains("[label] >GameGUI\n[label] GameGUI\n[label] >Nobody\n[label] System.NullReferenceException", screen);
    }

    [Fact]
    public void FarthestSpawnPointFromTheOthersIsChosen()
    {
        // The gametest scene provides the Respawn-tagged spawn points.
        host = TestHost.Start("gametest");
        GameObject[] spawns = GameObject.FindGameObjectsWithTag("Respawn");
        GameObject self = new GameObject("self");
        // The object is made inactive first, so the PlayerController added to it does not get
        // Awake.
        self.SetActive(false);
        PlayerController player = self.AddComponent<PlayerController>();
        // One other Player-tagged object stands on spawns[0]. The expected pick is the spawn
        // farthest from it, and a null player still gets one of the spawns.
        GameObject other = new GameObject("other") { tag = "Player" };
        other.transform.position = spawns[0].transform.position;
        Vector3 far = spawns.OrderByDescending(s => (s.transform.position - other.transform.position).magnitude).First().transform.position;
        Assert.Equal(far, GameFacade.gameLogicManager.GetRandomSpawnPoint(player));
        Assert.Contains(GameFacade.gameLogicManager.GetRandomSpawnPoint(null), spawns.Select(s => s.transform.position));
    }

    // The other client is a second host process (its own PhotonNetwork): it makes the room, we join late.
    [Fact]
    public void OtherClientsPlayerMirrorsItAndLeavesWithAChatLine()
    {
        using Peer other = new Peer(Server.Port, "menu", "{\"model\":1,\"skin\":4}");
        // The other host creates a room from its menu and applies the name prompt, and this client
        // then finds that room in the lobby list.
        other.Ask("wait 1\nsend MenuController OnLobbyCreateRoomButton\nwait 0.3\nsend InputPrompt(Clone) OnApplyButton");
        Connect();
        TestHost.Until(host, () => PhotonNetwork.GetRoomList().Length > 0, "the other client's room");
        // HoldEvents pauses the queue from the join on, before Load pauses it again.
        new GameObject("hold", typeof(HoldEvents));
        PhotonNetwork.JoinRandomRoom();
        TestHost.Until(host, () => PhotonNetwork.room != null);
        Load("gametest");
        PlayerInfo girl = null;
        // The other client's avatar is the Player-tagged object that is not this client's own.
        TestHost.Until(host, () => (girl = GameObject.FindGameObjectsWithTag("Player").Select(p => p.GetComponent<PlayerInfo>()).FirstOrDefault(p => !p.isMine)) != null);
        Assert.Equal("SpaceGirl(Clone)", girl.name);
        Assert.Equal("SpaceGirlSkin4", Skin(girl));
        TestHost.Until(host, () => girl.GetComponent<PlayerAnimation>().currentAnimation == "StayGun");
        Assert.True(girl.weaponController.possibleWeapons[0].remoteTransform.gameObject.activeSelf);
        TestHost.Until(host, () => GameFacade.gameLogicManager.state == State.round);

        Vector3 start = girl.transform.position;
        // The other host looks with "look 0 4" and holds W for 2 s. Locally its avatar must move
        // more than 1 unit, play RunGun and tilt its spine more than 5° from its up axis.
        other.Ask("look 0 4\nhold W 2");
        TestHost.Until(host, () => (girl.transform.position - start).magnitude > 1 && girl.GetComponent<PlayerAnimation>().currentAnimation == "RunGun");
        TestHost.Until(host, () => Vector3.Angle(girl.playerSync.spine.up, girl.transform.up) > 5);

        // The owner's name is read while connected. Ann is named as shooter on the other player's
        // view, and the chat line must contain both names.
        string name = girl.photonView.owner.name;
        girl.photonView.RPC("RPC_UserShot", PhotonTargets.All, Me.photonView.viewID, 0, "k1", 100);
        TestHost.Until(host, () => MagicChat.SP.messages.Any(m => m.Contains("Ann") && m.Contains(name)));
        // Disposing the peer ends the other client, and the chat then reports its disconnect.
        other.Dispose();
        TestHost.Until(host, () => MagicChat.SP.messages.Contains("Player disconnected: " + name));
    }
}
