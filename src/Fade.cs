using UnityEngine;
using System.Collections;

/// <summary>
/// The screen fade: alphaVal is the opacity of the black overlay that FadeGUI and EndOfGame draw.
/// </summary>
public static class Fade
{
    public static float alphaVal;

    /// <summary>
    /// speed is the duration in seconds; the value lands exactly on goal.
    /// </summary>
    public static IEnumerator FadeScreen(float goal, float speed)
    {
        float elapsedTime = 0;
        float startVal = alphaVal;
        while (elapsedTime < speed)
        {
            alphaVal = Mathf.Lerp(startVal, goal, elapsedTime / speed);
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        alphaVal = goal;
    }

    public static IEnumerator FadeAudio(float goal, float speed)
    {
        float elapsedTime = 0;
        float startVal = AudioListener.volume;
        while (elapsedTime < speed)
        {
            AudioListener.volume = Mathf.Lerp(startVal, goal, elapsedTime / speed);
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        AudioListener.volume = goal;
    }
}
