/*
 * Runs one mission step. A player trigger or a kill-all check completes it and shows the radio
 * message. EndObjective then swaps objects, points every ally at the next step through
 * AI.nextObjective and destroys this step; on the last step it instead shows the score screen and
 * returns to the main menu. The static kills and deaths counts are shared by every objective and
 * feed the grade. hasBeenHit stops a completion from firing twice, and Invoke delays link the
 * message, EndObjective and the menu load.
 */
using UnityEngine;
using UnityEngine.AI;

public class Objective : MonoBehaviour
{
    public string objectiveWords;
    public bool showWords;
    public bool showVictory;
    public bool firstObjective;
    public float showTime = 2;
    public float deactivateTime = 4;
    public bool lastObjective;
    public bool killAllObjective;
    public bool tutorial;
    public bool endOfGame;
    public GameObject[] thingsToKill;
    public GameObject[] thingsToDeactivate;
    public GameObject[] thingsToActivate;
    public Transform nextObjective;

    public GUISkin skin;

    bool hasBeenHit;
    float time;
    public static int kills;
    public static int deaths;
    public GameObject finalCamera;
    void Awake()
    {
        if (firstObjective)
        {
            // All Awake calls in a loaded scene finish before any Start, so the first objective's
            // target is set before AI.Start calls NonComMovement.
            AI.nextObjective = transform;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.GetComponent<AI>())
        {
            // Any AI entering the trigger stops choosing new march points.
            other.GetComponent<AI>().hasReachedObjective = true;
        }

        if (other.GetComponent<PlayerController>() && !killAllObjective && !hasBeenHit)
        {
            showWords = true;

            if (!tutorial)
            {
                // The player is slowed to speed 5, except in tutorials.
                other.GetComponent<PlayerController>().moveSpeed = 5;
            }
            Invoke("EndShow", showTime);
            // With a BombPlantObject child, EndObjective is not scheduled here and stays pending
            // until something calls the public method.
            if (!GetComponentInChildren<BombPlantObject>())
            {
                Invoke("EndObjective", deactivateTime);
            }
            hasBeenHit = true;
        }
    }

    void OnGUI()
    {
        GUI.skin = skin;
        GUI.depth = -1;

        // Runs inside OnGUI, so the check happens every GUI event; hasBeenHit lets it run once,
        // also when a BombPlantObject child leaves nothing pending after EndShow.
        if (killAllObjective && !hasBeenHit && !IsInvoking() && killedAll())
        {
            hasBeenHit = true;

            // Every Ally AI leaves combat and is sent toward this step's nextObjective through
            // NonComMovementBOOM one second later.
            foreach (GameObject j in GameObject.FindGameObjectsWithTag("Ally"))
            {
                if (j.GetComponent<AI>())
                {
                    j.GetComponent<AI>().hasReachedObjective = false;
                    j.GetComponent<AI>().canMove = true;
                    j.GetComponent<AI>().inCombat = false;
                    j.GetComponent<AI>().canSeeTarget = false;
                    AI.nextObjective = nextObjective;
                    j.GetComponent<AI>().CancelInvoke("CombatMovement");
                    j.GetComponent<AI>().Invoke("NonComMovementBOOM", 1);
                }
            }
            showWords = true;
            Invoke("EndShow", showTime);
            if (!GetComponentInChildren<BombPlantObject>())
            {
                Invoke("EndObjective", deactivateTime);
            }
        }

        if (showWords && objectiveWords.Length > 0)
        {
            // Sizes scale with screen width. At 1920 wide, the radio portrait is 240 square, 48
            // from the left, with its top 288 above the bottom edge; the speech bubble starts at
            // 288 and is 1280 wide.
            GUI.Box(new Rect(Screen.width / 8 / 5, Screen.height - Screen.width / 8 * 1.2f, Screen.width / 8, Screen.width / 8), "", "Radio");
            GUI.Box(new Rect(Screen.width / 8 + Screen.width / 8 / 5, Screen.height - Screen.width / 8 * 1.2f, Screen.width / 1.5f, Screen.width / 8), "", "Speech Bubble");
            skin.label.fontSize = Screen.height / 24;
            GUI.Label(new Rect(Screen.width / 4.75f, Screen.height - Screen.width / 6.8f, Screen.width / 1.66f, Screen.width / 8.4f), objectiveWords);
        }
        else if (showVictory)
        {
            ShowEndScreen();
        }
    }

    void ShowEndScreen() { 
        
        skin.label.fontSize = Screen.height / 15;
        GUI.Box(new Rect(0,0, Screen.width, Screen.height), "");
        GUI.Box(new Rect(Screen.width / 6, Screen.height / 10, Screen.width / 1.5f, Screen.width / 1.5f / 8.274f), "", "Title");

        skin.label.fontSize = Screen.height / 15;
        //time spent 
        GUI.Box(new Rect(Screen.width / 3.5f, Screen.height / 3, Screen.width / 4, Screen.width / 4 / 4.737f), "", "Time");
        // time is the float number of seconds since level load, stored by EndObjective.
        GUI.Label(new Rect(Screen.width / 3.5f + Screen.width/4 * 1.2f, Screen.height / 3, Screen.width / 4, Screen.width / 4 / 4.737f), "" + time);
        //kills
        GUI.Box(new Rect(Screen.width / 3.5f, Screen.height / 3 + Screen.width / 4 / 4.737f*1.2f, Screen.width / 4, Screen.width / 4 / 4.737f), "", "Kills");
        GUI.Label(new Rect(Screen.width / 3.5f + Screen.width/4*1.2f, Screen.height / 3 + Screen.width / 4 / 4.737f * 1.2f, Screen.width / 4, Screen.width / 4 / 4.737f), "" + kills);
        //deaths
        GUI.Box(new Rect(Screen.width / 3.5f, Screen.height / 3 + Screen.width / 4 / 4.737f * 1.2f*2, Screen.width / 4, Screen.width / 4 / 4.737f), "", "Deaths");
        GUI.Label(new Rect(Screen.width / 3.5f + Screen.width / 4 * 1.2f, Screen.height / 3 + Screen.width / 4 / 4.737f * 1.2f * 2, Screen.width / 4, Screen.width / 4 / 4.737f), "" + deaths);
        //grade
        string grade = "A";
        int num = 2;
        // kills - deaths < kills - n reduces to deaths > n, so kills cancel out, and each later
        // check overrides the earlier ones. With num 2: 0–2 deaths give A, 3–4 give C, 5–6 D, 7–8
        // E, and 9 or more F.
        if (kills - deaths < kills - num)
        {
            grade = "B";
        }
        if (kills - deaths < kills - num)
        {
            grade = "C";
        }
        if (kills - deaths < kills - num*2)
        {
            grade = "D";
        }
        if (kills - deaths < kills - num*3)
        {
            grade = "E";
        }
        if (kills - deaths < kills - num*4)
        {
            grade = "F";
        }

        GUI.Box(new Rect(Screen.width / 3.75f, Screen.height / 1.4f, Screen.width / 4, Screen.width / 4 / 3.094f), "", "Grade");
        skin.label.fontSize = Screen.height/6;
        GUI.color = Color.red;
        GUI.Label(new Rect(Screen.width / 3.75f + Screen.width/4 * 1.2f, Screen.height / 1.4f, Screen.width / 4, Screen.width / 4 / 3.094f), ""+grade);
    }

    bool killedAll()
    {
        bool everythingIsDead = true;

        // Unity's null comparison is true for destroyed objects, so this returns true once every
        // listed object is destroyed, and at once for an empty array.
        for (int i = 0; i < thingsToKill.Length; i++){
            if (thingsToKill[i] != null)
            {
                everythingIsDead = false;
                break;
            }
        }
        return everythingIsDead;
    }

    private void EndShow() {
        showWords = false;
    }

    public void EndObjective() {

        //Deactivate and activate objects
        for (int i = 0; i < thingsToDeactivate.Length; i++)
        {
            // Deactivation runs before activation, so an object in both lists ends up active.
            thingsToDeactivate[i].SetActive(false);
        }
        for (int i = 0; i < thingsToActivate.Length; i++)
        {
            thingsToActivate[i].SetActive(true);
        }

        //Start moving friendlies 
        if (!lastObjective)
        {
            //Activate next objective
            if (nextObjective)
            {
                nextObjective.gameObject.SetActive(true);
            }

            // Tutorial steps activate the next step and stop here, leaving allies' orders
            // unchanged.
            if (tutorial)
            {
                Destroy(gameObject);
                return;
            }
            AI.nextObjective = nextObjective;

            foreach (GameObject j in GameObject.FindGameObjectsWithTag("Ally"))
            {
                if (j.GetComponent<AI>())
                {
                    j.GetComponent<AI>().hasReachedObjective = false;
                    j.GetComponent<AI>().canMove = true;
                    // Speed is written straight to the NavMeshAgent, so each Ally with an AI also
                    // needs one.
                    j.GetComponent<NavMeshAgent>().speed = 5;

                    // If the first activated object is an AI, allies go straight into combat
                    // instead of marching.
                    if (thingsToActivate.Length != 0 && thingsToActivate[0].GetComponent<AI>())
                    {
                        j.GetComponent<AI>().inCombat = true;
                    }
                    else if (j.GetComponent<AI>().inCombat == false)
                    {
                        j.GetComponent<AI>().NonComMovementBOOM();
                    }
                }
            }

            Destroy(gameObject);
        }
        else if (lastObjective)
        {
            showVictory = true;
            time = Time.timeSinceLevelLoad;
            // Invoke runs on scaled time, so resetting timeScale to 1 lets the menu load fire even
            // if the game was paused.
            Time.timeScale = 1;
            FindObjectOfType<Pause>().enabled = false;
            Invoke("LoadMainMenu", 2);
        }

        if (endOfGame) {
            // The final camera takes the pose of the player camera's first child before the player
            // camera and controls are switched off.
            finalCamera.transform.position = FindObjectOfType<PlayerController>().cam.GetChild(0).position;
            finalCamera.transform.rotation = FindObjectOfType<PlayerController>().cam.GetChild(0).rotation;
            finalCamera.SetActive(true);
            FindObjectOfType<PlayerController>().cam.gameObject.SetActive(false);
            FindObjectOfType<PlayerController>().enabled = false;
            FindObjectOfType<Pause>().enabled = false;
        }
    }

    private void LoadMainMenu() {
        // Advances the mission index and resets deaths; kills keep their value.
        deaths = 0;
        MainMenu.missionSelected++;
        MainMenu.loadedFromLevel = true;
        FindObjectOfType<PlayRewardedAd>().ShowAd();
        Invoke("StartLoad", 1);
    }

    private void StartLoad()
    {
        deaths = 0;

        FindObjectOfType<FadeGUI>().StartLoading("Main Menu");
    }
}
