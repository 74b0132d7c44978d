/*
 * Draws a full-screen black overlay at Fade.alphaVal opacity and, during a scene load, a loading
 * screen with a progress bar. Start applies the stored shadow and ambient occlusion settings,
 * starts black and silent, and runs the Fade coroutines. StartLoading runs the async load, whose
 * progress sets the bar that ShowLoading draws.
 */
using UnityEngine;
using System.Collections;
using UnityStandardAssets.ImageEffects;
using UnityEngine.SceneManagement;

public class FadeGUI : MonoBehaviour {

    public GUISkin skin;

    AsyncOperation ao;
    /// <summary>
    /// Set once at Start, so a later resolution change does not resize the bar.
    /// </summary>
    float loadBarLength;
    float loadBarProg;
    public bool loading;

    public Color loadingCol;

    void Start ()
    {
        // The bar is two thirds of the screen width, for example 800 px on a 1200 px screen.
        loadBarLength = Screen.width / 1.5f;
        DoShadows();
        ChangeAO();
        // The scene starts covered by the opaque overlay, with the audio silent.
        Fade.alphaVal = 1;
        AudioListener.volume = 0;
        StartCoroutine(Fade.FadeScreen(0, 1));
        StartCoroutine(Fade.FadeAudio(1, 1));
	}

    public void ChangeAO()
    {
        // Values other than "True" or "False", including a missing key, leave the effect
        // unchanged, and a component on this object wins over one on a child.
        if (PlayerPrefs.GetString("AO") == "True")
        {
            if (GetComponent<ScreenSpaceAmbientOcclusion>())
            {
                GetComponent<ScreenSpaceAmbientOcclusion>().enabled = true;
            }
            else if (GetComponentInChildren<ScreenSpaceAmbientOcclusion>())
            {
                GetComponentInChildren<ScreenSpaceAmbientOcclusion>().enabled = true;
            }
        }
        else if (PlayerPrefs.GetString("AO") == "False")
        {
            if (GetComponent<ScreenSpaceAmbientOcclusion>())
            {
                GetComponent<ScreenSpaceAmbientOcclusion>().enabled = false;
            }
            else if (GetComponentInChildren<ScreenSpaceAmbientOcclusion>())
            {
                GetComponentInChildren<ScreenSpaceAmbientOcclusion>().enabled = false;
            }
        }
    }


    public void DoShadows()
    {
        // Any value but "True", including a missing key, turns shadows off on every light.
        if (PlayerPrefs.GetString("Shadows") == "True")
        {
            foreach (Light l in FindObjectsOfType<Light>())
            {
                l.shadows = LightShadows.Hard;
            }
        }
        else
        {
            foreach (Light l in FindObjectsOfType<Light>())
            {
                l.shadows = LightShadows.None;
            }
        }
    }

    public void StartLoading (string levelName)
    {
        // Deaths carry over when the current scene is reloaded and reset only when loading another
        // scene.
        if(levelName != SceneManager.GetActiveScene().name)
        {
            Objective.deaths = 0;
        }
        // The coroutine checks loading before its first yield, inside StartCoroutine, so setting
        // loading first would make it exit without loading.
        StartCoroutine(LoadLevelWithRealProgress(levelName));
        loading = true;
    }

    void OnGUI()
    {
        GUI.skin = skin;
        GUI.depth = -20;
        GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, Fade.alphaVal);
        GUI.Box(new Rect(0, 0, Screen.width, Screen.height), "", "Black");
        GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, 1);

        if(loading)
        {
            GUI.Box(new Rect(0, 0, Screen.width, Screen.height), "", "Black");

            GUI.depth = -1000000;

            ShowLoading();
        }
    }

    void ShowLoading ()
    {
        GUI.Box(new Rect(Screen.width / 6, Screen.height / 10, Screen.width / 1.5f, (Screen.width / 1.5f) / 1.7287933f), "", "Map");
        GUI.color = loadingCol;
        GUI.Box(new Rect(Screen.width / 2 - (loadBarLength / 2), Screen.height / 1.25f, loadBarLength, Screen.height / 14), "", "LoadingBackground");
        GUI.Box(new Rect(Screen.width / 2 - (loadBarLength / 2), Screen.height / 1.25f, loadBarProg, Screen.height / 14), "", "LoadingFill");
    }

    public IEnumerator LoadLevelWithRealProgress(string levelName)
    {
        // A second call while a load is running yields once and ends, so only one load starts.
        if (loading)
            yield return null;
        else
        {
            // set the loading bool
            loading = true;

            yield return new WaitForSeconds(0.25f);

            // now, asynchronously load in the level
            ao = SceneManager.LoadSceneAsync(levelName);
            ao.allowSceneActivation = false;

            while (!ao.isDone)
            {
                // The fill width scales with progress; for example, 0.45 on an 800 px bar gives
                // 360 px.
                loadBarProg = loadBarLength * ao.progress;
                // With allowSceneActivation false, Unity holds progress at 0.9, so this is where
                // the bar fills and the scene is allowed to switch.
                if (ao.progress == 0.9f)
                {
                    loadBarProg = loadBarLength;
                    ao.allowSceneActivation = true;
                }
                yield return null;
            }
        }
    }
}
