// The combat part of the host: level objects and pickups of the game scene, bullets, drops, effects, sounds, and networktest's loose components.
using UnityEngine;
using static SceneKit;

public static partial class Scenes
{
    /// <summary>
    /// Builds the combat side of the game scenes: it registers builders for projectiles, the rocket
    /// launcher drop, the rail line, particle effects and the sound player, and it fills the level
    /// root with pickups, switches, a lift and hazards. The helpers stack on one another. Thing
    /// makes a box-collider object with a renderer on a named layer. View adds a PhotonView that
    /// observes one component. PickupAt adds a spinning trigger pickup, and AmmoAt sets its weapon
    /// type. HighSpawn is where the extra spawn point sits: 20 above the origin, high over the
    /// floor.
    /// </summary>
    public static readonly Vector3 HighSpawn = new Vector3(0, 20, 0);

    /// <summary>
    /// Ties each path the scripts load to the builder method or lambda for it.
    /// </summary>
    static partial void RegisterCombat()
    {
        EngineHost.RegisterPrefab("Players/Rocket", Rocket);
        EngineHost.RegisterPrefab("Players/Grenade", GrenadePrefab);
        // The drop is an ammo pickup with no parent and id 0, so View keeps the view's own id. Its
        // weaponType matches the rocket launcher, whose throwPrefab in GameScene names this path.
        EngineHost.RegisterPrefab("Players/RocketLauncherDrop", () => AmmoAt(null, "RocketLauncherDrop", 0, Vector3.zero, "rocket_launcher").gameObject);
        EngineHost.RegisterPrefab("Players/WeaponRail", Rail);
        EngineHost.RegisterPrefab("Players/Explosion", () => Effect("Explosion", ParticleEffect.eParticleEffectType.EXPLOSION));
        EngineHost.RegisterPrefab("Players/PickupEffect", () => Effect("PickupEffect", ParticleEffect.eParticleEffectType.PICKUP_YELLOW));
        EngineHost.RegisterPrefab("Players/ShootSparkles", () => Effect("ShootSparkles", ParticleEffect.eParticleEffectType.SHOOT_SPARKLES));
        EngineHost.RegisterPrefab("Players/BloodSparkles", () => Effect("BloodSparkles", ParticleEffect.eParticleEffectType.BLOOD_SPARKLES));
        EngineHost.RegisterPrefab("Players/BodySplash", () => Effect("BodySplash", ParticleEffect.eParticleEffectType.BODY_SPLASH));
        EngineHost.RegisterPrefab("Managers/SoundPlayer", Sounds);
    }

    /// <summary>
    /// Every object made here gets a BoxCollider with the given size and trigger flag, plus a
    /// MeshRenderer whose material comes from Mat under the object's own name. The extra components
    /// are added by Go before the layer and position are set.
    /// </summary>
    static GameObject Thing(string name, Transform parent, Vector3 at, Vector3 size, string layer, bool trigger, params System.Type[] components)
    {
        GameObject go = Go(name, parent, components);
        go.layer = LayerMask.NameToLayer(layer);
        go.transform.position = at;
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.size = size;
        box.isTrigger = trigger;
        go.AddComponent<MeshRenderer>().material = Mat(name);
        return go;
    }

    /// <summary>
    /// The PhotonView observes the new component, so that component carries the object's network
    /// sync. Scene objects here use fixed ids 11 to 16 and 21 to 23, apart from the ids 1 to 3 that
    /// GameScene uses, and new ones must not collide with either set. An id of 0 means the view's
    /// id is left unset, which is how the prefab builders call it.
    /// </summary>
    static T View<T>(GameObject go, int id) where T : Component
    {
        PhotonView view = go.AddComponent<PhotonView>();
        T c = go.AddComponent<T>();
        view.observed = c;
        if (id != 0) view.viewID = id;
        return c;
    }

    static T PickupAt<T>(Transform parent, string name, int id, Vector3 at) where T : Pickup
    {
        // Pickups are unit cubes on the Triggers layer, set as triggers, and spin through
        // Rotate360 at speed 90.
        GameObject go = Thing(name, parent, at, Vector3.one, "Triggers", true, typeof(Rotate360));
        go.GetComponent<Rotate360>().speed = 90;
        return View<T>(go, id);
    }

    static Ammo AmmoAt(Transform parent, string name, int id, Vector3 at, string weaponType)
    {
        Ammo ammo = PickupAt<Ammo>(parent, name, id, at);
        ammo.weaponType = weaponType;
        return ammo;
    }

    static partial void AddCombatObjects(Transform level)
    {
        // Floor and walls: a mesh collider of the same box and a renderer, so rail decals land on them.
        foreach (BoxCollider box in level.GetComponentsInChildren<BoxCollider>())
        {
            // This loop runs before any pickup or switch is added, so it only reaches the boxes
            // already under the level: the floor and four walls from Solid. Objects added later in
            // this method don't get the extra collider or renderer.
            box.gameObject.AddComponent<MeshCollider>().sharedMesh = new Mesh { bounds = new Bounds(box.center, box.size) };
            box.gameObject.AddComponent<MeshRenderer>().material = Mat(box.name);
        }

        // Along x = 20, between two spawn points; the jetpack nearer the middle.
        PickupAt<Health>(level, "Health", 11, new Vector3(20, 1, -12));
        AmmoAt(level, "RocketAmmo", 12, new Vector3(20, 1, -6), "rocket_launcher");
        // Three grenades, the same count the grenade launcher starts with in Player.
        AmmoAt(level, "GrenadeAmmo", 13, new Vector3(20, 1, 0), "grenade").ammoCount = 3;
        PickupAt<MegaHealth>(level, "MegaHealth", 14, new Vector3(20, 1, 6));
        // The pickup is handed a glow material to pass on; the pickup itself is built like the
        // others.
        PickupAt<MegaDamage>(level, "MegaDamage", 15, new Vector3(20, 1, 12)).megaDamageMaterial = Mat("MegaDamageGlow");
        PickupAt<Jetpack>(level, "Jetpack", 16, new Vector3(-10, 1, 0));

        // The gate and its shootable trigger in front of the spawn point at (20, z 20); the same for the rotating object at (-20, z 20).
        Gate gate = View<Gate>(Thing("Gate", level, new Vector3(12, 2, 27), new Vector3(6, 4, 1), "Map", false), 21);
        gate.openPosition = new Vector3(0, 4, 0);
        GateTrigger gt = Thing("GateTrigger", level, new Vector3(20, 1.7f, 26), new Vector3(1, 1, 0.2f), "Default", true, typeof(GateTrigger)).GetComponent<GateTrigger>();
        gt.gate = gate;
        gt.openMaterial = Mat("GateOpen");
        // The closed material is both the renderer's start material and closeMaterial, so the
        // trigger starts out looking closed and has that material to switch back to.
        gt.renderer.sharedMaterial = gt.closeMaterial = Mat("GateClosed");

        // Built like the gate: a solid object with view id 22, and a thin shootable trigger that
        // holds a reference to it.
        RotatingObject rotating = View<RotatingObject>(Thing("RotatingObject", level, new Vector3(-12, 2, 26), new Vector3(4, 4, 0.5f), "Map", false), 22);
        rotating.rotatingAxis = Vector3.up;
        RotatingTrigger rt = Thing("RotatingTrigger", level, new Vector3(-20, 1.7f, 26), new Vector3(1, 1, 0.2f), "Default", true, typeof(RotatingTrigger)).GetComponent<RotatingTrigger>();
        rt.rObj = rotating;
        rt.openMaterial = Mat("RotatingOn");
        rt.renderer.sharedMaterial = rt.closeMaterial = Mat("RotatingOff");

        // A lift by the west wall: it stops about 1 short of a waypoint, its top level with the floor, then 12 up.
        MovingPlatform lift = View<MovingPlatform>(Thing("MovingPlatform", level, Vector3.zero, new Vector3(4, 0.5f, 4), "Map", false), 23);
        // The lift is made at the origin. Where it goes afterwards is up to MovingPlatform and
        // these two waypoints, which are 14 apart in height.
        lift.WayPoints = new[] { new Vector3(-27, -1.25f, 10), new Vector3(-27, 12.75f, 10) };
        GameObject top = Thing("PlatformTrigger", lift.transform, Vector3.zero, new Vector3(4, 2.5f, 4), "Triggers", true, typeof(MovingPlatformTrigger));
        // Thing set the world position to zero, so this local offset places the trigger relative
        // to the lift. A 2.5-tall box centred 1.25 up covers the space from the lift's centre to
        // 2.5 above it.
        top.transform.localPosition = new Vector3(0, 1.25f, 0);

        Thing("ForceTunnel", level, new Vector3(-20, 1.5f, -10), new Vector3(3, 3, 3), "Triggers", true, typeof(ForceTunnel)).GetComponent<ForceTunnel>().force = 20;
        // A 300 by 10 by 300 box centred at y -15 spans y -20 to -10. That is well below and far
        // wider than the 60 by 60 floor, so anything falling off the level passes through it.
        Thing("DeathZone", level, new Vector3(0, -15, 0), new Vector3(300, 10, 300), "Triggers", true, typeof(DeathZone));
        Go("SkyBox", level, typeof(SkyBoxInitializer)).GetComponent<SkyBoxInitializer>().skybox = Mat("Sky");
        // It is tagged Respawn like the four points in GameScene, so it is a fifth spawn point.
        GameObject spawn = Go("HighSpawnPoint", level, typeof(SpawnPoint));
        spawn.tag = "Respawn";
        spawn.transform.position = HighSpawn;
        Go("Sign", level, typeof(MeshRenderer), typeof(LookAtCamera)).transform.position = new Vector3(0, 4, 28);
    }

    static GameObject Rocket()
    {
        // The rocket is a kinematic trigger, so physics doesn't move it, and it carries an
        // ExplodeBullet with explode force 20.
        GameObject go = Go("Rocket", null, typeof(MeshRenderer));
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        go.AddComponent<Rigidbody>().isKinematic = true;
        View<ExplodeBullet>(go, 0).explodeForce = 20;
        return go;
    }

    static GameObject GrenadePrefab()
    {
        // The Rigidbody is added without isKinematic, so the grenade falls and bounces on its 0.3
        // box. It has a lifetime of 3 and a damage radius of 4.
        GameObject go = Go("Grenade", null, typeof(MeshRenderer), typeof(Rigidbody));
        go.AddComponent<BoxCollider>().size = Vector3.one * 0.3f;
        Grenade g = View<Grenade>(go, 0);
        g.lifeTime = 3;
        g.damageRadius = 4;
        return go;
    }

    static GameObject Rail()
    {
        RailLine line = Go("WeaponRail", null, typeof(LineRenderer), typeof(RailLine)).GetComponent<RailLine>();
        Material m = Mat("Rail");
        // The rail line gets a light blue colour (0.3, 0.8, 1) on the material from Mat.
        m.SetColor("_Color", new Color(0.3f, 0.8f, 1f, 1f));
        line.renderer.material = m;
        return line.gameObject;
    }

    static GameObject Effect(string name, ParticleEffect.eParticleEffectType type)
    {
        GameObject go = Go(name, null, typeof(ParticleSystem), typeof(ParticleEffect));
        // fxType picks the effect kind. Every effect shares the same particle settings: 50 per
        // second, each living 0.5.
        go.GetComponent<ParticleEffect>().fxType = type;
        ParticleSystem ps = go.GetComponent<ParticleSystem>();
        ps.emissionRate = 50;
        ps.startLifetime = 0.5f;
        return go;
    }

    static GameObject Sounds()
    {
        SoundPlayer player = Add<SoundPlayer>("SoundPlayer", null);
        // One clip is made per PlayerSounds name. The explosion clip takes 1.5 and every other
        // clip 0.5. With the nine names listed in GameScene, this gives nine clips.
        player.sounds = System.Array.ConvertAll(PlayerSounds, s => new AudioClip(s, s == "explosion" ? 1.5f : 0.5f));
        // The array grows by one so a pickup clip can be added. With nine player sounds, "pickup"
        // ends up at index 9.
        System.Array.Resize(ref player.sounds, player.sounds.Length + 1);
        player.sounds[player.sounds.Length - 1] = new AudioClip("pickup", 0.5f);
        return player.gameObject;
    }

    // The loose components no other scene holds (networktest).
    static void LooseComponents()
    {
        // Each object is a root with no parent and no PhotonView. The crosshair texture is a blank
        // 32 by 32.
        Go("Spaceship", null, typeof(Spaceship));
        Add<CrossHair>("CrossHair", null).crossHairTexture = new Texture2D(32, 32) { name = "crosshair" };
        Add<GUITest>("GUITest", null).skin = new GUISkin();
    }
}
