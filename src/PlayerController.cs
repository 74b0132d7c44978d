/*
 * Drives a touch-controlled first-person player. Update turns left-half touches into a virtual
 * stick for CharacterController movement and right-half drags into body yaw and camera pitch.
 * OnGUI draws the HUD, the on-screen buttons, the weapon grid and the death screen, and also
 * starts firing and grenade throws from touches. Health, damage and death come through the Entity
 * overrides, with AdjustLengthHP and the Injury coroutines updating the health bar and the red
 * overlay. Many timed effects run through Invoke, CancelInvoke and StartCoroutine keyed by method
 * name, so renaming those methods breaks the calls.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;


/// <summary>
/// Inherits health, maxHealth and dead from Entity and overrides TakeDamage and Die to add the HUD
/// feedback.
/// </summary>
public class PlayerController : Entity
{
	public float moveSpeed = 4f;
	public float upDownRange = 60f;

	/// <summary>
	/// Stick centre and knob in GUI coordinates (y down); negative values mean no move touch is
	/// active, which also keeps the stick drawn off screen.
	/// </summary>
	private float xMovePos = -400;
    private float yMovePos = -400;
    private float xMovePosTemp = -400;
    private float yMovePosTemp = -400;

	/// <summary>
	/// 20 is used as the "no finger" value; it is restored when the tracked touch ends.
	/// </summary>
	private int moveFinger = 20;
	private int lookFinger = 20;

	Coroutine injuryCo;

	private Vector3 firstPointAim;
	private Vector3 secondPointAim;

	private Vector3 firstPointMove;
	private Vector3 secondPointMove;

	[Header("")]
	public Transform cam;
	public Animator anim;

	[Header("\t\tWeapons")]
	public static float aimSensitivity = 240;
	public float xAngle;
	public float yAngle;
	private float xAngTemp;
	private float yAngTemp;
	private float analogueSize;
	private float miniAnalogueSize;
	private float forwardSpeed;
	private float sideSpeed;
	private float verticalVelocity = 0;
	private Vector3 motion;
	/// <summary>
	/// While true, OnGUI shows the weapon grid, sets Time.timeScale to 0 and skips touch firing.
	/// </summary>
	public static bool changingWeapons;
	public static bool showingWeapon;
	public string[] weaponInfo;
	private int curWeapNum;
	/// <summary>
	/// Weapon grid rows: possibleGuns are grouped three per row by index, with a single-slot fourth
	/// row; weapBois holds the rows in order.
	/// </summary>
	private string[] weaponNames1 = new string[3];
	private string[] weaponNames2 = new string[3];
	private string[] weaponNames3 = new string[3];
	private string[] weaponNames4 = new string[1];
	List<string[]> weapBois = new List<string[]>();

	/// <summary>
	/// Bottom-right button layout, built in OnEnable from the screen size.
	/// </summary>
	private Rect attackRect, meleeRect, grenadeRect, zoomRect;

	[Header("")]
	public ParticleSystem flameEffect;
	public bool flaming;
	public Gun currentGun;
	public static string curGunName;
	public Gun[] possibleGuns;
	public GameObject[] otherHandGuns;
	/// <summary>
	/// Parallel to possibleGuns by index; false marks a gun still locked behind an ad.
	/// </summary>
	public bool[] gunsThatCanBeUsed;
	public Rigidbody grenade;
	public Transform grenadePoint;
	private bool grenadeCD;
	private float xMovPercent;
	private float yMovePercent;
	public GUISkin skin;
	public GUISkin weaponSkin;
	private bool showGuns;
	private bool showHit, showKill;

	public Texture injury;
	public Texture deathTex;
	public Texture hitMarker, killMarker;
	public float injuryOpac;
	private float maxHealthBarLength;
	private float healthBarLength;
	private Color healthCol;

	public AudioClip[] animClips;

	[Header("Spine Rotation")]
	public Transform spineReference;
	[Header("Spine Rotation")]
	public Transform spineToRotate;
	/// <summary>
	/// Rest and pulled-back local positions of the spine, used by the recoil coroutines.
	/// </summary>
	Vector3 startPos;
	Vector3 endPos;
	bool zoomed;
	private bool showingKill;
	/// <summary>
	/// Stacked "+1 kill" lines drawn at the left of the screen.
	/// </summary>
	private string killWords;

    private void OnEnable()
    {
		// Uses the saved unlock array only when it holds more than three entries; otherwise the
		// inspector values are saved as the starting state.
		if (PlayerPrefsX.GetBoolArray("gunsThatCanBeUsed").Length > 3)
            gunsThatCanBeUsed = PlayerPrefsX.GetBoolArray("gunsThatCanBeUsed");
        else
            PlayerPrefsX.SetBoolArray("gunsThatCanBeUsed", gunsThatCanBeUsed);

		// The health bar's full width is a fixed fraction of the screen width, so the bar scales
		// with resolution.
		maxHealthBarLength = Screen.width/4.007843f;
		health = maxHealth;
		healthBarLength = maxHealthBarLength;
		AdjustLengthHP();


		injuryOpac = 0;
		

		analogueSize = Screen.height/5;
		miniAnalogueSize = analogueSize * 0.75f;

		

		// Example at 1920x1080: melee is 192 px square at x 1689.6, y 864; attack sits 230.4 px
		// above it, grenade 230.4 px to its left, and zoom 230.4 px left of grenade.
		meleeRect = new Rect(Screen.width - (Screen.width/10 *1.2f), Screen.height-Screen.width/10-Screen.width/80, Screen.width/10, Screen.width/10);
		attackRect = new Rect(meleeRect.x, meleeRect.y-meleeRect.height*1.2f, meleeRect.width, meleeRect.height);
		grenadeRect = new Rect(meleeRect.x-(meleeRect.height*1.2f), meleeRect.y, meleeRect.width, meleeRect.height);
		zoomRect = new Rect(grenadeRect.x-(attackRect.width*1.2f), grenadeRect.y, attackRect.width, attackRect.height);

		// Overwrites moveSpeed on each enable, so the inspector value only matters in the "Mission
		// 1" scene, where it is divided by 3.
		if(SceneManager.GetActiveScene().name == "Mission 1")
			moveSpeed = moveSpeed/3;
		else
			moveSpeed = 5;
		Objective.kills = 0;

		// endPos is the rest position shifted back along the camera's forward by 0.002, which is
		// the recoil kick distance.
		startPos = spineToRotate.localPosition;
		endPos = spineToRotate.localPosition - (cam.forward*0.002f);


		// curGunName is static, so a gun picked before a scene reload is re-selected here; if it
		// is null, the inspector's currentGun stays.
		if(curGunName != null)
		{
			for(int i = 0; i < possibleGuns.Length; i++)
			{
				if(possibleGuns[i].name == curGunName)
				{
					currentGun = possibleGuns[i];
					possibleGuns[i].gameObject.SetActive(true);
				}
				else
					possibleGuns[i].gameObject.SetActive(false);
			}
		}

		// The off-hand model is matched to the current gun by GameObject name.
		for(int i = 0; i < otherHandGuns.Length; i++)
		{
			if(otherHandGuns[i].name == currentGun.name)
				otherHandGuns[i].SetActive(true);
			else
				otherHandGuns[i].SetActive(false);
		}

		// Fills the grid by index (row r, column c is gun 3r+c), which needs at least nine guns;
		// the fourth row gets only index 9, when it exists.
		for(int i = 0; i < weaponNames1.Length; i++)
		{
			weaponNames1[i] = possibleGuns[i].name;
			weaponNames2[i] = possibleGuns[i+3].name;
			weaponNames3[i] = possibleGuns[i+6].name;
			if(i+9 <= possibleGuns.Length-1)
				weaponNames4[i] = possibleGuns[i+9].name;
		}
		weapBois.Add(weaponNames1);
		weapBois.Add(weaponNames2);
		weapBois.Add(weaponNames3);
		weapBois.Add(weaponNames4);
    }

	public void ShowKills()
	{
		// Each kill restarts the one-second timer, so the stacked lines clear one second after the
		// last kill.
		CancelInvoke("EndKills");
		showingKill = true;
		killWords += "+1 kill\n";
		Invoke("EndKills", 1f);
	}

	void EndKills()
	{
		showingKill = false;
		killWords = "";
	}

	private void Awake() 
	{
		// Sizes the weapon styles from the screen height once, before the first GUI pass.
		for(int i = 0; i < weaponSkin.customStyles.Length; i++)
		{
			weaponSkin.customStyles[i].alignment = TextAnchor.LowerRight;
			weaponSkin.customStyles[i].fontSize = Screen.height/24;
			weaponSkin.customStyles[i].fontStyle = FontStyle.Bold;
			weaponSkin.customStyles[i].normal.textColor = Color.white;
		}
	}

	private void OnGUI()
	{
		GUI.skin = skin;
		
		skin.label.alignment = TextAnchor.MiddleLeft;
		// The label is drawn with MiddleLeft alignment, then alignment is restored to MiddleCenter
		// for the rest of the HUD.
		GUI.Label(new Rect(0, Screen.height/4, Screen.width/4, Screen.height/2), killWords);
		skin.label.alignment = TextAnchor.MiddleCenter;
		if(!dead) //Health
		{
			// healthCol from AdjustLengthHP tints the icon and the filled bar; the full-width back
			// is drawn white behind it.
			GUI.color = healthCol;
			GUI.Box(new Rect((Screen.height/6)*1.1f, 0, Screen.height/8, Screen.height/8), "", "HealthIcon");
			GUI.Box(new Rect(((Screen.height/6) *1.1f) + Screen.height/8 * 1.25f, Screen.height/8/4, healthBarLength, Screen.height/16), "", "HealthBar");
			GUI.color = Color.white;
			GUI.Box(new Rect(((Screen.height/6)*1.1f) + Screen.height/8 * 1.25f, Screen.height/8/4, maxHealthBarLength, Screen.height/16), "", "HealthBack");

			GUI.Box(new Rect(Screen.width/2 - (Screen.height/30), Screen.height/2 - (Screen.height/30), Screen.height/15, Screen.height/15), "", "Crosshair");

			GUI.skin = weaponSkin;

			if(!changingWeapons)
			{
				// Three buttons open the weapon menu, and the menu closes only in ChangeWeapon;
				// turning off the flame first stops a running flamethrower from continuing behind
				// it.
				if (GUI.Button(new Rect(Screen.width - (Screen.width/10) - Screen.width/48, (Screen.width/5/4.855f), Screen.width/24, (Screen.width/24/1.375f)), "", "Down") && Time.timeScale != 0) //Chane Weapons
				{
					SetFlame(false);
					changingWeapons = true;
				}
				if(GUI.Button(new Rect(Screen.width - Screen.width/5, 0, Screen.width/5, Screen.width/5/4.855f), currentGun.currentAmmoInMag +" / ∞", currentGun.name) && Time.timeScale != 0)
				{
					SetFlame(false);
					changingWeapons = true;
				}

				if(GUI.Button(new Rect((Screen.width - Screen.width/5) - ((Screen.width/5/4.855f)*4), 0, (Screen.width/5/4.855f)*4, Screen.width/5/4.855f), "", "Shop"))
				{
					SetFlame(false);
					changingWeapons = true;
				}
			}
			else
			{
				if(changingWeapons)
				{
					// Pauses game time while the menu is open.
					Time.timeScale = 0;
					GUILayout.BeginArea(new Rect(0, Screen.height/5, Screen.width, Screen.height));
					for(int i = 0; i < weapBois.Count; i++)
					{
						GUILayout.BeginHorizontal();

						for(int j = 0; j < weapBois[i].Length; j++)
						{
							// Row i, column j maps to gun index 3i+j, so this checks that gun's
							// unlock flag.
							if((i == 0 && gunsThatCanBeUsed[j]) || (i == 1 && gunsThatCanBeUsed[j+3]) || (i == 2 && gunsThatCanBeUsed[j+6]) || (i == 3 && gunsThatCanBeUsed[j+9]))
							{
								if(!showingWeapon)
								{
									if(GUILayout.Button("", weapBois[i][j], GUILayout.Width(Screen.width/3), GUILayout.Height(Screen.width/3/4.855f)))
									{
										if(i == 0 && gunsThatCanBeUsed[j])
											ChangeWeapon(j);
										else if(i == 1 && gunsThatCanBeUsed[j+3])
											ChangeWeapon(j+3);
										else if(i == 2 && gunsThatCanBeUsed[j+6])
											ChangeWeapon(j+6);
										else if(i == 3 && gunsThatCanBeUsed[j+9])
											ChangeWeapon(j+9);
									}
								}
								else
									GUILayout.Label("", weapBois[i][j], GUILayout.Width(Screen.width/3), GUILayout.Height(Screen.width/3/4.855f));
							}
							else
								GUILayout.Label("", weapBois[i][j], GUILayout.Width(Screen.width/3), GUILayout.Height(Screen.width/3/4.855f));

							// Finds the grid entry's gun by name; if no name matches, gunIndex
							// stays 0.
							int gunIndex = 0;
							for(int k = 0; k < possibleGuns.Length; k++)
							{
								if(possibleGuns[k].name == weapBois[i][j])
									gunIndex = k;
							}

							if(!showingWeapon)
							{
								// A locked gun gets an overlay button on the cell just laid out;
								// pressing it records the gun and opens the confirm dialog below.
								if(!gunsThatCanBeUsed[gunIndex])
								{

									weaponSkin.box.fontSize = Screen.height/30;
									GUI.Box(GUILayoutUtility.GetLastRect(), "");
									weaponSkin.button.fontSize = Screen.height/25;
									if(GUI.Button(GUILayoutUtility.GetLastRect(), "WATCH AD TO UNLOCK"))
									{
										Debug.Log(gunIndex);
										curWeapNum = gunIndex;
										showingWeapon = true;
									}
								}
							}
						}

						GUILayout.EndHorizontal();

						// The dialog is drawn after each row while showingWeapon is set, on top of
						// the grid.
						if(showingWeapon)
						{
							GUI.depth = -1000;
							GUI.Box(new Rect(Screen.width/4, 0, Screen.width/2, Screen.height/2), "", "WeapBack");
							weaponSkin.label.fontSize = Screen.height/30;
							weaponSkin.label.alignment = TextAnchor.MiddleCenter;
							GUI.Label(new Rect((Screen.width/4)+15, 0, Screen.width/2.1f, Screen.height/2.1f), weaponInfo[curWeapNum] + "\n\n" + "Watch an ad to unlock this weapon?");
					
							if(GUI.Button(new Rect((Screen.width/4) - (Screen.width/8/4), Screen.height/2.5f, (Screen.width/8), (Screen.width/8/1.805f)), "", "No"))
								showingWeapon = false;
							if(GUI.Button(new Rect(Screen.width/4 + Screen.width/2 - Screen.width/8*0.75f, Screen.height/2.5f, Screen.width/8, Screen.width/8/1.805f), "", "Yes"))
							{
								// Hands the chosen gun index to the rewarded-ad component and
								// closes the dialog.
								FindObjectOfType<PlayRewardedAd>().ShowRewardedAd(curWeapNum);
								showingWeapon = false;
								Debug.Log(curWeapNum);
							}
						}
					}
					GUILayout.EndArea();
				}
			}

			GUI.skin = skin;

			// The overlay's alpha follows injuryOpac, and alpha is reset to 1 so later GUI draws
			// are not faded.
			if(injuryOpac > 0)
			{
				GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, injuryOpac);
				GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), injury);
				GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, 1);
			}

			// The stick is hidden while moveSpeed is 0, for example during the Bomb planting
			// sequence.
			if(moveSpeed > 0)
			{
				GUI.Box(new Rect(xMovePosTemp-(analogueSize/2), yMovePosTemp-(analogueSize/2), analogueSize, analogueSize), "", "AnalogueBG");
				GUI.Box(new Rect(xMovePos-(miniAnalogueSize/2), yMovePos-(miniAnalogueSize/2), miniAnalogueSize, miniAnalogueSize), "", "AnalogueStick");
			}
			if(showHit)
			{
				// Rotates the GUI matrix 45 degrees about the screen centre to draw the marker as
				// an X, then rotates back so later drawing is not tilted.
				GUIUtility.RotateAroundPivot(45, new Vector2(Screen.width/2, Screen.height/2));
				GUI.DrawTexture(new Rect((Screen.width/2)-(Screen.height/34), (Screen.height/2)-(Screen.height/34), Screen.height/17, Screen.height/17), hitMarker);
				GUIUtility.RotateAroundPivot(-45, new Vector2(Screen.width/2, Screen.height/2));
			}
			if(showKill)
			{
				GUIUtility.RotateAroundPivot(45, new Vector2(Screen.width/2, Screen.height/2));
				GUI.DrawTexture(new Rect((Screen.width/2)-(Screen.height/34), (Screen.height/2)-(Screen.height/34), Screen.height/17, Screen.height/17), killMarker);
				GUIUtility.RotateAroundPivot(-45, new Vector2(Screen.width/2, Screen.height/2));
			}

			// Each press toggles zoom: field of view 15 for guns named with "springfield", 30 for
			// the rest, and 45 when zooming out.
			if(GUI.Button(zoomRect, "", "Zoom") && !changingWeapons) //Zoom
			{
				zoomed = !zoomed;

				if(zoomed)
				{
					if(currentGun.name.Contains("springfield"))
						cam.GetComponentInChildren<Camera>().fieldOfView = 15;
					else
						cam.GetComponentInChildren<Camera>().fieldOfView = 30;
				}
				else if(!zoomed)
					cam.GetComponentInChildren<Camera>().fieldOfView = 45;
			}
			if(GUI.Button(attackRect, "", "Fire") && !changingWeapons) //Shoot
			{
				// Guns named with "fire" toggle the flame on and off; any other gun fires one shot
				// per press.
				if(currentGun.name.Contains("fire"))
					SetFlame(!flaming);
				else
					Shoot();
			}
			if(GUI.Button(meleeRect, "", "Crouch") && !changingWeapons) //Crouch
			{
				// Crouching halves the height change either way: speed drops to 2.5 and the camera
				// moves down 0.4 units, and standing reverses both.
				anim.SetBool("Crouched", !anim.GetBool("Crouched"));
				if(anim.GetBool("Crouched"))
				{
					moveSpeed = 2.5f;
					cam.position += Vector3.down/2.5f;
				}
				else
				{
					moveSpeed = 5;
					cam.position += Vector3.up/2.5f;
				}
			}
			GUI.Button(grenadeRect, "", "Grenade"); //Grenade
			// While the weapon menu is open, touch firing and grenade input are skipped.
			if(changingWeapons && !dead)
				return;
			foreach (Touch touch in Input.touches)
			{
				if (touch.phase == TouchPhase.Began)
				{
					// GUI rects measure y from the top and touch positions from the bottom, so the
					// rect is flipped: y becomes Screen.height - y - height.
					if(new Rect(attackRect.x, Screen.height-attackRect.y-attackRect.height, attackRect.width, attackRect.height).Contains(touch.position))
					{
						// The IsInvoking check keeps repeated presses from stacking extra fire
						// loops; shots repeat at the gun's secondsBetweenShots after a 0.1 s
						// delay.
						if(!IsInvoking("Shoot"))
							InvokeRepeating("Shoot", 0.1f, currentGun.secondsBetweenShots);
						SetFlame(true);
					}
				}
				
				if (touch.phase == TouchPhase.Began)
				{
					if(new Rect(grenadeRect.x, Screen.height-grenadeRect.y-grenadeRect.height, grenadeRect.width, grenadeRect.height).Contains(touch.position))
					{
						Debug.Log("Throw");
						// grenadeCD blocks further throws until ResetGrenade clears it, which
						// ThrowGrenade schedules 2 s after spawning a grenade.
						if(!grenadeCD)
						{
							grenadeCD = true;
							anim.SetBool("ThrowGrenade", true);
							Invoke("ThrowingNade", 0.1f);
							Invoke("NotThrowingGrenade", 3.5f);
						}
					}
				}

				if(touch.phase == TouchPhase.Ended)
				{
					// Any touch ending on the right half stops the fire loop and the flame, even
					// if it did not start there.
					if(new Rect(Screen.width/2, 0, Screen.width/2, Screen.height).Contains(touch.position))
					{
						CancelInvoke("Shoot");
						SetFlame(false);
					}
				}
			}
		}
		else if(dead) //Dead
		{
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), injury);
			GUI.DrawTexture(new Rect(Screen.width/4, Screen.height/4, Screen.width/2, Screen.width/2/8.096f), deathTex);

			skin.label.fontSize = Screen.height/16;
			GUI.Label(new Rect(Screen.width/4, Screen.height/2, Screen.width/2, Screen.height/4), "Tap the screen to restart!");

			// The loading flag keeps repeated taps from counting extra deaths or starting the
			// reload twice; the current scene is reloaded.
			if(Input.GetMouseButtonDown(0) && !GetComponentInChildren<FadeGUI>().loading)
			{
				Objective.deaths++;
				FindObjectOfType<PlayRewardedAd>().ShowAd();
				GetComponentInChildren<FadeGUI>().StartLoading(SceneManager.GetActiveScene().name);
			}

			skin.box.fontSize = Screen.height/15;
		}
	}

	void ThrowingNade()
	{
		anim.SetBool("ThrowingGrenade", true);
	}

	void NotThrowingGrenade()
	{
		anim.SetBool("ThrowingGrenade", false);
	}

	void PutDownGun()
	{
		anim.SetBool("Fire", false);
	}

	void ReloadLevel()
	{
		if(!GetComponent<FadeGUI>().loading)
			GetComponent<FadeGUI>().StartLoading("Test");
	}

	void ChangeWeapon(int weap)
	{
		// Refills the outgoing gun before switching away from it.
		Reload();

		foreach(Gun selectable in possibleGuns)
			{ selectable.gameObject.SetActive(false); }
		
		possibleGuns[weap].gameObject.SetActive(true);
		currentGun = possibleGuns[weap];
		// Stored statically so OnEnable restores this gun after a scene reload.
		curGunName = currentGun.name;

		for(int i = 0; i < otherHandGuns.Length; i++)
		{
			if(otherHandGuns[i].name == currentGun.name)
				otherHandGuns[i].SetActive(true);
			else
				otherHandGuns[i].SetActive(false);
		}
		// Closes the menu; Time.timeScale is not restored here.
		changingWeapons = false;
	}

	void ThrowGrenade()
	{
		var cloneNade = Instantiate(grenade, grenadePoint.position, grenadePoint.rotation);
		// Puts the grenade on the player's layer, then pushes it forward with force 700 and adds a
		// spin of 16 about the player's right axis.
		cloneNade.gameObject.layer = gameObject.layer;
		cloneNade.AddForce(cloneNade.transform.forward * 700);
		cloneNade.AddTorque(transform.right*4f*4f);
		Invoke("ResetGrenade", 2);
	}

	void ResetGrenade()
	{
		grenadeCD = false;
	}

	void Play(int i)
	{
		GetComponent<AudioSource>().PlayOneShot(animClips[i]);
	}

	void ResetMelee()
	{
		anim.SetBool("Melee", false);
	}

	private void Update()
	{
		// Starts or stops the flame particles and their sound only on a change of state, so Play
		// is not restarted every frame.
		if(!dead && currentGun.name.Contains("fire"))
		{
			if(flaming)
			{
				if(!flameEffect.isPlaying)
				{
					flameEffect.Play();
					if(flameEffect.GetComponent<AudioSource>())
						flameEffect.GetComponent<AudioSource>().Play();
				}
			}
			else if(!flaming)
			{
				if(flameEffect.isPlaying)
				{
					flameEffect.Stop();
					if(flameEffect.GetComponent<AudioSource>())
						flameEffect.GetComponent<AudioSource>().Stop();
				}
			}
		}

		// Keyboard shortcuts: Space deals 4 damage and K adds a kill line.
		if(Input.GetKeyDown(KeyCode.Space))
			TakeDamage(4);

		if(Input.GetKeyDown(KeyCode.K))
			ShowKills();

		if(!dead)
		{
			for(int i = 0; i < Input.touchCount; i ++ )
			{
				//Look
				if(Input.touches[i].phase == TouchPhase.Began && Input.touches[i].position.x > Screen.width/2)
				{
					// The right half is for looking: the finger and the starting angles are saved
					// so drags are measured from where the touch began.
					lookFinger = Input.touches[i].fingerId;

					firstPointAim = Input.touches[i].position;
					xAngTemp = xAngle;
					yAngTemp = yAngle;
				}
				if(Input.touches[i].phase == TouchPhase.Moved && Input.touches[i].fingerId == lookFinger && Input.touches[i].position.x > Screen.width/2)
				{
					secondPointAim = Input.touches[i].position;
					// Example: at width 1920 with sensitivity 240, a 480 px drag turns
					// 480*240/1920 = 60 degrees; vertical drags use half the sensitivity over the
					// height.
					xAngle = xAngTemp + (secondPointAim.x - firstPointAim.x) * aimSensitivity/Screen.width;
					yAngle = yAngTemp - ((secondPointAim.y - firstPointAim.y) * (aimSensitivity/2))/Screen.height;
				}

				//Move
				if(Input.touches[i].phase == TouchPhase.Began && Input.touches[i].position.x < Screen.width/2)
				{
					// The left half is for moving: the stick centres where the finger lands, with
					// y flipped into GUI coordinates.
					moveFinger = Input.touches[i].fingerId;

					firstPointMove = Input.touches[i].position;

					xMovePosTemp = firstPointMove.x;
					yMovePosTemp = Screen.height - firstPointMove.y;

				}

				// A positive xMovePosTemp means a move touch is active, since the reset values are
				// negative.
				if(Input.touches[i].fingerId == moveFinger && xMovePosTemp > 0)
				{
					secondPointMove = Input.touches[i].position;

					xMovePos = xMovePosTemp + (secondPointMove.x - firstPointMove.x);
					yMovePos = yMovePosTemp - (secondPointMove.y - firstPointMove.y);

					// Keeps the knob within half the stick size of the centre on each axis, which
					// bounds the percents to -1..1.
					xMovePos = Mathf.Clamp(xMovePos, xMovePosTemp-(analogueSize/2), xMovePosTemp+(analogueSize/2));
					yMovePos = Mathf.Clamp(yMovePos, yMovePosTemp-(analogueSize/2), yMovePosTemp+(analogueSize/2));

					// Reduces to (knob - centre)/(analogueSize/2) for x and (centre -
					// knob)/(analogueSize/2) for y, so dragging up is forward. Example: size 216,
					// knob 54 px right gives 0.5, and sideSpeed is 0.5*5 = 2.5. With no offset,
					// the float division gives infinity and the result is 0.
					xMovPercent = 100/-((analogueSize/2)/(xMovePosTemp - xMovePos))/100;
					yMovePercent = 100/((analogueSize/2)/(yMovePosTemp - yMovePos))/100;

					// Offsets under 20% of the radius (21.6 px at size 216) are a dead zone.
					if(xMovPercent < -0.2f || xMovPercent > 0.2f)
						sideSpeed = xMovPercent * moveSpeed;
					else
						sideSpeed = 0;
					
					if(yMovePercent < -0.2f || yMovePercent > 0.2f)
						forwardSpeed = yMovePercent * moveSpeed;
					else
						forwardSpeed = 0;
				}
				if(Input.touches[i].phase == TouchPhase.Ended && Input.touches[i].fingerId == moveFinger)
				{
					forwardSpeed = 0;
					sideSpeed = 0;
					xMovePos = -500;
					yMovePos = -500;
					xMovePosTemp = -500;
					yMovePosTemp = -500;

					moveFinger = 20;
				}
				if(Input.touches[i].phase == TouchPhase.Ended && Input.touches[i].fingerId == lookFinger)
				{
					lookFinger = 20;
				}
			}


			if(GetComponent<CharacterController>())
			{
				// A constant downward speed is applied every frame to keep the controller pressed
				// to the ground.
				verticalVelocity = -8.4f;

				motion = transform.rotation * new Vector3(sideSpeed, verticalVelocity, forwardSpeed);
				// Only at the exact clamped corner, where both percents are ±1, is the motion
				// scaled to 0.7 so diagonals are not faster.
				motion *= (Mathf.Abs(xMovPercent) == 1 && Mathf.Abs(yMovePercent) == 1) ? 0.7f: 1;

				anim.SetFloat("Forward", forwardSpeed);
				anim.SetFloat("Side", sideSpeed);

				if(!dead)
					GetComponent<CharacterController>().Move(motion * Time.deltaTime);
			}

			//Apply rot
			if(transform.parent != null)
				transform.localRotation = Quaternion.Euler(0, xAngle, 0);
			else
				transform.rotation = Quaternion.Euler(0, xAngle, 0);

			// The clamped value is written back, so further drags past ±upDownRange do not build
			// up hidden pitch.
			yAngle = Mathf.Clamp(yAngle, -upDownRange, upDownRange);
			cam.localRotation = Quaternion.Euler(yAngle, 0, 0);

			// The spine copies the reference's world rotation each frame.
			spineToRotate.eulerAngles = spineReference.eulerAngles;
		}
	}

	void SetFlame(bool flame)
	{
		flaming = flame;
	}

	void AdjustLengthHP()
	{
		// Width and colour follow the health ratio: at full health green is 0.5 and red -0.2, at
		// half health green is 0 and red 0.3; blue is left at its default.
		healthBarLength = maxHealthBarLength * (health/maxHealth);
        healthCol.g = (health/ maxHealth) - 0.5f;
        healthCol.r = 0.8f - (health/ maxHealth);
        healthCol.a = 1;
	}

	public void Reload()
	{
		// Refills the current gun, then clears the PlayingReload flag 2 s later.
		currentGun.ReloadAmmo();
		anim.SetBool("Reload", false);
		Invoke("ResetPlayingReload", 2);
	}

	void ResetPlayingReload()
	{
		anim.SetBool("PlayingReload", false);
	}

	public void Shoot()
	{
		anim.SetBool("Fire", true);
		currentGun.Shoot();
		// Restarts the 2 s timer, so the Fire pose is dropped 2 s after the last shot.
		if(IsInvoking("PutDownGun"))
			CancelInvoke("PutDownGun");
		Invoke("PutDownGun", 2);
	}

	public void MakeNoise()
	{
		if(GetComponent<AudioSource>())
		{
			// A slight random pitch varies each shot played from the gun's clip.
			GetComponent<AudioSource>().pitch = Random.Range(0.95f, 1.05f);
			GetComponent<AudioSource>().PlayOneShot(currentGun.GetComponent<AudioSource>().clip);
		}
	}

	public override void TakeDamage(float dmg)
	{
		health -= dmg;
		// Only positive damage flashes the overlay; a negative value raises health with no flash.
		if(dmg > 0)
			StartCoroutine(Injury());

		// Health is floored at 0 and Die runs only once.
		if(health <= 0)
		{
			health = 0;
			if(!dead)
				Die();
		}
		AdjustLengthHP();
	}

	public IEnumerator Injury()
	{
		injuryOpac = 0;
		// Stops the previous fade-out so it cannot pull the new flash back down; the overlay rises
		// over 0.1 s, holds, then fades out over 0.8 s.
		if(injuryCo != null)
			StopCoroutine(injuryCo);
		StartCoroutine(ChangeInjuryOpac(1, 0.1f));
		yield return new WaitForSeconds(0.2f);
		injuryCo = StartCoroutine(ChangeInjuryOpac(0, 0.8f));
	}

	IEnumerator ChangeInjuryOpac(float goal, float speed)
	{
		float elapsedTime = 0;
		// Lerps from the current opacity, so a fade that was cut off continues smoothly; the exact
		// goal is set at the end.
		float startVal = injuryOpac;
		while(elapsedTime < speed)
		{
			injuryOpac = Mathf.Lerp(startVal, goal, elapsedTime/speed);
			elapsedTime += Time.deltaTime;
			yield return null;
		}
		injuryOpac = goal;
	}

	public override void Die()
	{
		if(!dead)
		{
			dead = true;
			anim.SetBool("Dead", true);
		}
	}

	void NotThrowing()
	{
		anim.SetBool("ThrowGrenade", false);
	}

	public void PlantBomb()
	{
		StartCoroutine(Bomb());
	}

	IEnumerator Bomb()
	{
		yield return new WaitForSeconds(0.1f);

		// Movement stays frozen for the 1 s plant animation and 3 s after it, then the speed is
		// restored to match the crouch state.
		moveSpeed = 0;

		anim.SetBool("Planting", true);
		moveSpeed = 0;
		yield return new WaitForSeconds(1f);
		moveSpeed = 0;
		anim.SetBool("Planting", false);
		yield return new WaitForSeconds(3);
		if(anim.GetBool("Crouched"))
			moveSpeed = 2.5f;
		else
			moveSpeed = 5;

	}

	public void ShowHitMarker()
	{
		// Each hit restarts the 0.2 s display timer.
		showHit = true;
		CancelInvoke("RemoveMarker");
		Invoke("RemoveMarker", 0.2f);
	}

	void RemoveMarker()
	{
		showHit = false;
	}

	public void ShowKillMarker()
	{
		showKill = true;
		CancelInvoke("RemoveKillMarker");
		Invoke("RemoveKillMarker", 0.2f);
	}

	void RemoveKillMarker()
	{
		showKill = false;
	}

	IEnumerator RecoilPos()
	{
		float elapsedTime = 0;
		// Kicks the spine to endPos over 0.05 s, then EndRecoil eases it back to startPos over
		// another 0.05 s.
		Vector3 currentPos = spineToRotate.localPosition;
		while(elapsedTime < 0.05f)
		{
			spineToRotate.localPosition = Vector3.Lerp(currentPos, endPos, (elapsedTime/0.05f));
			elapsedTime += Time.deltaTime;
			yield return null;
		}
		spineToRotate.localPosition = endPos;
		StartEndRecoil();
	}

    IEnumerator EndRecoil()
    {
		float elapsedTime = 0;
		while(elapsedTime < 0.05f)
		{
			spineToRotate.localPosition = Vector3.Lerp(endPos, startPos, (elapsedTime/0.05f));
			elapsedTime += Time.deltaTime;
			yield return null;
		}
		spineToRotate.localPosition = startPos;
    }

	public void StartRecoil()
	{
		StartCoroutine(RecoilPos());
		// Both bounds are 0.2, so the pitch always moves up by 0.2 degrees, while the yaw shifts
		// at random within ±0.2.
		yAngle -= Random.Range(0.2f, 0.2f);
		xAngle += Random.Range(-0.2f, 0.2f);
	}

	void StartEndRecoil()
	{
		StartCoroutine(EndRecoil());
	}
}
