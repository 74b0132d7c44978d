/*
 * Runs a camera-driven main menu drawn with immediate-mode GUI: a title screen with Play, Options
 * and Quit buttons, a quality-level panel, and a journal view for choosing one of the missions.
 * Play starts the ZoomIn coroutine, which moves this object to endPos/endRot and, one second in,
 * starts SetActiveStuff to swap the scene objects and journal page textures. Left and Right change
 * the static missionSelected and run SetPages to show that mission's pages and play its clip. Back
 * from the journal runs Zoomout, which returns to the position captured when zooming began. The
 * zooming, zoomed and showOptions flags together choose what OnGUI draws each frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MainMenu : MonoBehaviour
{
    /// <summary>
    /// Cleared by SetPages during a page swap so Play2, Left and Right ignore clicks. The button is
    /// still drawn and still takes the click, because GUI.Button is evaluated before this flag.
    /// </summary>
    [HideInInspector] public bool canClick = true;
    public GUISkin skin;
    public GUISkin weaponSkin;
    public Vector3 startPos;
    public Vector3 startRot;
    public Vector3 endPos;
    public Vector3 endRot;
    public GameObject thingToActivate;
    public GameObject[] thingsToDeactivate;
    [HideInInspector] public bool zooming;
    [HideInInspector] public bool zoomed;
    [HideInInspector] public bool settingZoomed;
    [HideInInspector] public bool showOptions;
    /// <summary>
    /// Static, so it keeps its value across scene loads; when it is true, Start zooms straight into
    /// the journal.
    /// </summary>
    public static bool loadedFromLevel;
    [Header("Journal")]
    public Page[] pages;
    /// <summary>
    /// Static mission index, also used for the level name. The Left and Right buttons keep it
    /// between 0 and 7, so pages and missionClips need an entry for each index that can be reached.
    /// </summary>
    public static int missionSelected;
    public Renderer[] pagesToChange;
    public AudioClip bigNoise;
    public AudioClip smallNoise;
    public AudioClip[] missionClips;
    public AudioSource missionPlayer;

    void Start()
    {
        if (loadedFromLevel)
        {
            StartCoroutine(ZoomIn());
        }
    }

    void OnGUI()
    {
        GUI.skin = skin;
        
        if (!zoomed && !zooming)
        {
            GUI.Box(new Rect(0, 0, Screen.width/1.5f, Screen.height), "", "Smoke");
            if (GUI.Button(new Rect(Screen.width-Screen.width/8,Screen.height-Screen.width/8,Screen.width/8,Screen.width/8), "","Facebook"))
            {
                if (checkPackageAppIsPresent("com.facebook.katana"))
                {
                    Application.OpenURL("fb://page/0000000000000000");
                }
                else
                {
                    Application.OpenURL("https://www.facebook.com/ExampleGamePage/");
                }
            }
        }
        //main menu
        if (!zooming && !zoomed && !showOptions)
        {
            // Height is width divided by 8.901, which keeps the title art's aspect; at 1920 wide
            // this is 1280 / 8.901, about 143.8.
            GUI.Box(new Rect(Screen.width/80, Screen.width/80, Screen.width/1.5f, Screen.width/1.5f/8.901f), "", "Title");
            GUILayout.BeginArea(new Rect(Screen.width/40, Screen.height/4, Screen.width/2, Screen.height/1.5f));
            // Screen.width/3 is integer division; at 1920 wide the button is 640 by about 119,
            // since 640 / 5.379 is about 119.
            if (GUILayout.Button("", "Play", GUILayout.Width(Screen.width/3), GUILayout.Height(Screen.width/3/5.379f)))
            {
                StartCoroutine(ZoomIn());
                PlayNoise();
            }
            GUILayout.Space(Screen.height/10);
            if (GUILayout.Button("", "Options", GUILayout.Width(Screen.width/3), GUILayout.Height(Screen.width/3/5.379f)))
            {
                showOptions = true;
                PlayNoise();
            }
            GUILayout.Space(Screen.height/10);
            if (GUILayout.Button("", "Quit", GUILayout.Width(Screen.width/3), GUILayout.Height(Screen.width/3/5.379f)))
            {
                PlayNoise();
                Application.Quit();
            }
            GUILayout.EndArea();
        }

        if (showOptions)
        {
            GUI.Box(new Rect(Screen.width/80, Screen.width/80, Screen.width/1.5f, Screen.width/1.5f/8.901f), "", "Title");
            GUILayout.BeginArea(new Rect(Screen.width/40, Screen.height/4, Screen.width/2, Screen.height/1.5f));
            // Blank space the height of the Play button plus its gap, so the Options button below
            // is drawn at the same spot as on the main menu. That button's click result is not
            // used.
            GUILayout.Space(Screen.width/3/5.379f);
            GUILayout.Space(Screen.height/10);
            GUILayout.Button("", "Options", GUILayout.Width(Screen.width/3), GUILayout.Height(Screen.width/3/5.379f));
            GUILayout.EndArea();

            GUILayout.BeginArea(new Rect(Screen.width/2.5f, Screen.height/4, Screen.width/3, Screen.height/1.25f));
            GUILayout.Box("", "Detail", GUILayout.Width(Screen.width/5), GUILayout.Height(Screen.width / 5 / 3.375f));
            GUILayout.BeginHorizontal();
            // Level 2 is shown as Low and level 0 as High. The On style marks the current level;
            // clicking it sets the same level again.
            if (QualitySettings.GetQualityLevel() != 2)
            {
                if (GUILayout.Button("", "LowOff", GUILayout.Width(Screen.width/9), GUILayout.Height(Screen.width / 9 / 1.605f)))
                {
                    PlaySmallNoise();
                    QualitySettings.SetQualityLevel(2, true);
                }
            }
            else
            {
                if (GUILayout.Button("", "LowOn", GUILayout.Width(Screen.width/9), GUILayout.Height(Screen.width / 9 / 1.605f)))
                {
                    PlaySmallNoise();
                    QualitySettings.SetQualityLevel(2, true);
                }
            }
            if (QualitySettings.GetQualityLevel() != 1)
            {
                if (GUILayout.Button("", "MedOff", GUILayout.Width(Screen.width/9), GUILayout.Height(Screen.width / 9 / 1.605f)))
                {
                    PlaySmallNoise();
                    QualitySettings.SetQualityLevel(1, true);
                }
            }
            else
            {
                if (GUILayout.Button("", "MedOn", GUILayout.Width(Screen.width/9), GUILayout.Height(Screen.width / 9 / 1.605f)))
                {
                    PlaySmallNoise();
                    QualitySettings.SetQualityLevel(1, true);
                }
            }
            if (QualitySettings.GetQualityLevel() != 0)
            {
                if (GUILayout.Button("", "HighOff", GUILayout.Width(Screen.width/9), GUILayout.Height(Screen.width / 9 / 1.605f)))
                {
                    PlaySmallNoise();
                    QualitySettings.SetQualityLevel(0, true);
                }
            }
            else
            {
                if (GUILayout.Button("", "HighOn", GUILayout.Width(Screen.width/9), GUILayout.Height(Screen.width / 9 / 1.605f)))
                {
                    PlaySmallNoise();
                    QualitySettings.SetQualityLevel(0, true);
                }
            }
            GUILayout.EndHorizontal();
            GUILayout.EndArea();

            // x is Screen.width/10/5 in integer math; at 1920 by 1080 the button is 192 square at
            // (38, 849.6).
            if (GUI.Button(new Rect(Screen.width/10/5, Screen.height - Screen.width / 10 * 1.2f, Screen.width / 10,
                    Screen.width / 10), "", "Back"))
            {
                showOptions = false;
                PlaySmallNoise();
            }
        }
        //journal menu
        if (zoomed)
        {
            if (GUI.Button(new Rect(Screen.width / 3, Screen.height/1.25f, Screen.width/3, Screen.height/6), "", "Play2") && canClick)
            {
                PlayNoise();
                // Clears the death count before loading; a missionSelected of 0 loads the level
                // named "Mission 1".
                Objective.deaths = 0;
                GetComponent<FadeGUI>().StartLoading("Mission " + (missionSelected + 1));
            }
            if (GUI.Button(new Rect(Screen.width/40, Screen.height/2.5f, Screen.width/12, Screen.width/12/0.532f), "", "Left") && canClick && missionSelected > 0)
            {
                PlaySmallNoise();
                missionSelected--;
                StartCoroutine(SetPages());
            }
            // x mirrors the Left button's margin: Screen.width minus a 1/40 margin minus the
            // button's own width.
            if (GUI.Button(new Rect(Screen.width - Screen.width / 40- Screen.width / 12, Screen.height/2.5f, Screen.width/12, Screen.width/12/0.532f), "", "Right") && canClick && missionSelected < 7)
            {
                PlaySmallNoise();
                missionSelected++;
                StartCoroutine(SetPages());
            }

            if (GUI.Button(new Rect(Screen.width/10/5, Screen.height - Screen.width / 10 * 1.2f, Screen.width / 10,
                    Screen.width / 10), "", "Back"))
            {
                // Cleared before Zoomout starts so the journal controls stop drawing on the next
                // frame.
                zoomed = false;
                PlaySmallNoise();
                StartCoroutine(Zoomout());
            }
        }
    }

    /// <summary>
    /// Stops any playing clip first, then plays the clip at the current mission index.
    /// </summary>
    void PlayJournal()
    {
        missionPlayer.Stop();
        missionPlayer.clip = missionClips[missionSelected];
        missionPlayer.Play();
    }
    /// <summary>
    /// startPos and startRot are captured from the current transform, so Zoomout later returns to
    /// wherever the zoom began.
    /// </summary>
    IEnumerator ZoomIn()
    {
        zooming = true;
        float elapsedTime = 0;
        startPos = transform.position;
        startRot = transform.eulerAngles;
        // Lerp's t is elapsedTime/2, and Lerp clamps t at 1, so the move completes at 2 seconds
        // and the last second holds at the end pose. At 1 second t is 0.5, halfway.
        while (elapsedTime < 3)
        {
            transform.position = Vector3.Lerp(startPos, endPos, elapsedTime/2);
            transform.eulerAngles = Vector3.Lerp(startRot, endRot, elapsedTime/2);
            // settingZoomed lets the swap start only once per zoom; Zoomout resets it so the next
            // ZoomIn can start it again.
            if (elapsedTime >= 1 && !settingZoomed)
            {
                settingZoomed = true;
                StartCoroutine(SetActiveStuff());
            }
            elapsedTime += Time.deltaTime;
            yield return null;
        }

        transform.position = endPos;
        transform.eulerAngles = endRot;
        // After arrival, every AudioSource found other than missionPlayer drops to volume 0.1,
        // which leaves the mission clip the loudest.
        foreach (AudioSource aS in FindObjectsOfType<AudioSource>())
        {
            if (aS != missionPlayer)
            {
                aS.volume = 0.1f;
            }
        }

        PlayJournal();
    }

    IEnumerator Zoomout()
    {
        // The scene objects are switched back before the move starts, the reverse of what
        // SetActiveStuff did.
        thingToActivate.SetActive(false);
        foreach (GameObject g in thingsToDeactivate)
        {
            g.SetActive(true);
        }
        missionPlayer.Stop();
        zooming = true;
        float elapsedTime = 0;

        while (elapsedTime < 3)
        {
            transform.position = Vector3.Lerp(endPos,startPos, elapsedTime/2);
            transform.eulerAngles = Vector3.Lerp(endRot,startRot, elapsedTime/2);
            elapsedTime += Time.deltaTime;
            yield return null;
        }

        transform.position = startPos;
        transform.eulerAngles = startRot;
        // Clearing zooming lets OnGUI draw the main menu again once the camera is back.
        zooming = false;
        settingZoomed = false;
    }

    IEnumerator SetActiveStuff()
    {
        // The swap happens during the one-second wait that comes between the two Fade.FadeScreen
        // calls, so the object changes are hidden behind the fade.
        StartCoroutine(Fade.FadeScreen(1,0.25f));
        yield return new WaitForSeconds(1);
        // Index 0 takes the left page texture and index 1 the right. Renderer.material gives this
        // renderer its own material instance, so other objects are not changed.
        pagesToChange[0].material.mainTexture = pages[missionSelected].leftPage;
        pagesToChange[1].material.mainTexture = pages[missionSelected].rightPage;
        thingToActivate.SetActive(true);
        foreach (GameObject g in thingsToDeactivate)
        {
            g.SetActive(false);
        }
        StartCoroutine(Fade.FadeScreen(0,0.25f));
    }

    IEnumerator SetPages()
    {
        // Blocks the journal buttons for the 0.25 second wait, while the page textures change.
        canClick = false;
        StartCoroutine(Fade.FadeScreen(1,0.25f));
        yield return new WaitForSeconds(0.25f);
        pagesToChange[0].material.mainTexture = pages[missionSelected].leftPage;
        pagesToChange[1].material.mainTexture = pages[missionSelected].rightPage;
        StartCoroutine(Fade.FadeScreen(0,0.25f));
        // Clicks are allowed again as soon as the textures are set; the clip for the new mission
        // then starts.
        canClick = true;
        PlayJournal();
    }

    void PlayNoise()
    {
        // PlayOneShot lets the click sound overlap itself without replacing this source's clip.
        GetComponent<AudioSource>().PlayOneShot(bigNoise);
    }

    void PlaySmallNoise()
    {
        GetComponent<AudioSource>().PlayOneShot(smallNoise);
    }

    bool checkPackageAppIsPresent(string package)
    {
        // Reaches the Android package manager through the current Unity activity by JNI calls.
        AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject ca = up.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject packageManager = ca.Call<AndroidJavaObject>("getPackageManager");

        AndroidJavaObject appList =
            packageManager.Call<AndroidJavaObject>("getInstalledPackages", 0); 
        int size = appList.Call<int>("size");
        // Linear scan of the installed packages; returns true at the first name that compares
        // equal, and false if none match.
        for (int i = 0; i < size; i++)
        {
            AndroidJavaObject appInfo = appList.Call<AndroidJavaObject>("get", i);
            string packageNew = appInfo.Get<string>("packageName");
            if (packageNew.CompareTo(package) == 0)
            {
                return true;
            }
        }

        return false;
    }
}
