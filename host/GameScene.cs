// The game scenes (map_dm2, map_dm3, map_dm4, gametest), the two player prefabs and the in-game windows.
using UnityEngine;
using static SceneKit;

public static partial class Scenes
{
    // Sound names the players use; Managers/SoundPlayer holds a placeholder clip for each.
    static readonly string[] PlayerSounds = { "damage", "death", "explosion", "switch", "respawn", "jump", "rail", "rocket", "grenade" };

    /// <summary>
    /// Registers the layer names before any scene is built, because the builders here and in
    /// CombatScenes look layers up by name. One builder, GameScene, serves all four maps. It makes
    /// a 60 by 60 floor, four walls, four spawn points and the combat objects, then the networked
    /// managers with view ids 1 to 3 in a fixed order. Player assembles a whole character from
    /// components: camera, ragdoll bones and three weapons. The in-game windows are built with
    /// SceneKit's Add, Label and Button helpers, and team variants differ only in extra buttons,
    /// tables or names.
    /// </summary>
    static partial void RegisterGame()
    {
        EngineHost.SetLayerNames("Characters", "Map", "Triggers");
        foreach (string map in new[] { "map_dm2", "map_dm3", "map_dm4", "gametest" }) EngineHost.RegisterScene(map, GameScene);
        EngineHost.RegisterPrefab("Players/SpaceWarrior", () => Player("SpaceWarrior"));
        EngineHost.RegisterPrefab("Players/SpaceGirl", () => Player("SpaceGirl"));
        EngineHost.RegisterPrefab(UIGameMenu.PREFAB_PATH, () => GameMenu("UIGameMenu", false));
        EngineHost.RegisterPrefab(UIGameMenu.TEAM_PREFAB_PATH, () => GameMenu("UIGameMenuTeam", true));
        EngineHost.RegisterPrefab(UIStatistic.PREFAB_PATH, () => Statistic("UIStatistic", -1));
        EngineHost.RegisterPrefab(UIStatistic.TEAM_PREFAB_PATH, () => Statistic("UIStatisticTeam", 0, 1));
        EngineHost.RegisterPrefab(UIRoundResults.PREFAB_PATH, () => RoundResults("UIRoundResults"));
        EngineHost.RegisterPrefab(UIRoundResults.TEAM_PREFAB_PATH, () => RoundResults("UIRoundResultsTeam"));
        EngineHost.RegisterPrefab("UI/GameUserEntry", UserEntry);
        EngineHost.RegisterPrefab("Decals/RailDecalSystem", DecalSystem);
    }

    // Level objects, pickups and the like (host/CombatScenes.cs) join the level root here.
    static partial void AddCombatObjects(Transform level);

    static void GameScene()
    {
        // Every object in the level, walls and spawn points included, sits under this one root.
        // AddCombatObjects relies on that when it scans the root's box colliders.
        Transform level = Go("Level", null).transform;
        // The floor is centred at -0.5 with thickness 1, so its top surface is at y 0.
        Solid(level, "Floor", new Vector3(0, -0.5f, 0), new Vector3(60, 1, 60));
        for (int i = 0; i < 4; i++)
        {
            // Rotating (0, 0, 30) by 90·i puts wall centres at (0,0,30), (30,0,0), (0,0,-30) and
            // (-30,0,0). Even walls run 60 along x and odd walls run 60 along z. Each is 6 tall
            // and centred at y 3, so it stands from the floor up.
            Vector3 side = Quaternion.Euler(0, 90 * i, 0) * new Vector3(0, 0, 30);
            Solid(level, "Wall" + i, side + Vector3.up * 3, i % 2 == 0 ? new Vector3(60, 6, 1) : new Vector3(1, 6, 60));
        }
        for (int i = 0; i < 4; i++)
        {
            GameObject spawn = Go("SpawnPoint" + i, level, typeof(SpawnPoint));
            spawn.tag = "Respawn";
            // (20, 0, 20) rotated the same way gives the corners (20,20), (20,-20), (-20,-20) and
            // (-20,20) in x and z, each 1.1 above the floor.
            spawn.transform.position = Quaternion.Euler(0, 90 * i, 0) * new Vector3(20, 0, 20) + Vector3.up * 1.1f;
        }
        AddCombatObjects(level);

        // Order matters: GameController.Awake spawns the player, whose Awake reads these three.
        SceneView<GameLogicManager>("GameLogicManager", 1);
        SceneView<MagicChat>("Chat", 2);
        Hud();
        SceneView<GameController>("GameController", 3).playerPrefab = "Players/SpaceWarrior";
    }

    /// <summary>
    /// Solid objects get only a box collider on the Map layer. Their mesh collider and renderer are
    /// added later by AddCombatObjects.
    /// </summary>
    static void Solid(Transform parent, string name, Vector3 position, Vector3 size)
    {
        GameObject go = Go(name, parent, typeof(BoxCollider));
        go.layer = LayerMask.NameToLayer("Map");
        go.transform.position = position;
        go.GetComponent<BoxCollider>().size = size;
    }

    /// <summary>
    /// Unlike View in CombatScenes, this always sets the id and never sets the PhotonView's
    /// observed component.
    /// </summary>
    static T SceneView<T>(string name, int id) where T : Component
    {
        GameObject go = Go(name, null, typeof(PhotonView), typeof(T));
        go.GetComponent<PhotonView>().viewID = id;
        return go.GetComponent<T>();
    }

    static Texture2D Texture(string name, int width, int height) { return new Texture2D(width, height) { name = name }; }

    static void Hud()
    {
        GameGUI gui = Add<GameGUI>("GameGUI", null);
        Transform t = gui.transform;
        // Each label starts empty except health, which shows "100", and grenades, which show "0".
        gui.stateLabel = Label(t, "StateLabel", "");
        gui.pingLabel = Label(t, "PingLabel", "");
        gui.roundLabel = Label(t, "RoundLabel", "");
        gui.killLabel = Label(t, "KillLabel", "");
        gui.healthLabel = Label(t, "HealthLabel", "100");
        gui.ammoLabel = Label(t, "AmmoLabel", "");
        gui.deathLabel = Label(t, "DeathLabel", "");
        gui.grenadeLabel = Label(t, "GrenadeLabel", "0");
        gui.armorSprite = Add<UISprite>("ArmorSprite", t);
        gui.ammoSprite = Add<UISprite>("AmmoSprite", t);
        gui.healthSprite = Add<UISprite>("HealthSprite", t);
        gui.damageIndicator = Add<UITexture>("DamageIndicator", t);
        gui.A10Logo = Add<UITexture>("Logo", t).gameObject;
        // Blank textures sized 1024 by 768 for the full-screen damage overlay, and smaller ones
        // for hit marks and the two crosshairs.
        gui.damageTexture = Texture("damage", 1024, 768);
        gui.hitTexture = Texture("hitmark", 32, 32);
        gui.crossHairTexture = Texture("crosshair", 32, 32);
        gui.crossHairTextureReload = Texture("crosshair_reload", 64, 64);
    }

    static GameObject Player(string name)
    {
        GameObject root = Go(name, null, typeof(CharacterController), typeof(FPSWalkerEnhanced), typeof(PhotonView), typeof(Animation),
            typeof(SoundsController), typeof(PlayerSync), typeof(WeaponController), typeof(PlayerInfo), typeof(PlayerAnimation), typeof(PlayerController));
        root.tag = "Player";
        root.layer = LayerMask.NameToLayer("Characters");
        Transform t = root.transform;
        // PlayerSync is what the player's PhotonView observes, so it carries the player's network
        // state.
        root.GetComponent<PhotonView>().observed = root.GetComponent<PlayerSync>();
        // Three empty clips, named StayGun, RunGun and Jump.
        root.animation.clips = new[] { new AnimationClip("StayGun"), new AnimationClip("RunGun"), new AnimationClip("Jump") };

        SoundsController sounds = root.GetComponent<SoundsController>();
        // These names must match entries in PlayerSounds, because the sound player builds one clip
        // per entry there.
        sounds.damageSound = "damage";
        sounds.deathSound = "death";
        sounds.explodeSound = "explosion";
        sounds.switchWeaponSound = "switch";
        sounds.respawnSound = "respawn";

        PlayerInfo info = root.GetComponent<PlayerInfo>();
        info.skins = Skins(name);

        PlayerController pc = root.GetComponent<PlayerController>();
        pc.body = Add<MeshRenderer>("body", t).gameObject;
        // The body starts with the first of the skins Skins returns for this player name.
        pc.body.renderer.materials = new[] { info.skins[0] };
        pc.bodyParts = new GameObject[0];
        pc.bip = Go("bip", t);
        // Bones under bip: the spine 0.4 up, the pelvis at bip's origin, and the head 0.5 above
        // the spine, so 0.9 above bip.
        Transform spine = RagdollPart(pc.bip.transform, "Spine", Vector3.up * 0.4f);
        RagdollPart(pc.bip.transform, "Pelvis", Vector3.zero);
        RagdollPart(spine, "Head", Vector3.up * 0.5f);
        // The spine does several jobs: PlayerSync gets it, it is the part that takes impulses, and
        // Weapon uses it as the hands that hold the remote weapon copies.
        root.GetComponent<PlayerSync>().spine = spine;
        pc.impulsePart = spine.gameObject;
        pc.jetpack = Go("jetpack", t);
        Go("Particles", pc.jetpack.transform, typeof(ParticleSystem));

        GameObject eye = Go("Camera", t, typeof(Camera), typeof(AudioListener), typeof(MouseLook), typeof(Vignetting));
        eye.tag = "MainCamera";
        // The eye is 0.7 above the player's origin. Vignetting is added but starts disabled.
        eye.transform.localPosition = Vector3.up * 0.7f;
        eye.GetComponent<Vignetting>().enabled = false;
        // The weapon camera is a child of the main camera and copies it, through CopyCamera, to
        // draw the first-person weapons.
        Go("WeaponCamera", eye.transform, typeof(Camera), typeof(CopyCamera)).GetComponent<CopyCamera>().copyCamera = eye.camera;

        // Ammo counts are -1 for the railgun, 10 for rockets and 3 for grenades. Each weaponType
        // must match the ammo pickups' weaponType strings in CombatScenes.
        RaycastWeapon rail = Weapon<RaycastWeapon>(eye.transform, spine, "Railgun", "railgun", -1, "rail");
        rail.shootInterval = 1.5f;
        rail.alternateZoom = true;
        rail.alternateZoomValue = 30;
        rail.alternateTexture = Texture("railzoom", 1024, 768);
        rail.mouseSensitivityMultiply = 0.5f;
        ExplodeBulletWeapon rocket = Weapon<ExplodeBulletWeapon>(eye.transform, spine, "RocketLauncher", "rocket_launcher", 10, "rocket");
        rocket.shootInterval = 1f;
        // Both paths are registered in CombatScenes: the rocket projectile and the launcher's drop
        // pickup.
        rocket.bulletPrefab = "Players/Rocket";
        rocket.throwPrefab = "Players/RocketLauncherDrop";
        GrenadeWeapon grenade = Weapon<GrenadeWeapon>(eye.transform, spine, "GrenadeLauncher", "grenade", 3, "grenade");
        grenade.bulletPrefab = "Players/Grenade";
        // The grenade launcher is marked not selectable, unlike the railgun and rocket launcher.
        grenade.selectable = false;
        return root;
    }

    static Transform RagdollPart(Transform parent, string name, Vector3 at)
    {
        GameObject part = Go(name, parent, typeof(BoxCollider), typeof(Rigidbody));
        part.layer = LayerMask.NameToLayer("Characters");
        part.transform.localPosition = at;
        part.GetComponent<BoxCollider>().size = new Vector3(0.4f, 0.4f, 0.4f);
        part.GetComponent<BoxCollider>().enabled = false;
        part.GetComponent<Rigidbody>().isKinematic = true;
        return part.transform;
    }

    // The first-person weapon under the camera (shootPoint, Body_01 for the skin) and its copy in the body's hands for others.
    static T Weapon<T>(Transform eye, Transform hands, string name, string type, int ammo, string sound) where T : BaseWeapon
    {
        T w = Add<T>(name, eye);
        // Each weapon sits at (0.3, -0.3, 0.5) from the camera, and its shoot point is one unit
        // ahead of it. The remote copy under the spine repeats that same shoot-point offset.
        w.transform.localPosition = new Vector3(0.3f, -0.3f, 0.5f);
        w.weaponType = type;
        w.ammoCount = ammo;
        w.soundName = sound;
        Go("shootPoint", w.transform).transform.localPosition = Vector3.forward;
        Add<MeshRenderer>("Body_01", w.transform).material = Mat(name);
        w.remoteTransform = Go(name + "Remote", hands).transform;
        w.remoteShootPoint = Go("shootPoint", w.remoteTransform).transform;
        w.remoteShootPoint.localPosition = Vector3.forward;
        return w;
    }

    static GameObject GameMenu(string name, bool team)
    {
        UIGameMenu w = Add<UIGameMenu>(name, null);
        w.mouseSensSlider = Add<UISlider>("SensitivitySlider", w.transform);
        // The slider reports its changes to the menu's own object.
        w.mouseSensSlider.eventReceiver = w.gameObject;
        Button(w.transform, "ContinueButton", "Continue", w.gameObject, "OnContinueButton");
        Button(w.transform, "DisconnectButton", "Disconnect", w.gameObject, "OnDisconnectButton");
        // Only the team variant gets the switch-team button, which calls OnSwitchTeam.
        if (team) Button(w.transform, "SwitchTeamButton", "Switch team", w.gameObject, "OnSwitchTeam");
        return w.gameObject;
    }

    // One table per team id, each with both score labels (a table writes the one of its team).
    static GameObject Statistic(string name, params int[] teams)
    {
        UIStatistic w = Add<UIStatistic>(name, null);
        // Score labels exist only when more than one team is passed. The free-for-all call (-1)
        // gets one table named Table and null score labels. The team call (0, 1) gets BlueTable
        // and RedTable, each holding both labels.
        UILabel blue = teams.Length > 1 ? Label(w.transform, "BlueTeamScore", "0") : null;
        UILabel red = teams.Length > 1 ? Label(w.transform, "RedTeamScore", "0") : null;
        foreach (int team in teams)
        {
            TableUserList table = Go(team < 0 ? "Table" : team == 0 ? "BlueTable" : "RedTable", w.transform, typeof(UITable), typeof(TableUserList)).GetComponent<TableUserList>();
            table.teamId = team;
            table.blueTeamScore = blue;
            table.redTeamScore = red;
        }
        return w.gameObject;
    }

    static GameObject UserEntry()
    {
        // An entry is two labels, Player (empty) and Stat ("0"), which the user lists fill in.
        EntryUserList e = Add<EntryUserList>("GameUserEntry", null);
        Label(e.transform, "Player", "");
        Label(e.transform, "Stat", "0");
        return e.gameObject;
    }

    static GameObject RoundResults(string name)
    {
        UIRoundResults w = Add<UIRoundResults>(name, null);
        // The winner label starts as "Winner: %1".
        w.winnerLabel = Label(w.transform, "WinnerLabel", "Winner: %1");
        Button(w.transform, "MenuButton", "Menu", w.gameObject, "OnMenuButton");
        return w.gameObject;
    }

    static GameObject DecalSystem()
    {
        RuntimeDecalSystem system = Add<RuntimeDecalSystem>("RailDecalSystem", null);
        // The decal prefab is built as its own root object, not as a child of the system that
        // references it.
        system.decalSystemPrefab = Add<Edelweiss.DecalSystem.DS_Decals>("RailDecals", null).gameObject;
        return system.gameObject;
    }
}
