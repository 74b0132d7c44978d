using UnityEngine;

public class Pause : MonoBehaviour
{
	private void Start()
	{
		// Integer division: at a 720-pixel height the thumb is 48 pixels wide.
		this.skin.horizontalSliderThumb.fixedWidth = (float)(Screen.height / 15);
		this.pC = base.GetComponent<PlayerController>();
	}

	private void Update()
	{
		if (this.paused)
		{
			// Update re-applies the time scale every frame from paused, so any timeScale set
			// elsewhere is overwritten while this component runs.
			Time.timeScale = 0f;
			return;
		}
		Time.timeScale = 1f;
	}

	private void OnGUI()
	{
		GUI.skin = this.skin;
		GUI.depth = -10;
		// The button is drawn and hit-tested every frame; the weapon-switch check only blocks the
		// pause, so a tap during a switch is consumed and dropped.
		if (GUI.Button(new Rect(0f, 0f, (float)(Screen.height / 6), (float)(Screen.height / 6)), "", "Pause") && !PlayerController.changingWeapons)
		{
			this.paused = true;
		}
		if (this.paused)
		{
			GUI.Box(new Rect(0f, 0f, (float)Screen.width / 1.5f, (float)Screen.height), "", "Smoke");
			if (!this.showOptions)
			{
				GUILayout.BeginArea(new Rect((float)(Screen.width / 40), (float)(Screen.height / 4), (float)(Screen.width / 2), (float)Screen.height / 1.5f));
				if (GUILayout.Button("", "Play", new GUILayoutOption[]
				{
					GUILayout.Width((float)(Screen.width / 3)),
					GUILayout.Height((float)(Screen.width / 3) / 5.379f)
				}))
				{
					this.paused = false;
					this.PlayNoise();
				}
				GUILayout.Space((float)(Screen.height / 15));
				if (GUILayout.Button("", "Options", new GUILayoutOption[]
				{
					GUILayout.Width((float)(Screen.width / 3)),
					GUILayout.Height((float)(Screen.width / 3) / 5.379f)
				}))
				{
					this.showOptions = true;
					this.PlayNoise();
				}
				GUILayout.Space((float)(Screen.height / 15));
				if (GUILayout.Button("", "Quit", new GUILayoutOption[]
				{
					GUILayout.Width((float)(Screen.width / 3)),
					GUILayout.Height((float)(Screen.width / 3) / 5.379f)
				}))
				{
					this.PlayNoise();
					this.paused = false;
					// Set here as well as via paused because Update will not run before the scene
					// load starts, and the next scene would otherwise begin frozen.
					Time.timeScale = 1f;
					Objective.deaths = 0;
					base.GetComponent<FadeGUI>().StartLoading("Main Menu");
				}
				GUILayout.EndArea();
			}
			if (this.showOptions)
			{
				GUILayout.BeginArea(new Rect((float)(Screen.width / 40), (float)(Screen.height / 4), (float)(Screen.width / 2), (float)Screen.height / 1.5f));
				// These spaces take up the height of the Play button and its gap, so the inert
				// Options button sits where it sat on the main page.
				GUILayout.Space((float)(Screen.width / 3) / 5.379f);
				GUILayout.Space((float)(Screen.height / 15));
				GUILayout.Button("", "Options", new GUILayoutOption[]
				{
					GUILayout.Width((float)(Screen.width / 3)),
					GUILayout.Height((float)(Screen.width / 3) / 5.379f)
				});
				GUILayout.EndArea();
				GUILayout.BeginArea(new Rect((float)Screen.width / 2.5f, (float)(Screen.height / 4), (float)(Screen.width / 3), (float)Screen.height / 1.25f));
				GUILayout.Box("", "Detail", new GUILayoutOption[]
				{
					GUILayout.Width((float)(Screen.width / 5)),
					GUILayout.Height((float)(Screen.width / 5) / 3.375f)
				});
				GUILayout.BeginHorizontal(new GUILayoutOption[0]);
				// Quality level 2 is low, 1 is medium, 0 is high; the button for the current level
				// draws with its On style, the others with Off.
				if (QualitySettings.GetQualityLevel() != 2)
				{
					if (GUILayout.Button("", "LowOff", new GUILayoutOption[]
					{
						GUILayout.Width((float)(Screen.width / 9)),
						GUILayout.Height((float)(Screen.width / 9) / 1.605f)
					}))
					{
						this.PlayNoise();
						// The second argument applies expensive changes, such as anti-aliasing,
						// immediately.
						QualitySettings.SetQualityLevel(2, true);
					}
				}
				else if (GUILayout.Button("", "LowOn", new GUILayoutOption[]
				{
					GUILayout.Width((float)(Screen.width / 9)),
					GUILayout.Height((float)(Screen.width / 9) / 1.605f)
				}))
				{
					this.PlayNoise();
					QualitySettings.SetQualityLevel(2, true);
				}
				if (QualitySettings.GetQualityLevel() != 1)
				{
					if (GUILayout.Button("", "MedOff", new GUILayoutOption[]
					{
						GUILayout.Width((float)(Screen.width / 9)),
						GUILayout.Height((float)(Screen.width / 9) / 1.605f)
					}))
					{
						this.PlayNoise();
						QualitySettings.SetQualityLevel(1, true);
					}
				}
				else if (GUILayout.Button("", "MedOn", new GUILayoutOption[]
				{
					GUILayout.Width((float)(Screen.width / 9)),
					GUILayout.Height((float)(Screen.width / 9) / 1.605f)
				}))
				{
					this.PlayNoise();
					QualitySettings.SetQualityLevel(1, true);
				}
				if (QualitySettings.GetQualityLevel() != 0)
				{
					if (GUILayout.Button("", "HighOff", new GUILayoutOption[]
					{
						GUILayout.Width((float)(Screen.width / 9)),
						GUILayout.Height((float)(Screen.width / 9) / 1.605f)
					}))
					{
						this.PlayNoise();
						QualitySettings.SetQualityLevel(0, true);
					}
				}
				else if (GUILayout.Button("", "HighOn", new GUILayoutOption[]
				{
					GUILayout.Width((float)(Screen.width / 9)),
					GUILayout.Height((float)(Screen.width / 9) / 1.605f)
				}))
				{
					this.PlayNoise();
					QualitySettings.SetQualityLevel(0, true);
				}
				GUILayout.EndHorizontal();
				GUILayout.EndArea();
				if (GUI.Button(new Rect((float)(Screen.width / 10 / 5), (float)Screen.height - (float)(Screen.width / 10) * 1.2f, (float)(Screen.width / 10), (float)(Screen.width / 10)), "", "Back"))
				{
					this.showOptions = false;
					this.PlayNoise();
				}
			}
		}
	}

	private void PlayNoise()
	{
		base.GetComponent<AudioSource>().volume = 1f;
		// Stop cuts off any click still playing so rapid taps do not stack.
		base.GetComponent<AudioSource>().Stop();
		base.GetComponent<AudioSource>().PlayOneShot(this.pressNoise);
	}

	public PlayerController pC;

	public bool paused;

	public GUISkin skin;

	private bool showOptions;

	public AudioClip pressNoise;
}
