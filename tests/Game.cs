using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Loads the example's scenes the way the start does, and plays them as a player would.</summary>
static class Game
{
    /// <summary>
    /// Resets the engine and the game's static state, then loads the scene (built by build when
    /// given) and runs its first frame.
    /// </summary>
    public static void Load(string scene, System.Action build = null)
    {
        Host.Reset();
        Scenes.Register();
        if (build != null) Host.AddScene(scene, build);
        Objective.kills = Objective.deaths = 0;
        MainMenu.missionSelected = 0;
        MainMenu.loadedFromLevel = false;
        PlayerController.curGunName = null;
        PlayerController.changingWeapons = PlayerController.showingWeapon = false;
        AI.nextObjective = null;
        Fade.alphaVal = 0;
        Advertisement.result = ShowResult.Skipped;
        Advertisement.shown = 0;
        Host.Load(scene);
        Host.Step(1);
    }

    /// <summary>A mission with its soldiers switched off, or all but the named ones.</summary>
    public static System.Action Quiet(params string[] keep) => () =>
    {
        Scenes.Mission();
        foreach (AI ai in Object.FindObjectsOfType<AI>().Where(ai => !keep.Contains(ai.name))) ai.gameObject.SetActive(false);
    };

    public static bool Shows(string style) => Host.screen.Exists(i => i.style == style);
    public static bool ShowsText(string text) => Host.screen.Exists(i => i.text == text);
    public static ScreenItem Item(string style) => Host.screen.Last(i => i.style == style);

    public static void Tap(string style)
    {
        Assert.True(Host.Tap(style), "nothing drawn with style " + style);
        Host.Step(2);
    }

    public static void Tap(Rect rect)
    {
        Host.Tap(new Vector2(rect.center.x, Screen.height - rect.center.y));
        Host.Step(2);
    }

    public static T Get<T>(string name = null) => Object.FindObjectsOfType<T>().First(c => name == null || (c as Component).name == name);
    public static PlayerController Player => Get<PlayerController>();
}
