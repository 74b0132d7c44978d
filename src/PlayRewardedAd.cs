using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Shows ads: a plain one between scenes, and a rewarded one that unlocks a weapon only when it
/// was watched to the end.
/// </summary>
public class PlayRewardedAd : MonoBehaviour
{
    int weaponToUnlock;

    public void ShowAd()
    {
        Advertisement.Show();
    }

    public void ShowRewardedAd(int weapon)
    {
        weaponToUnlock = weapon;
        ShowOptions options = new ShowOptions();
        options.resultCallback = HandleShowResult;
        Advertisement.Show("rewardedVideo", options);
    }

    void HandleShowResult(ShowResult result)
    {
        if (result == ShowResult.Finished)
        {
            PlayerController pC = FindObjectOfType<PlayerController>();
            pC.gunsThatCanBeUsed[weaponToUnlock] = true;
            PlayerPrefsX.SetBoolArray("gunsThatCanBeUsed", pC.gunsThatCanBeUsed);
        }
    }
}
