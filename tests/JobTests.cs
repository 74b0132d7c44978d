/*
 * Xunit facts drive the example game, one per job. Each test loads a scene through Game.Load,
 * which resets static state such as Objective.deaths, the weapon flags and the ad result. Many
 * tests pass a build action that strips a mission to chosen soldiers with Game.Quiet or adds
 * objects of their own. The test then taps drawn styles, sends touches or keys and steps or runs
 * the host before asserting on components, static fields and what is drawn. Values that must
 * differ from the reset, such as a death count or an ad result, are set after loading. Survival
 * builds the scene that the survival test loads.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using UnityStandardAssets.ImageEffects;
using Xunit;

/// <summary>One test for each job of the job list, through the example's scenes.</summary>
public class JobTests
{
    [Fact]
    public void Job01_TitleMenu()
    {
        Game.Load("Main Menu");
        foreach (string s in new[] { "Smoke", "Facebook", "Title", "Play", "Options", "Quit" }) Assert.True(Game.Shows(s), s);
        Game.Tap("Options");
        foreach (string s in new[] { "LowOff", "MedOff", "HighOn", "Back" }) Assert.True(Game.Shows(s), s);
        Game.Tap("LowOff");
        // Choosing low detail is expected to set quality level 2 and redraw that button in its
        // "On" style.
        Assert.Equal(2, QualitySettings.GetQualityLevel());
        Assert.True(Game.Shows("LowOn"));
        Game.Tap("Back");
        Assert.True(Game.Shows("Play"));

        var output = new System.IO.StringWriter();
        System.IO.TextWriter console = System.Console.Out;
        System.Console.SetOut(output);
        Game.Tap("Facebook");
        Host.installedPackages.Add("com.facebook.katana");
        Game.Tap("Facebook");
        System.Console.SetOut(console);
        Assert.Equal("Open URL: https://www.facebook.com/ExampleGamePage/\nOpen URL: fb://page/0000000000000000\n", output.ToString().Replace("\r", ""));
        Game.Tap("Quit");
        Assert.True(Host.quit);
    }

    [Fact]
    public void Job02_Journal()
    {
        Game.Load("Main Menu");
        MainMenu menu = Game.Get<MainMenu>();
        Vector3 start = menu.transform.position;
        // Play starts the journal: after 3.5 s the menu object must sit at endPos, show mission
        // 0's pages and clip, and have its own audio lowered to 0.1.
        Game.Tap("Play");
        Host.Run(3.5f);
        Assert.Equal(menu.endPos, menu.transform.position);
        Assert.True(menu.thingToActivate.activeSelf);
        Assert.False(menu.thingsToDeactivate[0].activeSelf);
        Assert.Same(menu.pages[0].leftPage, menu.pagesToChange[0].material.mainTexture);
        Assert.Same(menu.pages[0].rightPage, menu.pagesToChange[1].material.mainTexture);
        foreach (string s in new[] { "Play2", "Left", "Right", "Back" }) Assert.True(Game.Shows(s), s);
        Assert.Same(menu.missionClips[0], menu.missionPlayer.clip);
        Assert.True(menu.missionPlayer.isPlaying);
        Assert.Equal(0.1f, menu.GetComponent<AudioSource>().volume);

        Game.Tap("Right");
        Host.Run(0.5f);
        Assert.Equal(1, MainMenu.missionSelected);
        Assert.Same(menu.pages[1].leftPage, menu.pagesToChange[0].material.mainTexture);
        Assert.Same(menu.missionClips[1], menu.missionPlayer.clip);
        Game.Tap("Back");
        Host.Run(3);
        // Back must return the menu to the position read before Play, so start is captured first.
        Assert.Equal(start, menu.transform.position);
        Assert.True(Game.Shows("Play"));
    }

    [Fact]
    public void Job03_StartMission()
    {
        Game.Load("Main Menu");
        Game.Tap("Play");
        Host.Run(3.5f);
        Game.Tap("Right");
        Host.Run(0.5f);
        // The deaths count is set to 3 here so that the expected 0 shows that Play2 clears it.
        Objective.deaths = 3;
        Game.Tap("Play2");
        Assert.Equal(0, Objective.deaths);
        foreach (string s in new[] { "Map", "LoadingFill", "LoadingBackground" }) Assert.True(Game.Shows(s), s);
        Host.Run(0.5f);
        // Mission index 1 was picked with Right, so the scene loaded is "Mission 2", one past the
        // index.
        Assert.Equal("Mission 2", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void Job04_SceneStartFadesInAndAppliesSettings()
    {
        // The build action writes the settings before building the mission, so they are stored
        // when the scene's first frame reads them. "True" for Shadows must give hard shadows and
        // "False" for AO must turn ambient occlusion off.
        Game.Load("Mission 1", () => { PlayerPrefs.SetString("Shadows", "True"); PlayerPrefs.SetString("AO", "False"); Scenes.Mission(); });
        // The fade starts fully opaque with sound off. It must be about half gone after 0.5 s and
        // fully gone, with volume 1, after 1.05 s in all.
        Assert.Equal(1, Fade.alphaVal);
        Assert.Equal(0, AudioListener.volume);
        Assert.Equal(LightShadows.Hard, Game.Get<Light>().shadows);
        Assert.False(Game.Get<ScreenSpaceAmbientOcclusion>().enabled);
        Host.Run(0.5f);
        Assert.InRange(Fade.alphaVal, 0.4f, 0.6f);
        Host.Run(0.55f);
        Assert.Equal(0, Fade.alphaVal);
        Assert.Equal(1, AudioListener.volume);

        // The second load switches ambient occlusion off by hand after building, so its expected
        // true shows that the start turns it back on from "AO" set to "True". The expected shadows
        // of None rely on the first load's Shadows value not carrying over.
        Game.Load("Mission 1", () =>
        {
            PlayerPrefs.SetString("AO", "True");
            Scenes.Mission();
            Game.Get<ScreenSpaceAmbientOcclusion>().enabled = false;
        });
        Assert.Equal(LightShadows.None, Game.Get<Light>().shadows);
        Assert.True(Game.Get<ScreenSpaceAmbientOcclusion>().enabled);
    }

    /// <summary>
    /// Builds a group named name with three child renderers, named name0 to name2, as LOD levels.
    /// Level i gets transition height 0.6 / (i + 1), which gives 0.6, 0.3 and 0.2.
    /// </summary>
    static Renderer[] Lods(string name)
    {
        GameObject g = Scenes.Make(name);
        Renderer[] renderers = Enumerable.Range(0, 3).Select(i => Scenes.Make(name + i, g.transform).AddComponent<Renderer>()).ToArray();
        g.AddComponent<LODGroup>().SetLODs(renderers.Select((r, i) => new LOD(0.6f / (i + 1), new[] { r })).ToArray());
        return renderers;
    }

    [Fact]
    public void Job05_DetailSettingSwapsLevels()
    {
        foreach (string detail in new[] { "Med", "Low", "High" })
        {
            Renderer[] tree = null;
            Game.Load("Forest", () =>
            {
                PlayerPrefs.SetString("Detail", detail);
                Scenes.Make("Settings").AddComponent<SettingMaker>();
                tree = Lods("Tree");
                // Only the rock's group is given a DetailSetting here; the count of two asserted
                // after loading expects another one to be present.
                Lods("Rock")[0].transform.parent.gameObject.AddComponent<DetailSetting>();
            });
            Assert.Equal(2, Object.FindObjectsOfType<DetailSetting>().Length);
            LOD[] lods = tree[0].GetComponentInParent<LODGroup>().GetLODs();
            // Med moves each level one renderer coarser, giving renderers 1, 1 and 2. Low uses
            // renderer 2 at every level, and High leaves the levels as built. In every case the
            // transition heights stay as built.
            Renderer[] expected = detail == "Med" ? new[] { tree[1], tree[1], tree[2] } : detail == "Low" ? new[] { tree[2], tree[2], tree[2] } : tree;
            Assert.Equal(expected, lods.Select(l => l.renderers[0]));
            Assert.Equal(new[] { 0.6f, 0.3f, 0.2f }, lods.Select(l => l.screenRelativeTransitionHeight));
            // Renderers that no level uses any more must be deactivated. Renderer 0 stays active
            // only on High, renderer 1 on all but Low, and renderer 2 always.
            Assert.Equal(new[] { detail == "High", detail != "Low", true }, tree.Select(r => r.gameObject.activeSelf));
        }
    }

    [Fact]
    public void Job06_MoveAndLook()
    {
        Game.Load("Mission 1", Game.Quiet());
        PlayerController pc = Game.Player;
        // Finger 1 dragged 200 pixels up moves the player forward: after 1 s, z must lie between
        // 1.25 and 1.4. After the finger lifts, z must not change.
        Host.Touch(new Vector2(300, 300), TouchPhase.Began, 1);
        Host.Touch(new Vector2(300, 500), TouchPhase.Moved, 1);
        Host.Run(1);
        Assert.InRange(pc.transform.position.z, 1.25f, 1.4f);
        Host.Touch(new Vector2(300, 500), TouchPhase.Ended, 1);
        Host.Step(1);
        float z = pc.transform.position.z;
        Host.Run(0.5f);
        Assert.Equal(z, pc.transform.position.z);

        // Finger 2 dragged 480 pixels right and 600 up must turn the look angles to 60 and -60
        // degrees. The body's yaw must follow the horizontal angle.
        Host.Touch(new Vector2(1000, 300), TouchPhase.Began, 2);
        Host.Step(1);
        Host.Touch(new Vector2(1480, 900), TouchPhase.Moved, 2);
        Host.Step(1);
        Assert.Equal(60, pc.xAngle, 3);
        Assert.Equal(-60, pc.yAngle, 3);
        Assert.Equal(60, pc.transform.eulerAngles.y, 2);
    }

    [Fact]
    public void Job07_FireHitsTheEnemyInTheCrosshair()
    {
        Game.Load("Mission 1");
        AI enemy = Game.Get<AI>("Enemy");
        // Health starts at 4 so that one shot's expected drop to 2 can be checked. The magazine
        // text must fall from 30 to 29.
        enemy.health = 4;
        Game.Tap("Fire");
        Assert.Equal(2, enemy.health);
        Assert.True(Game.Shows("Hit Marker"));
        Assert.Equal("29 / ∞", Game.Item("Thompson").text);

        PlayerController pc = Game.Player;
        // Slot 8 is unlocked by hand so the picker offers the flamethrower. A single tap of Fire
        // must leave its count at 30, while holding a touch on Fire starts the flames.
        pc.gunsThatCanBeUsed[8] = true;
        Game.Tap("Down");
        Game.Tap("firethrower");
        Game.Tap("Fire");
        Assert.Equal("30 / ∞", Game.Item("firethrower").text);
        Vector2 fire = Game.Item("Fire").rect.center;
        // GUI rects are measured from the top of the screen and touches from the bottom, so the y
        // of Fire's center is flipped.
        Host.Touch(new Vector2(fire.x, Screen.height - fire.y), TouchPhase.Began, 3);
        Host.Step(2);
        Assert.True(pc.flaming && pc.flameEffect.isPlaying);
        Host.Touch(new Vector2(fire.x, Screen.height - fire.y), TouchPhase.Ended, 3);
        Host.Step(2);
        Assert.False(pc.flameEffect.isPlaying);
    }

    [Fact]
    public void Job08_CrouchAndZoom()
    {
        Game.Load("Mission 1", Game.Quiet());
        PlayerController pc = Game.Player;
        Camera cam = pc.cam.GetComponentInChildren<Camera>();
        // Crouching must halve moveSpeed from 5 to 2.5 and lower the camera from 1.6 to 1.2; a
        // second tap must undo both.
        Game.Tap("Crouch");
        Assert.True(pc.anim.GetBool("Crouched"));
        Assert.Equal(2.5f, pc.moveSpeed);
        Assert.Equal(1.2f, pc.cam.position.y, 3);
        Game.Tap("Crouch");
        Assert.Equal(5, pc.moveSpeed);
        Assert.Equal(1.6f, pc.cam.position.y, 3);
        Game.Tap("Zoom");
        Assert.Equal(30, cam.fieldOfView);
        Game.Tap("Zoom");
        Assert.Equal(45, cam.fieldOfView);
        // The default gun must zoom the field of view from 45 to 30. The springfield, slot 5, is
        // unlocked so its zoom can be shown to reach 15.
        pc.gunsThatCanBeUsed[5] = true;
        Game.Tap("Down");
        Game.Tap("springfield");
        Game.Tap("Zoom");
        Assert.Equal(15, cam.fieldOfView);
    }

    [Fact]
    public void Job09_PlayerGrenade()
    {
        Game.Load("Mission 1", Game.Quiet());
        // Counts live grenades by their clone name; the first grenade must still exist when the
        // count of two is taken.
        System.Func<int> grenades = () => Object.FindObjectsOfType<Rigidbody>().Count(r => r.name == "Grenade(Clone)");
        Game.Tap("Grenade");
        Assert.True(Game.Player.anim.GetBool("ThrowGrenade"));
        Host.Run(0.6f);
        Assert.Equal(1, grenades());
        Assert.True(Game.Get<Rigidbody>("Grenade(Clone)").velocity.z > 10);
        // A second throw 0.6 s after the first must give no new grenade. A throw 2.1 s later must
        // give one.
        Game.Tap("Grenade");
        Host.Run(0.6f);
        Assert.Equal(1, grenades());
        Host.Run(1.5f);
        Game.Tap("Grenade");
        Host.Run(0.6f);
        Assert.Equal(2, grenades());
    }

    [Fact]
    public void Job10_WeaponPickerAndUnlock()
    {
        Game.Load("Mission 1", Game.Quiet());
        PlayerController pc = Game.Player;
        Game.Tap("Thompson");
        Assert.True(PlayerController.changingWeapons);
        // Opening the weapon picker must stop time.
        Assert.Equal(0, Time.timeScale);
        Game.Tap("M1_Garand");
        Assert.Same(pc.possibleGuns[1], pc.currentGun);
        Assert.True(pc.otherHandGuns[1].activeSelf && !pc.otherHandGuns[0].activeSelf);
        Assert.Equal("M1_Garand", PlayerController.curGunName);

        Game.Tap("Shop");
        Game.Tap(Game.Item("KAR98").rect);
        Assert.True(Game.ShowsText("KAR98\n\nWatch an ad to unlock this weapon?"));
        Assert.True(Game.Shows("No"));
        // Load left the ad result at Skipped, so the first Yes must not unlock slot 3. Only after
        // the result is set to Finished does Yes unlock it.
        Game.Tap("Yes");
        Assert.False(pc.gunsThatCanBeUsed[3]);
        Game.Tap(Game.Item("KAR98").rect);
        Advertisement.result = ShowResult.Finished;
        Game.Tap("Yes");
        Assert.True(pc.gunsThatCanBeUsed[3]);

        // Host.Load is called directly rather than Game.Load, so the static state is not reset.
        // The next mission must still see slot 3 unlocked and start with the M1_Garand picked
        // earlier.
        Host.Load("Mission 2");
        Host.Step(1);
        Assert.True(Game.Player.gunsThatCanBeUsed[3]);
        Assert.Equal("M1_Garand", Game.Player.currentGun.name);
    }

    [Fact]
    public void Job11_HealthDeathAndRestart()
    {
        Game.Load("Mission 1", Game.Quiet());
        PlayerController pc = Game.Player;
        float bar = Game.Item("HealthBar").rect.width;
        // The Space key is expected to hurt the player, to health 6 with the injury overlay, and
        // the health bar must shrink to 0.6 of the width read at full health.
        Host.Key(KeyCode.Space);
        Host.Step(3);
        Assert.Equal(6, pc.health);
        Assert.True(Game.Shows("Injury"));
        Assert.Equal(bar * 0.6f, Game.Item("HealthBar").rect.width, 2);
        // Two K presses a frame apart must stack two "+1 kill" lines. After 1.1 s in all, none may
        // remain.
        Host.Key(KeyCode.K);
        Host.Step(1);
        Host.Key(KeyCode.K);
        Host.Run(0.5f);
        Assert.True(Game.ShowsText("+1 kill\n+1 kill\n"));
        Host.Run(0.6f);
        Assert.False(Game.ShowsText("+1 kill\n"));

        Host.Key(KeyCode.Space);
        Host.Step(1);
        Host.Key(KeyCode.Space);
        Host.Step(1);
        Assert.True(pc.dead);
        Assert.True(Game.ShowsText("Tap the screen to restart!"));
        // Deaths is set to 2, so the expected 3 shows that the restart tap adds one death. It must
        // also show one ad. Unlike quitting, the reload of Mission 1 keeps the count.
        Objective.deaths = 2;
        Game.Tap(new Rect(900, 500, 10, 10));
        Assert.Equal(3, Objective.deaths);
        Assert.Equal(1, Advertisement.shown);
        Host.Run(0.5f);
        Assert.NotSame(pc, Game.Player);
        Assert.Equal("Mission 1", SceneManager.GetActiveScene().name);
        Assert.Equal(3, Objective.deaths);
    }

    [Fact]
    public void Job12_Medkit()
    {
        AudioClip noise = Scenes.Named<AudioClip>("Medkit");
        Game.Load("Mission 1", () =>
        {
            Game.Quiet()();
            // The medkit is a trigger box centred at (0, 1, 3) with a size of one. Moving the
            // player to (0, 0, 3) puts it in contact, so the next steps must heal fully, play the
            // medkit noise and remove the kit.
            GameObject kit = Scenes.Make("Medkit", null, new Vector3(0, 1, 3));
            kit.AddComponent<BoxCollider>().isTrigger = true;
            kit.AddComponent<Medkit>().medKitNoise = noise;
        });
        PlayerController pc = Game.Player;
        pc.health = 3;
        pc.transform.position = new Vector3(0, 0, 3);
        Host.Step(3);
        Assert.Equal(pc.maxHealth, pc.health);
        Assert.True(pc.injuryOpac > 0);
        Assert.Same(noise, pc.GetComponent<AudioSource>().lastOneShot);
        Assert.Null(Object.FindObjectOfType<Medkit>());
    }

    [Fact]
    public void Job13_Pause()
    {
        Game.Load("Mission 1", Game.Quiet());
        Pause pause = Game.Get<Pause>();
        Game.Tap("Pause");
        Assert.Equal(0, Time.timeScale);
        foreach (string s in new[] { "Smoke", "Play", "Options", "Quit" }) Assert.True(Game.Shows(s), s);
        Game.Tap("Play");
        Assert.Equal(1, Time.timeScale);
        Game.Tap("Pause");
        Game.Tap("Options");
        Assert.True(Game.Shows("HighOn") && Game.Shows("Back"));
        Game.Tap("Back");
        // Deaths is set to 2 before Quit so the expected 0 shows that quitting to the menu clears
        // it and restores time scale 1.
        Objective.deaths = 2;
        Game.Tap("Quit");
        Host.Run(0.5f);
        Assert.Equal("Main Menu", SceneManager.GetActiveScene().name);
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(0, Objective.deaths);

        Game.Load("Mission 1", Game.Quiet());
        // With the weapon list opened by Down, Pause must not pause.
        Game.Tap("Down");
        Game.Tap("Pause");
        Assert.False(Game.Get<Pause>().paused);
    }

    [Fact]
    public void Job14_SoldierTargetsSeesAndShoots()
    {
        Game.Load("Mission 1");
        AI enemy = Game.Get<AI>("Enemy"), ally = Game.Get<AI>("Ally");
        // The ally is moved to (30, 0, 20), away from the enemy. After 1.5 s the enemy must target
        // the player and the ally must target the enemy and face it, with a direction value above
        // 0.99.
        ally.transform.position = new Vector3(30, 0, 20);
        Host.Run(1.5f);
        Assert.Same(Game.Player.transform, enemy.attackTarget);
        Assert.Same(enemy.transform, ally.attackTarget);
        Assert.True(enemy.canSeeTarget && enemy.inCombat);
        Assert.True(Game.Player.health < Game.Player.maxHealth);
        Assert.True(ally.Direction(enemy.transform.position, ally.transform) > 0.99f);

        enemy.animator.SetBool("ThrowGrenade", true);
        Host.Run(0.6f);
        Assert.Contains(Object.FindObjectsOfType<Rigidbody>(), r => r.name == "Grenade(Clone)");
        // Diving must remove the enemy's NavMeshAgent. After 2.1 s the dive must end with an agent
        // back, not stopped, and a turn speed of 180.
        enemy.animator.SetBool("Diving", true);
        Host.Step(2);
        Assert.True(enemy.diving);
        Assert.Null(enemy.GetComponent<NavMeshAgent>());
        Host.Run(2.1f);
        Assert.False(enemy.diving);
        Assert.False(enemy.GetComponent<NavMeshAgent>().isStopped);
        Assert.Equal(180, enemy.turnSpeed);
    }

    [Fact]
    public void Job15_SoldiersMarchToTheObjectives()
    {
        Game.Load("Mission 1", Game.Quiet("Ally"));
        AI ally = Game.Get<AI>("Ally");
        NavMeshAgent agent = ally.GetComponent<NavMeshAgent>();
        Objective first = Game.Get<Objective>("First Objective");
        Host.Step(2);
        // Before the objective is reached, the ally marches at a quarter of its moveSpeed toward a
        // point near the first objective, with z between 5 and 7 and x within 3 of 0.
        Assert.Equal(ally.moveSpeed / 4, agent.speed);
        Assert.True(ally.animator.GetBool("Marching"));
        Assert.InRange(agent.destination.z, 5, 7);
        Assert.InRange(agent.destination.x, -3, 3);
        Host.Run(3);
        // Exact equality holds because the agent's last step moves it the whole remaining way.
        Assert.Equal(agent.destination, ally.transform.position);
        Assert.True(ally.GetComponent<AudioSource>().isPlaying);

        // Standing at z 6 completes the first objective. About 4 s later, AI.nextObjective must
        // point to the next objective and the march must head to z between 7 and 9.
        Game.Player.transform.position = new Vector3(0, 0, 6);
        Host.Run(4.1f);
        Assert.Same(first.nextObjective, AI.nextObjective);
        Assert.InRange(agent.destination.z, 7, 9);
    }

    [Fact]
    public void Job16_SoldierDeath()
    {
        Game.Load("Mission 1");
        AI enemy = Game.Get<AI>("Enemy");
        enemy.health = 1;
        Game.Tap("Fire");
        Assert.Equal(1, Objective.kills);
        Assert.True(Game.Shows("Kill Marker"));
        Assert.True(Game.ShowsText("+1 kill\n"));
        Assert.Equal("Untagged", enemy.tag);
        Assert.Null(enemy.GetComponent<Collider>());
        Assert.Null(enemy.transform.Find("Icon"));
        // The dead soldier must still exist at 4.8 s and be gone by 5 s. The implicit bool of a
        // Unity object turns false once it is destroyed.
        Host.Run(4.8f);
        Assert.True(enemy);
        Host.Run(0.2f);
        Assert.False(enemy);
    }

    [Fact]
    public void Job17_ObjectiveShowsWordsThenMovesOn()
    {
        GameObject gate = null, reinforcements = null;
        Game.Load("Mission 1", () =>
        {
            Game.Quiet("Ally")();
            Objective first = Game.Get<Objective>("First Objective");
            first.thingsToDeactivate = new[] { gate = Scenes.Make("Gate") };
            first.thingsToActivate = new[] { reinforcements = Scenes.Make("Reinforcements") };
            reinforcements.SetActive(false);
        });
        Objective objective = Game.Get<Objective>("First Objective");
        AI ally = Game.Get<AI>("Ally");
        Game.Player.transform.position = new Vector3(0, 0, 6);
        // Reaching the objective shows its radio words for under 2 s. By 4 s the objective must
        // have toggled its objects, enabled the next objective, destroyed itself and sent the ally
        // on at full moveSpeed.
        Host.Step(2);
        Assert.True(Game.Shows("Radio"));
        Assert.True(Game.ShowsText("Take the farmhouse ahead!"));
        Host.Run(2);
        Assert.False(Game.Shows("Radio"));
        Host.Run(2);
        Assert.False(gate.activeSelf);
        Assert.True(reinforcements.activeSelf);
        Assert.True(objective.nextObjective.gameObject.activeSelf);
        Assert.False(objective);
        Assert.InRange(ally.GetComponent<NavMeshAgent>().destination.z, 7, 9);
        Assert.Equal(ally.moveSpeed, ally.GetComponent<NavMeshAgent>().speed);
    }

    [Fact]
    public void Job18_VictoryThenTheNextMissionsJournal()
    {
        Game.Load("Mission 1", Game.Quiet());
        Transform last = Game.Get<Objective>("First Objective").nextObjective;
        Game.Player.transform.position = new Vector3(0, 0, 6);
        Host.Run(4.1f);
        Game.Player.transform.position = new Vector3(0, 0, 8);
        Host.Run(4.1f);
        foreach (string s in new[] { "Title", "Time", "Kills", "Deaths", "Grade" }) Assert.True(Game.Shows(s), s);
        // Each pass sets the death count and steps one frame, then reads the last label drawn as
        // the grade. 0 and 2 deaths both give A, then 3, 5, 7 and 9 give C, D, E and F.
        foreach ((int deaths, string grade) in new[] { (0, "A"), (2, "A"), (3, "C"), (5, "D"), (7, "E"), (9, "F") })
        {
            Objective.deaths = deaths;
            Host.Step(1);
            Assert.Equal(grade, Host.screen.Last(i => i.kind == "Label").text);
        }
        Host.Run(2);
        // Winning must advance the selected mission to 1 and show one ad. The menu then reopens
        // the journal on page 1's textures.
        Assert.Equal(1, MainMenu.missionSelected);
        Assert.Equal(1, Advertisement.shown);
        Host.Run(1.5f);
        Assert.Equal("Main Menu", SceneManager.GetActiveScene().name);
        Host.Run(3.5f);
        Assert.True(Game.Shows("Play2"));
        MainMenu menu = Game.Get<MainMenu>();
        Assert.Same(menu.pages[1].leftPage, menu.pagesToChange[0].material.mainTexture);
    }

    [Fact]
    public void Job19_EndOfGameFinalCamera()
    {
        Game.Load("Mission 8", Game.Quiet());
        // Index 7 marks the last mission; the asserts at the end require the ending to leave it at
        // 7.
        MainMenu.missionSelected = 7;
        FinalCamera final = Game.Get<Objective>("First Objective").nextObjective.GetComponent<Objective>().finalCamera.GetComponent<FinalCamera>();
        PlayerController pc = Game.Player;
        Transform playerCamera = pc.cam.GetChild(0);
        pc.transform.position = new Vector3(0, 0, 6);
        Host.Run(4.1f);
        pc.transform.position = new Vector3(0, 0, 8);
        Host.Run(4);
        Host.Step(1);
        Assert.True(final.gameObject.activeSelf);
        // The final camera must start within 0.1 of the player's camera, which is switched off
        // along with player control and pause.
        Assert.InRange(Vector3.Distance(final.transform.position, playerCamera.position), 0, 0.1f);
        Assert.False(pc.cam.gameObject.activeSelf);
        Assert.False(pc.enabled || Game.Get<Pause>().enabled);
        Host.Run(1.5f);
        // After 1.5 s the first block must be typed, with the player's audio at 0.1. After 9 s
        // more, the camera must sit at endPoint showing block 2. Then come one ad and the menu.
        Assert.Equal(final.writing[0], final.typedWords);
        Assert.True(final.GetComponent<AudioSource>().isPlaying);
        Assert.Equal(0.1f, pc.GetComponent<AudioSource>().volume);
        Host.Run(9);
        Assert.Equal(final.endPoint, final.transform.position);
        Assert.Equal(final.writing[2], final.typedWords);
        Host.Run(5);
        Assert.Equal(1, Advertisement.shown);
        Host.Run(2);
        Assert.Equal("Main Menu", SceneManager.GetActiveScene().name);
        Assert.Equal(7, MainMenu.missionSelected);
    }

    [Fact]
    public void Job20_CreditsTourTypesOneBlockPerLeg()
    {
        EndOfGame tour = null;
        Game.Load("Credits", () =>
        {
            tour = Scenes.Make("Credits Camera").AddComponent<EndOfGame>();
            tour.skin = Scenes.Named<GUISkin>("Credits");
            // Three points and two blocks: the first block must be typed within 3 s and the second
            // by 8 s, and the menu must load by 18.5 s.
            tour.points = new[] { new Vector3(0, 0, 10), new Vector3(10, 0, 0), new Vector3(10, 0, 10) };
            tour.rotations = new Vector3[3];
            tour.writing = new[] { "First leg.", "Second leg." };
            tour.lastWord = new[] { "leg.", "leg." };
        });
        Host.Run(3);
        Assert.Equal("First leg.", tour.typedWords);
        Host.Run(5);
        Assert.Equal("Second leg.", tour.typedWords);
        Host.Run(10.5f);
        Assert.Equal("Main Menu", SceneManager.GetActiveScene().name);
    }

    /// <summary>A quiet mission with a spawner of three raiders that hands on to a kill-all objective.</summary>
    internal static void Survival()
    {
        Game.Quiet()();
        Objective next = Scenes.MakeObjective("Hold", new Vector3(0, 1, 30), "Clear them out!");
        next.killAllObjective = true;
        // "Old Target" stands in the kill list so the test can show the spawner replaces the list
        // with the enemies it spawned.
        next.thingsToKill = new[] { Scenes.Make("Old Target") };
        next.gameObject.SetActive(false);
        Spawner spawner = Scenes.Make("Spawner").AddComponent<Spawner>();
        spawner.enemyLimit = 3;
        spawner.survivalTime = 3;
        // The raider soldier is made into an asset for the spawner to clone at the spawn point, 40
        // ahead.
        spawner.enemiesToSpawn = new[] { Host.MakeAsset(Scenes.Soldier("Raider", "Enemy", "Player", Vector3.zero, 180).gameObject) };
        spawner.spawnPoints = new[] { Scenes.Make("Spawn Point", null, new Vector3(0, 0, 40)).transform };
        spawner.nextObjective = next;
    }

    [Fact]
    public void Job21_SurvivalSpawnsThenHandsOn()
    {
        Game.Load("Mission 4", Survival);
        Objective next = Game.Get<Spawner>().nextObjective;
        Assert.True(Game.ShowsText("Survive: 3"));
        // The quiet mission's own soldiers are switched off, so the single Enemy-tagged object at
        // the start is one spawned raider. Two seconds later, three must exist, the limit.
        Assert.Single(GameObject.FindGameObjectsWithTag("Enemy"));
        Host.Run(2);
        Assert.Equal(3, GameObject.FindGameObjectsWithTag("Enemy").Length);
        // At 3.1 s, just past the 3 s survival time, the next objective must be active, target
        // every live enemy and have removed the spawner.
        Host.Run(1.1f);
        Assert.True(next.gameObject.activeSelf);
        Assert.Equal(GameObject.FindGameObjectsWithTag("Enemy"), next.thingsToKill);
        Assert.Empty(Object.FindObjectsOfType<Spawner>());
    }

    [Fact]
    public void Job22_BombPlant()
    {
        Game.Load("Mission 1", () =>
        {
            Game.Quiet("Ally")();
            Objective bridge = Scenes.MakeObjective("Bridge", new Vector3(0, 1, 15), "Blow the bridge!");
            GameObject site = Scenes.Make("Bomb Site", bridge.transform);
            site.AddComponent<BoxCollider>().isTrigger = true;
            site.AddComponent<BombPlantObject>().bombToSpawn = Host.MakeAsset(Scenes.Make("Bomb"));
        });
        PlayerController pc = Game.Player;
        AI ally = Game.Get<AI>("Ally");
        // The bomb site is a trigger under the bridge objective at z 15. Moving the player there
        // must spawn the bomb, remove the plant object and send the ally on the bridge route, with
        // z between 75 and 95.
        pc.transform.position = new Vector3(0, 0, 15);
        Host.Step(2);
        Assert.NotNull(Game.Get<Transform>("Bomb(Clone)"));
        Assert.Empty(Object.FindObjectsOfType<BombPlantObject>());
        Assert.True(ally.movingBridge);
        Assert.InRange(ally.GetComponent<NavMeshAgent>().destination.z, 75, 95);
        Host.Run(0.2f);
        // The player must be held still at speed 0 shortly after planting and get speed 5 back by
        // 4.2 s.
        Assert.Equal(0, pc.moveSpeed);
        Host.Run(4);
        Assert.Equal(5, pc.moveSpeed);
    }

    [Fact]
    public void Job23_BoatsCrossInTurn()
    {
        GameObject[] first = null, second = null;
        BoatController boats = null;
        // Six riders per boat with only the first two active, so the asserts can follow which pair
        // is shown at each stage.
        GameObject[] Riders() => Enumerable.Range(0, 6).Select(i => { GameObject g = Scenes.Make("Rider " + i); g.SetActive(i < 2); return g; }).ToArray();
        Game.Load("Landing", () =>
        {
            boats = Scenes.Make("Boats").AddComponent<BoatController>();
            boats.endZPos = 30;
            boats.boatsToMove = new[] { Scenes.Make("Boat 1").transform, Scenes.Make("Boat 2").transform };
            boats.firstBoatBois = first = Riders();
            boats.secondBoatBois = second = Riders();
        });
        Host.Run(15);
        // The first boat is expected to reach about z 15 of 30 after 15 s, about one unit per
        // second, with riders 2 and 3 shown. At 30 s it must arrive with riders 4 and 5 shown, and
        // the second boat's riders must start. The second boat must arrive 30 s later.
        Assert.InRange(boats.boatsToMove[0].position.z, 14.5f, 15.5f);
        Assert.Equal(new[] { false, false, true, true, false, false }, first.Select(g => g.activeSelf));
        Host.Run(15);
        Assert.Equal(30, boats.boatsToMove[0].position.z);
        Assert.Equal(new[] { false, false, false, false, true, true }, first.Select(g => g.activeSelf));
        Assert.True(second[2].activeSelf);
        Host.Run(30);
        Assert.Equal(30, boats.boatsToMove[1].position.z);
    }

    [Fact]
    public void Job24_DonkeyFollowsThenRuns()
    {
        Donkey donkey = null;
        Game.Load("Mission 1", () =>
        {
            Scenes.Mission();
            GameObject g = Scenes.Make("Donkey", null, new Vector3(6, 0, 0));
            g.AddComponent<NavMeshAgent>().stoppingDistance = 2;
            g.AddComponent<Animator>();
            donkey = g.AddComponent<Donkey>();
            donkey.personToFollow = Game.Get<AI>("Ally");
        });
        NavMeshAgent agent = donkey.GetComponent<NavMeshAgent>();
        // On the first frame the donkey must follow the ally at a quarter of the ally's moveSpeed.
        // After 1 s in combat it runs at runSpeed and has stopping distance 0 instead of the 2 set
        // here.
        Assert.Equal(donkey.personToFollow.moveSpeed / 4, agent.speed);
        Assert.Equal(donkey.personToFollow.transform.position, agent.destination);
        Host.Run(1);
        Assert.True(donkey.inCombat);
        Assert.Equal(donkey.runSpeed, agent.speed);
        Assert.Equal(0, agent.stoppingDistance);
    }

    [Fact]
    public void Job25_Cover()
    {
        Cover cover = null;
        Game.Load("Mission 1", () =>
        {
            Game.Quiet("Ally")();
            GameObject zone = Scenes.Make("Cover", null, new Vector3(3, 1, 0));
            // With the default unit box size and scale 4, 2, 4, the trigger's bounds have extents
            // 2, 1, 2. That spans x 1 to 5, y 0 to 2 and z -2 to 2 around (3, 1, 0).
            zone.transform.localScale = new Vector3(4, 2, 4);
            zone.AddComponent<BoxCollider>().isTrigger = true;
            cover = zone.AddComponent<Cover>();
            cover.mask = ~0;
            cover.coverPositions = new[] { new Vector3(-2, 1, -2), new Vector3(-2, 1, 3), new Vector3(2, 1, -2) }.Select(p => Scenes.Make("Spot", null, p).transform).ToArray();
            // Spot 2 starts taken, so the first answer must be spot 0. Once spot 0 is marked
            // taken, only (-2, 1, 3) is free, and the expected answer is the ally's own position.
            cover.coverTaken = new[] { false, false, true };
            Scenes.Make("Wall", null, new Vector3(-1, 1, 1.5f)).AddComponent<BoxCollider>();
        });
        AI ally = Game.Get<AI>("Ally");
        Transform player = Game.Player.transform;
        Assert.Contains(cover, ally.availableCover);
        Assert.Equal(new Vector3(-2, 1, -2), cover.coverToTake(player, ally));
        cover.coverTaken[0] = true;
        Assert.Equal(ally.transform.position, cover.coverToTake(player, ally));
        // Moving the ally to x 20 puts it well outside the cover box, so after one step the cover
        // must have left its list.
        ally.transform.position = new Vector3(20, 0, 0);
        Host.Step(1);
        Assert.Empty(ally.availableCover);
    }

    [Fact]
    public void Job26_SmallParts()
    {
        Transform arrow = null;
        Game.Load("Mission 1", () =>
        {
            Game.Quiet("Ally")();
            Scenes.Make("FPS").AddComponent<FPSDisplay>();
            arrow = Scenes.Make("Arrow", null, new Vector3(0, 0, 10)).transform;
            arrow.eulerAngles = new Vector3(0, 90, 0);
            arrow.gameObject.AddComponent<ArrowRot>();
            GameObject river = Scenes.Make("River", null, new Vector3(3, 1, 0));
            river.AddComponent<BoxCollider>().isTrigger = true;
            river.AddComponent<OtherDestroyer>();
            GameObject barrel = Scenes.Make("Barrel", null, new Vector3(0, 1.5f, 5));
            barrel.AddComponent<BoxCollider>();
            Entity entity = barrel.AddComponent<Entity>();
            entity.maxHealth = 2;
            entity.deathPrefab = Host.MakeAsset(Scenes.Make("Debris"));
        });
        Host.Step(1);
        // The ally starts inside the river's trigger box, so one step must leave no soldier.
        Assert.Empty(Object.FindObjectsOfType<AI>());
        // The barrel, with 2 health, must break from one shot straight ahead. It leaves one Debris
        // clone and counts as a kill.
        Game.Tap("Fire");
        Assert.DoesNotContain(Object.FindObjectsOfType<Entity>(), e => e.name == "Barrel");
        Assert.Single(Object.FindObjectsOfType<Transform>(), t => t.name == "Debris(Clone)");
        Assert.Equal(1, Objective.kills);
        Host.Run(4);
        // The FPS text must read 20.0 ms and 50 fps, one frame of 0.02 s. After 4 s, the arrow
        // that started at yaw 90 must face +z.
        Assert.True(Game.ShowsText("20.0 ms (50 fps)"));
        Assert.True(arrow.forward.z > 0.99f);
    }
}
