/*
 * Fills the host's scene table. Register maps "Main Menu" and "Mission 1" to "Mission 8" to
 * builders, and every mission is built by the same Mission method, which reads the active scene's
 * name to pick the ending. The builders create objects with Make and give scripts blank named
 * assets from Named. Shots, effects and the muzzle flash become prefabs through Host.MakeAsset,
 * which takes them out of the scene. Builders run inside Host.Load, which holds back Awake and
 * OnEnable until the builder returns, so every field set here is in place before a script wakes.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// The host's scenes, built in code as the engine would load them: the main menu and the missions.
/// Art is blank: textures, clips and skins are plain named objects.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// The order sets the gun index for every per-gun array the player gets.
    /// </summary>
    public static readonly string[] GunNames = { "Thompson", "M1_Garand", "Enfield", "KAR98", "type_2", "springfield", "MP40", "BAR", "firethrower", "Colt" };

    public static void Register()
    {
        Host.AddScene("Main Menu", MainMenu);
        // i runs 1 to 8, giving "Mission 1" to "Mission 8"; registering a name again replaces its
        // builder.
        for (int i = 1; i <= 8; i++)
        {
            Host.AddScene("Mission " + i, Mission);
        }
    }

    /// <summary>
    /// With no parent, position is the world position; with a parent it is relative to that parent.
    /// </summary>
    public static GameObject Make(string name, Transform parent = null, Vector3 position = default)
    {
        GameObject g = new GameObject(name);
        g.transform.parent = parent;
        g.transform.localPosition = position;
        return g;
    }

    public static T Named<T>(string name) where T : Object, new()
    {
        T asset = new T();
        asset.name = name;
        return asset;
    }

    public static void MainMenu()
    {
        GameObject camera = Make("Menu Camera", null, new Vector3(0, 1.5f, -5));
        camera.AddComponent<Camera>();
        camera.AddComponent<AudioSource>();
        MainMenu menu = camera.AddComponent<MainMenu>();
        FadeGUI fade = camera.AddComponent<FadeGUI>();
        menu.skin = fade.skin = Named<GUISkin>("Menu");
        menu.weaponSkin = Named<GUISkin>("Weapons");
        menu.endPos = new Vector3(0, 1, -1);
        menu.endRot = new Vector3(40, 0, 0);
        menu.bigNoise = Named<AudioClip>("Big Noise");
        menu.smallNoise = Named<AudioClip>("Small Noise");
        menu.pages = new Page[8];
        menu.missionClips = new AudioClip[8];
        // Entry i belongs to mission i + 1: for i = 0 the textures are "Mission 1 Left" and
        // "Mission 1 Right" and the clip is "Mission 1 Narration".
        for (int i = 0; i < 8; i++)
        {
            menu.pages[i] = new Page { leftPage = Named<Texture>("Mission " + (i + 1) + " Left"), rightPage = Named<Texture>("Mission " + (i + 1) + " Right") };
            menu.missionClips[i] = Named<AudioClip>("Mission " + (i + 1) + " Narration");
        }

        // The journal opens with an animation whose event sets the menu zoomed a second later.
        GameObject holder = Make("Journal Holder", camera.transform, new Vector3(0, 0, 1));
        GameObject journal = Make("Journal", holder.transform);
        journal.AddComponent<MenuAnim>();
        Host.OnAnimation(journal.AddComponent<Animator>(), null, "SetZoomed", 1);
        menu.pagesToChange = new[] { Make("Left Page", journal.transform).AddComponent<Renderer>(), Make("Right Page", journal.transform).AddComponent<Renderer>() };
        // Because the holder starts inactive, the journal's Animator is not enabled at load. The
        // null-parameter event that sends SetZoomed is scheduled only when the holder is
        // activated, which enables the Animator.
        holder.SetActive(false);
        menu.thingToActivate = holder;
        menu.thingsToDeactivate = new[] { Make("Menu Props") };
        menu.missionPlayer = Make("Narration", camera.transform).AddComponent<AudioSource>();
    }

    public static void Mission()
    {
        // Stored under the path "MuzzleFlash" so Resources.Load finds it; as an asset it is out of
        // the scene and not run by frames.
        Host.MakeAsset(Make("MuzzleFlash").AddComponent<ParticleSystem>().gameObject, "MuzzleFlash");
        Make("Sun").AddComponent<Light>();
        Make("Ads").AddComponent<PlayRewardedAd>();
        // Player() leaves the player at the origin. The enemy at z = 20 with yaw 180 therefore
        // faces it, and the ally 3 units to its right aims at objects tagged Enemy.
        Player();
        // The enemy ahead holds its ground while the player is inside a third of its range.
        Soldier("Enemy", "Enemy", "Player", new Vector3(0, 0, 20), 180).canMove = false;
        Soldier("Ally", "Ally", "Enemy", new Vector3(3, 0, 0), 0);

        // Both objectives lie on the path to the enemy, at z = 6 and z = 8, each a trigger box 6
        // wide.
        Objective first = MakeObjective("First Objective", new Vector3(0, 1, 6), "Take the farmhouse ahead!");
        first.firstObjective = true;
        Objective last = MakeObjective("Last Objective", new Vector3(0, 1, 8), "Hold the bridge!");
        // The eighth mission is the last: it ends the game with the final cutscene, not a victory screen.
        if (SceneManager.GetActiveScene().name == "Mission 8")
        {
            last.endOfGame = true;
            last.finalCamera = FinalCutscene();
        }
        else
        {
            last.lastObjective = true;
        }
        // The last objective starts inactive; the first holds its transform as nextObjective.
        last.gameObject.SetActive(false);
        first.nextObjective = last.transform;
    }

    /// <summary>
    /// Builds the ending camera inactive. Each lastWord entry is the last word of the writing entry
    /// with the same index.
    /// </summary>
    static GameObject FinalCutscene()
    {
        GameObject camera = Make("Final Camera");
        camera.AddComponent<Camera>();
        camera.AddComponent<AudioSource>().clip = Named<AudioClip>("Ending Theme");
        FinalCamera final = camera.AddComponent<FinalCamera>();
        final.skin = Named<GUISkin>("Ending");
        final.endPoint = new Vector3(0, 30, -20);
        final.endRotation = new Vector3(30, 0, 0);
        final.writing = new[] { "It is over.", "We go home.", "The end." };
        final.lastWord = new[] { "over.", "home.", "end." };
        camera.SetActive(false);
        return camera;
    }

    public static Objective MakeObjective(string name, Vector3 position, string words)
    {
        GameObject area = Make(name, null, position);
        // Scaled to 6 wide, 2 high and 2 deep around position; as a trigger the box does not block
        // movement.
        area.transform.localScale = new Vector3(6, 2, 2);
        area.AddComponent<BoxCollider>().isTrigger = true;
        Objective objective = area.AddComponent<Objective>();
        objective.objectiveWords = words;
        objective.skin = Named<GUISkin>("Radio");
        return objective;
    }

    /// <summary>
    /// Damaging shots fly without gravity and carry a 0.1-unit trigger box and a Bullet. The
    /// others, grenades and tracers, fall under gravity and get no collider. Either way the body's
    /// object becomes a prefab.
    /// </summary>
    static Rigidbody Projectile(string name, bool damaging)
    {
        GameObject shot = Make(name);
        Rigidbody body = shot.AddComponent<Rigidbody>();
        body.useGravity = !damaging;
        if (damaging)
        {
            BoxCollider box = shot.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = Vector3.one * 0.1f;
            shot.AddComponent<Bullet>();
        }
        return Host.MakeAsset(body);
    }

    /// <summary>
    /// The clip is named after the gun, such as "Thompson Shot". The single fire point sits 0.6
    /// units ahead of the aim point, and a mask of ~0 covers every layer.
    /// </summary>
    static Gun MakeGun(string name, Transform parent, Vector3 position, Rigidbody bullet)
    {
        GameObject g = Make(name, parent, position);
        g.AddComponent<AudioSource>().clip = Named<AudioClip>(name + " Shot");
        Gun gun = g.AddComponent<Gun>();
        gun.aimPoint = Make("Aim Point", g.transform).transform;
        gun.firePoints = new[] { Make("Fire Point", gun.aimPoint, new Vector3(0, 0, 0.6f)).transform };
        gun.bullet = bullet;
        gun.mask = ~0;
        gun.hitEffect = Host.MakeAsset(Make("Hit Effect"));
        gun.bloodSplat = Host.MakeAsset(Make("Blood Splat"));
        return gun;
    }

    public static PlayerController Player()
    {
        GameObject player = Make("Player");
        player.tag = "Player";
        player.AddComponent<CharacterController>().center = new Vector3(0, 1, 0);
        Animator anim = player.AddComponent<Animator>();
        // Setting ThrowGrenade sends ThrowGrenade half a second later and NotThrowing a second
        // later; Reload sends Reload after 1.5 seconds.
        Host.OnAnimation(anim, "ThrowGrenade", "ThrowGrenade", 0.5f);
        Host.OnAnimation(anim, "ThrowGrenade", "NotThrowing", 1);
        Host.OnAnimation(anim, "Reload", "Reload", 1.5f);
        player.AddComponent<AudioSource>();
        // The pivot is at eye height 1.6; the controller's cam and spineReference are this pivot,
        // not the camera object under it.
        GameObject pivot = Make("Camera Pivot", player.transform, new Vector3(0, 1.6f, 0));
        GameObject camera = Make("Player Camera", pivot.transform);
        camera.AddComponent<Camera>().fieldOfView = 45;
        camera.AddComponent<ScreenSpaceAmbientOcclusion>();

        PlayerController pc = player.AddComponent<PlayerController>();
        pc.cam = pivot.transform;
        pc.anim = anim;
        pc.skin = Named<GUISkin>("HUD");
        pc.weaponSkin = Named<GUISkin>("Weapons");
        pc.spineReference = pivot.transform;
        pc.spineToRotate = Make("Spine", player.transform, new Vector3(0, 1.2f, 0)).transform;
        pc.injury = Named<Texture>("Injury");
        pc.deathTex = Named<Texture>("Death");
        pc.hitMarker = Named<Texture>("Hit Marker");
        pc.killMarker = Named<Texture>("Kill Marker");
        pc.flameEffect = Make("Flame", pivot.transform).AddComponent<ParticleSystem>();
        pc.grenadePoint = Make("Grenade Point", pivot.transform, new Vector3(0.3f, 0, 0.5f)).transform;
        pc.grenade = Projectile("Grenade", false);

        // One tracer prefab, with no Bullet, is shared by all ten player guns.
        Rigidbody tracer = Projectile("Tracer", false);
        GameObject otherHand = Make("Other Hand", pivot.transform);
        int count = GunNames.Length;
        pc.possibleGuns = new Gun[count];
        pc.otherHandGuns = new GameObject[count];
        pc.weaponInfo = new string[count];
        pc.gunsThatCanBeUsed = new bool[count];
        // For each index i, the gun, the other-hand model and the info text all use GunNames[i].
        // Only gun 0 starts active, and guns 0 to 2 (Thompson, M1_Garand, Enfield) start usable.
        for (int i = 0; i < count; i++)
        {
            pc.possibleGuns[i] = MakeGun(GunNames[i], pivot.transform, new Vector3(0.2f, -0.2f, 0.5f), tracer);
            pc.possibleGuns[i].shotsPerMinute = 600;
            pc.possibleGuns[i].gameObject.SetActive(i == 0);
            pc.otherHandGuns[i] = Make(GunNames[i], otherHand.transform);
            pc.weaponInfo[i] = GunNames[i];
            pc.gunsThatCanBeUsed[i] = i < 3;
        }
        pc.currentGun = pc.possibleGuns[0];

        Pause pause = player.AddComponent<Pause>();
        pause.skin = Named<GUISkin>("Pause");
        pause.pressNoise = Named<AudioClip>("Press");
        player.AddComponent<FadeGUI>().skin = Named<GUISkin>("Fade");
        return pc;
    }

    public static AI Soldier(string name, string tag, string targetTag, Vector3 position, float yaw)
    {
        GameObject soldier = Make(name, null, position);
        soldier.tag = tag;
        soldier.transform.eulerAngles = new Vector3(0, yaw, 0);
        // The collider, 1 by 2 by 1 and raised by 1, spans the soldier from its feet to a height
        // of 2; the icon sits above it at 2.5.
        BoxCollider body = soldier.AddComponent<BoxCollider>();
        body.center = new Vector3(0, 1, 0);
        body.size = new Vector3(1, 2, 1);
        soldier.AddComponent<NavMeshAgent>();
        soldier.AddComponent<AudioSource>();
        Animator anim = soldier.AddComponent<Animator>();
        // Besides the grenade throw, Diving sends StartDive at once and EndDive after a second,
        // and Standing sends EndStanding after a second. Marching sends PlayFootStep at half a
        // second.
        Host.OnAnimation(anim, "ThrowGrenade", "ThrowGrenade", 0.5f);
        Host.OnAnimation(anim, "ThrowGrenade", "NotThrowing", 1);
        Host.OnAnimation(anim, "Diving", "StartDive", 0);
        Host.OnAnimation(anim, "Diving", "EndDive", 1);
        Host.OnAnimation(anim, "Standing", "EndStanding", 1);
        Host.OnAnimation(anim, "Marching", "PlayFootStep", 0.5f);
        Make("Icon", soldier.transform, new Vector3(0, 2.5f, 0));

        AI ai = soldier.AddComponent<AI>();
        ai.targetTag = targetTag;
        ai.mask = ~0;
        ai.animator = anim;
        ai.spineToRotate = Make("Spine", soldier.transform, new Vector3(0, 1.2f, 0)).transform;
        ai.diveObject = Make("Dive", soldier.transform).transform;
        ai.grenadePoint = Make("Grenade Point", soldier.transform, new Vector3(0, 1.5f, 0.8f)).transform;
        ai.grenade = Projectile("Grenade", false);
        // Each soldier gets its own rifle firing damaging Bullet prefabs, unlike the player's
        // guns, which share the tracer.
        ai.possibleGuns = new[] { MakeGun(name + " Rifle", soldier.transform, new Vector3(0, 1.5f, 0.4f), Projectile("Bullet", true)) };
        ai.possibleOtherGuns = new[] { Make(name + " Rifle", soldier.transform) };
        return ai;
    }
}
