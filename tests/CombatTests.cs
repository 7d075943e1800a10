// Issue 6's jobs (G7-G11, G13, the objects of G12) with one client in a room of a test server, and the rules they rest on.
using System;
using System.Collections;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using Fx = ParticleEffect.eParticleEffectType;

/// <summary>
/// Each test drives a live game through the host's scripted input lines ("hold", "key", "look",
/// "mouse", "wait", "scroll") and then reads game state back; Dispose disconnects, so the next test
/// starts from no room.
/// </summary>
public class CombatTests : IDisposable
{
    /// <summary>
    /// Static, so every test of the class connects to this one server instance, started the first
    /// time the class is used.
    /// </summary>
    static readonly PhotonServer.Server Server = PhotonServer.Server.Start(0);
    /// <summary>
    /// Set by Enter or TestHost.Start; the helpers Put and Shot's callers need it set first.
    /// </summary>
    HostConsole host;

    public void Dispose() { PhotonNetwork.Disconnect(); }

    // Alone in a deathmatch room (warmup), in gametest, landed wherever the player spawned.
    PlayerController Enter(string prefs = "{}")
    {
        // The prefs text is handed to the host; the effects test passes a soundVolume of 0.4
        // through it.
        host = TestHost.Connect(Server, prefs);
        // A single player stays under minPlayers 2, which keeps the room in warmup for the whole
        // test.
        PhotonNetwork.CreateRoom(null, true, true, 6, new Hashtable { { "roundTime", 300 }, { "minPlayers", 2 }, { "gamemode", GameLogicManager.eGameMode.deathmatch } }, null);
        TestHost.Until(host, () => PhotonNetwork.room != null);
        // Incoming messages stay queued while the scene loads.
        PhotonNetwork.isMessageQueueRunning = false;
        GameFacade.LoadScene("gametest");
        TestHost.Until(host, () => GameFacade.localPlayer != null);
        host.Wait(2f);
        // These statics outlive a test: the walk test sets sensitivity 1 and inverted, so each
        // Enter puts back 0.5 and not inverted.
        MouseLook.sensitivityValue = 0.5f;
        MouseLook.mouseInverted = false;
        return GameFacade.localPlayer.playerController;
    }

    /// <summary>
    /// Moves the component's object and lets the game run, so triggers and pickups at that spot
    /// fire before the next assert.
    /// </summary>
    void Put(Component c, Vector3 at, float wait = 0.3f) { c.transform.position = at; host.Wait(wait); }

    static T Find<T>(string name = null) where T : Component
    {
        // First throws when no live object carries T with that name, which fails the test at the
        // lookup.
        return EngineHost.LiveObjects.Select(g => g.GetComponent<T>()).First(c => c != null && (name == null || c.name == name));
    }

    static void Shot(PlayerController victim, PlayerController by, int weapon, int damage)
    {
        // Delivers a hit by RPC without aiming, passing the shooter's view id, the weapon index
        // and the damage.
        victim.photonView.RPC("RPC_UserShot", PhotonTargets.All, by.photonView.viewID, weapon, "s", damage);
    }

    /// <summary>
    /// True while any particle effect of that type is found under the pool manager; the effects
    /// test shows it turning false once an explosion has finished.
    /// </summary>
    static bool Live(Fx type) { return GameFacade.poolManager.GetComponentsInChildren<ParticleEffect>().Any(e => e.fxType == type); }

    static int Decals() { return Find<Edelweiss.DecalSystem.DS_Decals>().Projectors.Count; }

    [Fact]
    public void WalkJumpLookFallTunnelLiftAndJetpackMoveThePlayer()
    {
        PlayerController me = Enter();
        FPSWalkerEnhanced walker = me.fpsWalker;
        string log = TestHost.Log(() => Put(me, Scenes.HighSpawn, 2.5f));
        // If no "Ouch! Fell" line was logged, the group is empty and float.Parse throws, failing
        // the test.
        Assert.True(float.Parse(Regex.Match(log, "Ouch! Fell ([0-9.]+)").Groups[1].Value) > 18);
        Put(me, new Vector3(0, 1, 0));
        host.Run("hold W 0.5\nhold D 0.5");
        // W then D for 0.5 s each from the origin ends near (5.5, 1, 5.5), about 11 units per
        // second.
        Assert.Equal(new Vector3(5.5f, 1, 5.5f), me.transform.position, new Near(0.7f));
        Assert.True(walker.IsGrounded());
        walker.toggleRun = true;
        host.Run("hold W 0.5");
        // With toggleRun the same 0.5 s again covers 5.5 units, z from 5.5 to 11.
        Assert.Equal(11, me.transform.position.z, new Near(0.7f));
        host.Run("key LeftShift\nhold W 0.5");
        // Shift under toggleRun gives the slower pace: only about 3 more units, z 11 to 14.
        Assert.Equal(14, me.transform.position.z, new Near(0.7f));
        walker.toggleRun = false;
        host.Run("key Space\nwait 0.15");
        Assert.True(!walker.IsGrounded() && me.transform.position.y > 1.5f);

        MouseLook.sensitivityValue = 1;
        MouseLook.mouseInverted = true;
        // At sensitivity 1, look (3, 1) yields 30° of yaw and 10° of camera pitch, 10° per unit;
        // inverted, the upward input shows as positive x.
        host.Run("look 3 1\nwait 0.05");
        Assert.Equal(30, me.transform.eulerAngles.y, 1);
        Assert.Equal(10, me.playerCamera.transform.localEulerAngles.x, 1);

        Put(me, Find<ForceTunnel>().transform.position, 0.4f);
        Assert.True(me.transform.position.y > 5);
        MovingPlatform lift = Find<MovingPlatform>();
        walker.ResetSpeed();
        Put(me, new Vector3(-27, Mathf.Max(lift.transform.position.y + 1.3f, 1.05f), 10), 0.1f);
        float low = 99, high = -99;
        for (int i = 0; i < 200; i++)
        {
            host.Frame();
            // For each of 200 frames the player must ride 1.25 ± 0.35 above the lift, while the
            // lift itself travels more than 10 units.
            Assert.Equal(1.25f, me.transform.position.y - lift.transform.position.y, new Near(0.35f));
            low = Mathf.Min(low, lift.transform.position.y);
            high = Mathf.Max(high, lift.transform.position.y);
        }
        Assert.True(high - low > 10);
        TestHost.Until(host, () => lift.currentWayPoint == 1 && lift.transform.position.y < low + 0.01f, "the lift at its lower stop");
        // From the lower stop, walking 0.5 s along +x takes the player off the lift onto ground at
        // y 1, past x -24.5 from -27.
        host.Run("hold D 0.5\nwait 1");
        Assert.Equal(1, me.transform.position.y, new Near(0.01f));
        Assert.True(me.transform.position.x > -24.5f && walker.IsGrounded());

        Put(me, Find<Jetpack>().transform.position + Vector3.up * 0.1f, 1f);
        Assert.True(walker.useJetpack);
        host.Run("hold Space 1");
        Assert.True(me.transform.position.y > 8);
    }

    [Fact]
    public void WeaponsSwitchAndTheRailgunHitsMarksAndZooms()
    {
        PlayerController me = Enter();
        Put(me, new Vector3(0, 1, 0));
        PlayerController bob = TestHost.Remote<PlayerController>(host, 2, "Bob", new Vector3(0, 1, 8));
        WeaponController wc = me.weaponController;
        // Only the railgun has ammo, so keys 2 and 3 and a scroll all leave weapon 0 selected.
        host.Run("key 2\nkey 3\nscroll 1\nwait 0.05");
        Assert.Equal(0, wc.currentWeaponId);
        wc.AddAmmo("rocket_launcher", 5);
        host.Run("key 1\nwait 0.05");
        // A previousWeaponId of 1 shows the rocket launcher was current just before key 1, so
        // adding rockets switched to it.
        Assert.Equal(1, wc.previousWeaponId);
        host.Run("key Q\nwait 0.05");
        Assert.Equal(1, wc.currentWeaponId);
        Assert.Contains(GameFacade.soundPlayer.soundPool, s => !s.IsFree() && s.audio.clip.name == "switch");
        host.Run("scroll -1\nwait 0.05");
        Assert.Equal(0, wc.currentWeaponId);

        wc.possibleWeapons[0].damage = 40;
        host.Run("mouse left\nwait 0.05");
        // Health starts at 100, so a 40-damage rail hit leaves 60.
        Assert.Equal(60, bob.playerInfo.health);
        Assert.True(Live(Fx.BLOOD_SPARKLES));
        Assert.Contains("[texture hitmark]", host.Execute("screen"));
        RailLine rail = Find<RailLine>();
        Assert.True(rail.myMaterial.GetColor("_Color").a < 1);
        // At sensitivity 0.5, 36 units turn 180° away from the target; the 1.6 s wait outlasts the
        // rail's reload, which the ammo test shows takes over 1.5 s.
        host.Run("look 36 0\nwait 1.6\nmouse left\nwait 0.1");
        Assert.Equal(1, Decals());
        Assert.True(Live(Fx.SHOOT_SPARKLES));
        host.Wait(0.5f);
        // Destroyed objects compare false, so the first shot's rail line is gone 0.6 s after the
        // second shot.
        Assert.False(rail);

        float sensitivity = MouseLook.sensitivityValue;
        EngineHost.MouseButton(1, true);
        host.Wait(0.05f);
        Assert.Equal(30, me.playerCamera.fov);
        Assert.True(me.playerCamera.GetComponent<Vignetting>().enabled);
        // Zoom halves sensitivity; releasing restores the exact earlier value, not a rounded one.
        Assert.Equal(sensitivity * 0.5f, MouseLook.sensitivityValue, 4);
        EngineHost.MouseButton(1, false);
        host.Wait(0.05f);
        Assert.Equal(60, me.playerCamera.fov);
        Assert.False(me.playerCamera.GetComponent<Vignetting>().enabled);
        Assert.Equal(sensitivity, MouseLook.sensitivityValue);
    }

    [Fact]
    public void RocketAndGrenadeExplodeAndTheDeadDropTheirWeapon()
    {
        PlayerController me = Enter();
        Put(me, new Vector3(0, 1, 0));
        PlayerController bob = TestHost.Remote<PlayerController>(host, 2, "Bob", new Vector3(0, 1, 10));
        me.weaponController.AddAmmo("rocket_launcher", 2);
        // The added rockets select the launcher, so this click fires a rocket at the player 10
        // units ahead.
        host.Run("wait 0.05\nmouse left\nwait 0.4");
        Assert.InRange(bob.playerInfo.health, 1, 70);
        Assert.True(bob.fpsWalker.externalVelocity.z > 1);
        Assert.True(Live(Fx.EXPLOSION));
        Assert.Empty(UnityEngine.Object.FindObjectsOfType(typeof(ExplodeBullet)));

        me.weaponController.AddAmmo("grenade", 2);
        host.Run("look 0 -12\nkey G\nwait 2.5");
        // 2.5 s after the throw the grenade still exists and the thrower is unhurt; one second
        // later it has exploded and hurt its thrower.
        Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(Grenade)));
        Assert.Equal(100, me.playerInfo.health);
        host.Wait(1f);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType(typeof(Grenade)));
        Assert.InRange(me.playerInfo.health, 1, 99);
        host.Run("key G\nwait 0.2");
        ((Grenade)UnityEngine.Object.FindObjectOfType(typeof(Grenade))).SendMessage("OnWeaponTrigger");
        host.Wait(0.1f);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType(typeof(Grenade)));

        Shot(me, bob, 0, 500);
        // 500 damage kills; the dropped launcher is a one-time pickup that settles near y 0.5.
        Ammo drop = Find<Ammo>("RocketLauncherDrop(Clone)");
        Assert.Equal(Pickup.eState.state_once, drop.state);
        host.Wait(1f);
        Assert.Equal(0.5f, drop.transform.position.y, new Near(0.7f));
        me.photonView.RPC("RPC_Respawn", PhotonTargets.All, new Vector3(5, 1, 5));
        host.Wait(0.1f);
        Put(me, drop.transform.position + Vector3.up * 0.5f);
        // Picking the drop up leaves the launcher with 10 rockets and destroys the drop.
        Assert.Equal(10, me.weaponController.possibleWeapons[1].ammoCount);
        Assert.False(drop);
    }

    [Fact]
    public void ArmorTakesDamageFirstAndKillsDeathsTeamKillsSuicidesAndTheDeathZoneCount()
    {
        PlayerController me = Enter();
        PlayerInfo info = me.playerInfo;
        PlayerController bob = TestHost.Remote<PlayerController>(host, 2, "Bob", new Vector3(0, 1, 10));
        info.armor = 50;
        Shot(me, bob, 0, 80);
        // Armor absorbs damage first: of 80, armor takes its 50 and health the remaining 30, 100
        // to 70.
        Assert.Equal((0f, 70f), (info.armor, info.health));
        // Exactly the remaining 70 health kills.
        Shot(me, bob, 0, 70);
        Assert.True(info.isDeath);
        Assert.Equal((1, 1), (bob.playerInfo.killsInRound, info.deathInRound));
        Assert.False(me.impulsePart.rigidbody.isKinematic);
        Assert.Contains(MagicChat.SP.messages, m => m.Contains("Ann") && m.Contains("Bob"));

        me.photonView.RPC("RPC_Respawn", PhotonTargets.All, new Vector3(5, 1, 0));
        Shot(bob, me, 1, 200);
        Assert.Equal((1, 1), (info.killsInRound, bob.playerInfo.deathInRound));
        Shot(me, me, 1, 200);
        // A suicide costs a kill and adds a death: kills 1 to 0, deaths 1 to 2.
        Assert.Equal((0, 2), (info.killsInRound, info.deathInRound));
        Assert.True(Live(Fx.BODY_SPLASH));
        Assert.Contains("Ann accidentally killed himself", MagicChat.SP.messages);

        GameFacade.gameLogicManager.gameMode = GameLogicManager.eGameMode.teamdeathmatch;
        me.photonView.RPC("RPC_Respawn", PhotonTargets.All, new Vector3(5, 1, 0));
        bob.photonView.RPC("RPC_Respawn", PhotonTargets.All, new Vector3(-5, 1, 0));
        info.teamId = bob.playerInfo.teamId = 1;
        Shot(me, bob, 0, 100);
        // The shooter had 1 kill from the first kill; a team kill brings it to 0.
        Assert.Equal(0, bob.playerInfo.killsInRound);

        me.photonView.RPC("RPC_Respawn", PhotonTargets.All, new Vector3(5, 1, 0));
        host.Wait(0.1f);
        Put(me, new Vector3(40, -12, 0));
        // The death zone counts as a suicide: kills 0 to -1, deaths 2, plus the team kill, plus
        // this one, make 4.
        Assert.Equal((-1, 4), (info.killsInRound, info.deathInRound));
        Assert.Contains("Ann learning to fly", MagicChat.SP.messages);
    }

    [Fact]
    public void PickupsGiveTheirBonusOnlyWhenAllowedAndComeBack()
    {
        PlayerController me = Enter();
        PlayerInfo info = me.playerInfo;
        Health health = Find<Health>();
        Put(me, health.transform.position);
        // At full health the health pickup is not taken and stays active.
        Assert.Equal(Pickup.eState.state_active, health.state);
        Put(me, Vector3.up);
        info.health = 90;
        Put(me, health.transform.position);
        // From 90, health is capped at 100 and the pickup goes inactive and hidden.
        Assert.Equal((100f, Pickup.eState.state_inactive), (info.health, health.state));
        Assert.False(health.renderer.enabled);
        Assert.True(Live(Fx.PICKUP_YELLOW));

        Put(me, Find<Ammo>("RocketAmmo").transform.position);
        // Rocket ammo gives 10 rockets and selects the launcher.
        Assert.Equal((10, 1), (me.weaponController.possibleWeapons[1].ammoCount, me.weaponController.currentWeaponId));
        Put(me, Find<MegaHealth>().transform.position);
        Assert.Equal(300, info.health);
        MegaDamage mega = Find<MegaDamage>();
        // Shortened to 1 s so the fivefold damage and its material are gone after the 1 s wait.
        mega.actionTimeout = 1;
        Put(me, mega.transform.position);
        Assert.Equal(5, info.damageMultiply);
        Assert.Contains(mega.megaDamageMaterial, me.body.renderer.sharedMaterials);
        host.Wait(1f);
        Assert.Equal(1, info.damageMultiply);
        Assert.DoesNotContain(mega.megaDamageMaterial, me.body.renderer.sharedMaterials);
        Assert.Contains("Ann pickup mega damage bonus", MagicChat.SP.messages);

        Jetpack jetpack = Find<Jetpack>();
        Put(me, jetpack.transform.position);
        Assert.True(me.fpsWalker.useJetpack);
        host.Wait(15f);
        Assert.Equal(Pickup.eState.state_active, health.state);
        // After 15 s the health pickup is back, but the jetpack stays inactive while its holder
        // lives; the death below returns it and removes the jetpack.
        Assert.Equal(Pickup.eState.state_inactive, jetpack.state);
        Shot(me, me, 0, 1000);
        Assert.Equal(Pickup.eState.state_active, jetpack.state);
        Assert.False(me.fpsWalker.useJetpack);

        // What the master sends a late joiner.
        health.RPC_Sync(new Hashtable { { "state", Pickup.eState.state_inactive } });
        Assert.False(health.collider.enabled);
    }

    [Fact]
    public void ShotTriggersOpenTheGateUntilItsTimeoutAndSpinTheObjectOnce()
    {
        PlayerController me = Enter();
        Gate gate = Find<Gate>();
        GateTrigger button = Find<GateTrigger>();
        Vector3 closed = gate.transform.position;
        // With a 1 s timeout the gate opens for 2 s, holds 1 s, then starts closing within the 1.2
        // s wait.
        gate.timeout = 1;
        Put(me, new Vector3(20, 1, 20));
        host.Run("mouse left\nwait 0.1");
        Assert.Equal(Gate.eState.state_opening, gate.state);
        Assert.Equal("GateOpen", button.renderer.sharedMaterial.name);
        host.Wait(2f);
        // Fully open means exactly 4 units above the closed position.
        Assert.Equal((Gate.eState.state_opened, closed + Vector3.up * 4), (gate.state, gate.transform.position));
        host.Wait(1.2f);
        Assert.Equal(Gate.eState.state_closing, gate.state);
        Assert.Equal("GateClosed", button.renderer.sharedMaterial.name);
        // An open request while closing turns the gate back to opening; 5.5 s then covers opening,
        // timeout and closing back to the start.
        gate.RPC_Open();
        Assert.Equal(Gate.eState.state_opening, gate.state);
        host.Wait(5.5f);
        Assert.Equal((Gate.eState.state_closed, closed), (gate.state, gate.transform.position));

        RotatingObject spinner = Find<RotatingObject>();
        Put(me, new Vector3(-20, 1, 20), 1.6f);
        host.Run("mouse left\nwait 1");
        Assert.Equal(RotatingObject.eState.state_rotating, spinner.state);
        // One second after the shot the object is near half a turn; 1.1 s later it stops exactly
        // at the identity rotation.
        Assert.Equal(180, spinner.transform.eulerAngles.y, new Near(20));
        host.Wait(1.1f);
        Assert.Equal((RotatingObject.eState.state_normal, Quaternion.identity), (spinner.state, spinner.transform.rotation));
    }

    [Fact]
    public void PlatformPausesAtEachWaypointThenHeadsForTheNext()
    {
        Enter();
        MovingPlatform lift = Find<MovingPlatform>();
        float[] heights = new float[600];
        for (int i = 0; i < heights.Length; i++) { host.Frame(); heights[i] = lift.transform.position.y; }
        // Marks each frame that is the last of a pause: same height as the frame before, different
        // from the one after.
        int[] starts = Enumerable.Range(1, heights.Length - 2).Where(i => heights[i] == heights[i - 1] && heights[i] != heights[i + 1]).ToArray();
        int n = starts.Length;
        // The last two pauses sit at -0.25 and 11.95, in either order.
        Assert.Equal(new[] { -0.25f, 11.95f }, new[] { heights[starts[n - 1]], heights[starts[n - 2]] }.OrderBy(h => h), new Near(0.11f));
        // 88 to 100 frames pass from one departure to the next.
        Assert.InRange(starts[n - 1] - starts[n - 2], 88, 100);
    }

    [Fact]
    public void EffectsReturnToTheirPoolAndSoundsPlayAtTheSetVolume()
    {
        PlayerController me = Enter("{\"soundVolume\":0.4}");
        ParticleEffect.CreateEffect(Fx.EXPLOSION, Vector3.up);
        Assert.True(Live(Fx.EXPLOSION));
        host.Wait(1f);
        Assert.False(Live(Fx.EXPLOSION));

        host.Run("key Space\nwait 0.05");
        SoundObject jump = GameFacade.soundPlayer.soundPool.First(s => !s.IsFree());
        // The volume set through the prefs reaches the jump sound, 0.4.
        Assert.Equal(("jump", 0.4f), (jump.audio.clip.name, jump.audio.volume));
        host.Wait(0.6f);
        Assert.True(jump.IsFree());

        Assert.Equal("Sky", Camera.main.GetComponent<Skybox>().material.name);
        me.playerCamera.fov = 45;
        host.Wait(0.05f);
        Assert.Equal(45, Find<CopyCamera>().pcamera.fov);
        Transform sign = Find<LookAtCamera>().transform;
        // A negative dot means the sign's forward points away from the camera.
        Assert.True(Vector3.Dot(sign.forward, Camera.main.transform.position - sign.position) < 0);
        Quaternion turn = Find<Rotate360>().transform.rotation;
        host.Wait(0.1f);
        Assert.NotEqual(turn, Find<Rotate360>().transform.rotation);
    }

    [Fact]
    public void MusicFadesToTheClipAndTheLooseTestComponentsDoTheirPart()
    {
        host = TestHost.Start("networktest");
        host.Run("hold W 0.2");
        // With no Enter, this scene is driven directly: 0.2 s of W moves the spaceship about 2
        // units.
        Assert.Equal(2, Find<Spaceship>().transform.position.z, new Near(0.4f));
        Assert.Contains("[texture crosshair]\n", EngineHost.GuiText);
        Assert.Contains("Leading player:", EngineHost.GuiText);

        host = TestHost.Start("mainmenu");
        host.Run("send AudioManager StartPlay menu_music\nwait 1");
        Assert.Same(Find<AudioManager>(), AudioManager.GetInstance());
        AudioSource music = Find<AudioManager>().audio;
        Assert.Equal("menu_music", music.clip.name);
        // StartPlay fades in: about halfway after 1 s, near full after 2.2 s.
        Assert.InRange(music.volume, 0.3f, 0.7f);
        host.Wait(1.2f);
        Assert.InRange(music.volume, 0.95f, 1f);
    }

    [Fact]
    public void ExplosionHurtsAndPushesLessFartherAway()
    {
        PlayerController me = Enter();
        Put(me, new Vector3(10, 1, 0));
        PlayerController near = TestHost.Remote<PlayerController>(host, 2, "Bob", new Vector3(1, 1, 0));
        PlayerController far = TestHost.Remote<PlayerController>(host, 3, "Cid", new Vector3(-2, 1, 0));
        PlayerController out_ = TestHost.Remote<PlayerController>(host, 4, "Dan", new Vector3(0, 1, 3.5f));
        ExplodeBullet rocket = PhotonNetwork.Instantiate("Players/Rocket", Vector3.up, Quaternion.identity, 0).GetComponent<ExplodeBullet>();
        rocket.ownerWeapon = me.weaponController.possibleWeapons[1];
        rocket.direction = Vector3.right;
        rocket.OnTriggerEnter(Find<MeshCollider>());
        // Damage falls with distance from the rocket at (0, 1, 0): 66 at 1 unit, 33 at 2, none at
        // 3.5, and none to the shooter 10 units away.
        Assert.Equal((34f, 67f, 100f), (near.playerInfo.health, far.playerInfo.health, out_.playerInfo.health));
        Assert.Equal(new Vector3(13.3f, 0, 0), near.fpsWalker.externalVelocity, new Near(0.1f));
        Assert.Equal(100, me.playerInfo.health);
        Grenade grenade = PhotonNetwork.Instantiate("Players/Grenade", Vector3.up, Quaternion.identity, 0).GetComponent<Grenade>();
        grenade.ownerWeapon = me.weaponController.grenadeLauncher;
        grenade.CalculateDamage();
        // After the grenade's damage pass from the same spot, the near player's push reads 15.55
        // along x.
        Assert.Equal(new Vector3(15.55f, 0, 0), near.fpsWalker.externalVelocity, new Near(0.1f));
    }

    [Fact]
    public void NextWeaponSkipsEmptyAndUnselectableOnesAndAmmoAndIntervalGateShots()
    {
        PlayerController me = Enter();
        WeaponController wc = me.weaponController;
        BaseWeapon rail = wc.possibleWeapons[0], rocket = wc.possibleWeapons[1];
        wc.grenadeLauncher.ammoCount = 3;
        // Grenade ammo alone doesn't make weapon 2 selectable, and an empty launcher is skipped
        // both ways.
        Assert.Equal((0, 0, false), (wc.GetNextWeaponId(0, 1), wc.GetNextWeaponId(0, -1), wc.CanSwitchToWeapon(2)));
        rocket.ammoCount = 1;
        // With one rocket the cycle holds two weapons: from 0 either way gives 1, and from 1 it
        // wraps to 0.
        Assert.Equal((1, 0, 1), (wc.GetNextWeaponId(0, 1), wc.GetNextWeaponId(1, 1), wc.GetNextWeaponId(0, -1)));

        wc.SwitchWeapon(1);
        host.Run("mouse left\nwait 0.05");
        // Firing the last rocket empties the launcher and falls back to the railgun.
        Assert.Equal((0, 0), (rocket.ammoCount, wc.currentWeaponId));
        host.Run("mouse left\nwait 0.1\nmouse left\nwait 0.1");
        Assert.False(rail.IsReadyForShoot());
        // Two clicks 0.2 s apart yield one rail line: the second click falls inside the reload.
        Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(RailLine)));
        host.Wait(1.5f);
        Assert.Equal((true, -1), (rail.IsReadyForShoot(), rail.ammoCount));
        rail.chainShoots = true;
        // GetSoundObject gives null once every voice plays, so this loop ends with all voices
        // looping; the shot below must still fire with no free voice.
        for (SoundObject voice; (voice = GameFacade.soundPlayer.GetSoundObject("death")) != null; ) voice.StartLoop();
        host.Run("mouse left\nwait 0.05");
        Assert.False(rail.IsReadyForShoot());
    }

    [Fact]
    public void DecalsKeepTheLatestTwentyOnTheMapLayerOnly()
    {
        Enter();
        RuntimeDecalSystem decals = RaycastWeapon.decalSystem;
        MeshCollider floor = Find<MeshCollider>();
        // Twenty-five decals at x 0 to 24, then one on the gate trigger, then one on a blocker on
        // the floor's layer at x 25.
        for (int i = 0; i < 25; i++) decals.AddDecal(floor, new Vector3(i, 0, 0), Vector3.down, Vector3.forward);
        decals.AddDecal(Find<GateTrigger>().collider, Vector3.zero, Vector3.down, Vector3.forward);
        GameObject blocker = new GameObject("Blocker", typeof(MeshCollider)) { layer = floor.gameObject.layer };
        blocker.GetComponent<MeshCollider>().sharedMesh = floor.sharedMesh;
        decals.AddDecal(blocker.collider, new Vector3(25, 0, 0), Vector3.down, Vector3.forward);
        Edelweiss.DecalSystem.DS_Decals ds = Find<Edelweiss.DecalSystem.DS_Decals>();
        Assert.Equal(20, ds.Projectors.Count);
        // Keeping the latest 20 of 26 leaves x 6 to 25; had the trigger's decal been kept, the
        // first would be x 7.
        Assert.Equal(6f, ds.Projectors[0].Position.x);
    }

    [Fact]
    public void SoundPlayerTakesTheFirstFreeVoiceAndNoneWhenAllPlay()
    {
        host = TestHost.Start(null);
        SoundPlayer player = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Managers/SoundPlayer"))).GetComponent<SoundPlayer>();
        host.Wait(0.05f);
        SoundObject[] voices = Enumerable.Range(0, 20).Select(i => { SoundObject v = player.GetSoundObject("death"); v.PlayOnce(); return v; }).ToArray();
        // Twenty requests hand out the whole pool in pool order.
        Assert.Equal(player.soundPool, voices);
        Assert.Null(player.GetSoundObject("jump"));
        voices[3].Stop();
        // A stopped voice is free again and is the first handed out.
        Assert.Same(voices[3], player.GetSoundObject("jump"));
        Assert.Equal("jump", voices[3].audio.clip.name);
        host.Wait(0.6f);
        Assert.Same(voices[0], player.GetFreeSoundObject());
    }

    [Fact]
    public void FallAlertOnlyWhenLandingMoreThanTheThresholdBelowTheStart()
    {
        PlayerController me = Enter();
        // Landing from y 10.5 gives no alert; from 12.5 the alert appears.
        Assert.DoesNotContain("Ouch", TestHost.Log(() => Put(me, new Vector3(0, 10.5f, 0), 1.5f)));
        Assert.True(me.fpsWalker.IsGrounded());
        Assert.Contains("Ouch! Fell 1", TestHost.Log(() => Put(me, new Vector3(0, 12.5f, 0), 1.5f)));
    }

    /// <summary>
    /// Tolerance comparer for Assert.Equal: values within d, inclusive, count as equal; GetHashCode
    /// returns 0 so only Equals decides, also element by element for sequences.
    /// </summary>
    class Near : System.Collections.Generic.IEqualityComparer<Vector3>, System.Collections.Generic.IEqualityComparer<float>
    {
        readonly float d;
        public Near(float d) { this.d = d; }
        public bool Equals(Vector3 a, Vector3 b) { return (a - b).magnitude <= d; }
        public bool Equals(float a, float b) { return Mathf.Abs(a - b) <= d; }
        public int GetHashCode(Vector3 v) { return 0; }
        public int GetHashCode(float v) { return 0; }
    }
}
