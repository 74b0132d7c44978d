/*
 * xUnit tests that drive game scenes through the Game and Host harness. Each test loads a scene,
 * often editing objects in a setup callback passed to Game.Load, then taps named buttons, injects
 * touches, advances simulated time and asserts on component state. Setup callbacks call the action
 * returned by Game.Quiet, sometimes with names, before making further changes. Fight and Variant
 * rebuild Mission 1 for each case, so every case starts from a fresh load. Static fields such as
 * MainMenu.missionSelected, Objective.deaths and AI.nextObjective are read directly, and the
 * deaths test checks one across a scene change.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

/// <summary>The rules and branches that the jobs rest on.</summary>
public class RuleTests
{
    [Fact]
    public void JournalStaysWithinMissions0To7()
    {
        Game.Load("Main Menu");
        MainMenu menu = Game.Get<MainMenu>();
        Game.Tap("Play");
        Host.Run(3.5f);
        // Tapping Left at the first mission must leave the index at 0, so the index is clamped at
        // its lower end.
        Game.Tap("Left");
        Assert.Equal(0, MainMenu.missionSelected);
        // Eight Right taps from 0 would reach 8 without a clamp, so the later assertion of 7 shows
        // the upper end is clamped too.
        for (int i = 0; i < 8; i++)
        {
            Game.Tap("Right");
            Host.Run(0.3f);
        }
        Assert.Equal(7, MainMenu.missionSelected);
        // The right-page texture and the briefing clip must both follow the selected index, not
        // only the number.
        Assert.Same(menu.pages[7].rightPage, menu.pagesToChange[1].material.mainTexture);
        Assert.Same(menu.missionClips[7], menu.missionPlayer.clip);
    }

    [Fact]
    public void PickerRowsMapToGunIndicesAndSavedUnlocksLoad()
    {
        Game.Load("Mission 1", () =>
        {
            // Ten true entries unlock every gun, so each picker row can be chosen.
            PlayerPrefsX.SetBoolArray("gunsThatCanBeUsed", Enumerable.Repeat(true, 10).ToArray());
            Game.Quiet()();
        });
        PlayerController pc = Game.Player;
        for (int i = 0; i < Scenes.GunNames.Length; i++)
        {
            // Down is tapped before each name, and row i must then equip possibleGuns[i].
            Game.Tap("Down");
            Game.Tap(Scenes.GunNames[i]);
            Assert.Same(pc.possibleGuns[i], pc.currentGun);
        }

        Game.Load("Mission 1", () =>
        {
            // Only three entries are saved, yet the read-back below expects ten, with the missing
            // seven false.
            PlayerPrefsX.SetBoolArray("gunsThatCanBeUsed", new[] { true, true, true });
            Game.Quiet()();
        });
        Assert.Equal(new[] { true, true, true, false, false, false, false, false, false, false }, PlayerPrefsX.GetBoolArray("gunsThatCanBeUsed"));
    }

    [Fact]
    public void AmmoReloadAndBoltActionNames()
    {
        Game.Load("Mission 1", Game.Quiet("Enemy"));
        PlayerController pc = Game.Player;
        AI enemy = Game.Get<AI>("Enemy");
        // One round per magazine makes the next shot empty it and start a reload.
        pc.currentGun.currentAmmoInMag = 1;
        enemy.currentGun.currentAmmoInMag = 1;
        Game.Tap("Fire");
        Assert.Equal("0 / ∞", Game.Item("Thompson").text);
        Assert.True(pc.anim.GetBool("Reload"));
        // The Thompson starts a reload but does not set CockGun.
        Assert.False(pc.anim.GetBool("CockGun"));
        float health = enemy.health;
        Host.Run(0.3f);
        // A second shot 0.3 s into the reload must not change the enemy's health.
        Game.Tap("Fire");
        Assert.Equal(health, enemy.health);
        Host.Run(1.5f);
        Assert.Equal("30 / ∞", Game.Item("Thompson").text);
        // More than 25 rather than exactly 30 leaves room for shots the enemy may fire after
        // reloading.
        Assert.True(enemy.currentGun.currentAmmoInMag > 25);

        pc.gunsThatCanBeUsed[3] = pc.gunsThatCanBeUsed[4] = true;
        foreach (string bolt in new[] { "Enfield", "KAR98", "type_2" })
        {
            Game.Tap("Down");
            Game.Tap(bolt);
            // CockGun is cleared before each shot, so the check reflects only the gun just fired.
            pc.anim.SetBool("CockGun", false);
            Game.Tap("Fire");
            Host.Run(0.3f);
            Assert.True(pc.anim.GetBool("CockGun"), bolt);
        }
    }

    [Fact]
    public void StickDeadZoneAndMissionSpeed()
    {
        // A 15-pixel drag in Mission 1 must not move the player, while a 200-pixel drag in Mission
        // 2 must move it 5 units along z in one second, compared to one decimal place.
        foreach ((string mission, int drag, float distance) in new[] { ("Mission 1", 15, 0f), ("Mission 2", 200, 5f) })
        {
            Game.Load(mission, Game.Quiet());
            Host.Touch(new Vector2(300, 300), TouchPhase.Began, 1);
            Host.Touch(new Vector2(300, 300 + drag), TouchPhase.Moved, 1);
            Host.Run(1);
            Assert.Equal(distance, Game.Player.transform.position.z, 1);
        }
    }

    /// <summary>
    /// Rebuilds Mission 1 with its objective disabled and one Rifleman placed at the given position
    /// and yaw. With wall set, the soldier also starts in combat, and a 6 by 6 by 1 box collider is
    /// placed at z 20, between z 40 and the origin.
    /// </summary>
    static AI Fight(Vector3 position, float yaw, bool wall = false, bool defense = false)
    {
        AI soldier = null;
        Game.Load("Mission 1", () =>
        {
            Game.Quiet()();
            Game.Get<Objective>().gameObject.SetActive(false);
            soldier = Scenes.Soldier("Rifleman", "Enemy", "Player", position, yaw);
            soldier.defenseMission = defense;
            soldier.inCombat = wall;
            if (wall) Scenes.Make("Wall", null, new Vector3(0, 1, 20)).AddComponent<BoxCollider>().size = new Vector3(6, 6, 1);
        });
        return soldier;
    }

    [Fact]
    public void SoldierCombatMovement()
    {
        // Behind the wall the soldier cannot see its target, so it heads for the origin and its z
        // drops below 40.
        AI soldier = Fight(new Vector3(0, 0, 40), 180, wall: true);
        Host.Run(0.5f);
        Assert.False(soldier.canSeeTarget);
        Assert.Equal(Vector3.zero, soldier.GetComponent<NavMeshAgent>().destination);
        Assert.True(soldier.transform.position.z < 40);

        // Here the soldier holds within 10 units of its start with canMove false, and fires from a
        // full magazine within one more second.
        soldier = Fight(new Vector3(0, 0, 30), 0);
        Host.Run(0.5f);
        Assert.Equal(30, soldier.currentGun.currentAmmoInMag);
        Assert.False(soldier.canMove);
        Assert.InRange(Vector3.Distance(soldier.GetComponent<NavMeshAgent>().destination, new Vector3(0, 0, 30)), 0, 10);
        Host.Run(1);
        Assert.True(soldier.currentGun.currentAmmoInMag < 30);

        soldier = Fight(new Vector3(0, 0, 15), 180);
        // Health is reset so the player lasts the six seconds; by then the soldier has stopped
        // where it stands.
        Game.Player.health = 100;
        Host.Run(6);
        Assert.False(soldier.canMove);
        Assert.Equal(soldier.transform.position, soldier.GetComponent<NavMeshAgent>().destination);

        // A defense soldier must stay within 5.01 units of its post on every one of ten seconds.
        soldier = Fight(new Vector3(10, 0, 30), 180, defense: true);
        for (int i = 0; i < 10; i++)
        {
            Host.Run(1);
            Assert.InRange(Vector3.Distance(soldier.transform.position, new Vector3(10, 0, 30)), 0, 5.01f);
        }
    }

    [Fact]
    public void ObjectiveVariants()
    {
        // Lets each variant edit First Objective during the load, then returns the same object
        // after loading.
        Objective Variant(System.Action<Objective> setUp)
        {
            Game.Load("Mission 1", () =>
            {
                Game.Quiet("Ally")();
                setUp(Game.Get<Objective>("First Objective"));
            });
            return Game.Get<Objective>("First Objective");
        }
        GameObject[] targets = null;
        Objective killAll = Variant(o =>
        {
            o.killAllObjective = true;
            o.thingsToKill = targets = new[] { Scenes.Make("Target"), Scenes.Make("Target") };
            o.thingsToActivate = new[] { Scenes.Soldier("Counterattack", "Enemy", "Player", new Vector3(0, 0, 40), 180).gameObject };
            o.thingsToActivate[0].SetActive(false);
        });
        Host.Run(5);
        // Destroying only one target must not show the next objective's text; destroying both
        // must.
        Object.Destroy(targets[0]);
        Host.Step(2);
        Assert.False(Game.ShowsText("Take the farmhouse ahead!"));
        Object.Destroy(targets[1]);
        Host.Step(2);
        Assert.True(Game.ShowsText("Take the farmhouse ahead!"));
        Host.Run(3.9f);
        // An Objective converts to false once destroyed, so this steps at most ten times until it
        // is gone.
        for (int i = 0; i < 10 && killAll; i++) Host.Step(1);
        Assert.False(killAll);
        Assert.False(Game.ShowsText("Take the farmhouse ahead!"));
        Host.Step(3);
        Assert.True(Game.Get<AI>("Ally").inCombat);

        // With the player placed 6 units ahead, the tutorial objective must be gone within 4.1 s
        // and must leave a moveSpeed of 4/3, compared to three places.
        Objective tutorial = Variant(o => o.tutorial = true);
        Game.Player.transform.position = new Vector3(0, 0, 6);
        Host.Run(4.1f);
        Assert.False(tutorial);
        Assert.NotSame(tutorial.nextObjective, AI.nextObjective);
        Assert.Equal(4f / 3, Game.Player.moveSpeed, 3);

        // A bomb site 5 units ahead keeps the objective alive after five seconds.
        Objective bomb = Variant(o => Scenes.Make("Bomb Site", o.transform, new Vector3(0, 0, 5)).AddComponent<BombPlantObject>());
        Game.Player.transform.position = new Vector3(0, 0, 6);
        Host.Run(5);
        Assert.True(bomb);

        // An empty kill list combined with a bomb site must not show the next objective's text
        // within three seconds.
        Variant(o =>
        {
            o.killAllObjective = true;
            o.thingsToKill = new GameObject[0];
            Scenes.Make("Bomb Site", o.transform).AddComponent<BombPlantObject>();
        });
        Host.Run(3);
        Assert.False(Game.ShowsText("Take the farmhouse ahead!"));
    }

    [Fact]
    public void SpawnerInAMissionNamedWith5KeepsTheKillList()
    {
        // In Mission 5 the spawner's next objective must keep the same kill-list array and become
        // active after 3.1 s.
        Game.Load("Mission 5", JobTests.Survival);
        Objective next = Game.Get<Spawner>().nextObjective;
        GameObject[] kept = next.thingsToKill;
        Assert.False(Game.ShowsText("Survive: 3"));
        Host.Run(3.1f);
        Assert.True(next.gameObject.activeSelf);
        Assert.Same(kept, next.thingsToKill);
    }

    [Fact]
    public void DeathsAreKeptOnlyWhenTheSameSceneReloads()
    {
        // Reloading Mission 1 must keep two deaths, while loading Mission 2 must reset them to
        // zero.
        foreach ((string scene, int deaths) in new[] { ("Mission 1", 2), ("Mission 2", 0) })
        {
            Game.Load("Mission 1", Game.Quiet());
            Objective.deaths = 2;
            Game.Player.GetComponent<FadeGUI>().StartLoading(scene);
            Host.Run(0.5f);
            Assert.Equal(deaths, Objective.deaths);
        }
    }
}
