/*
 * Draws an immediate-mode pause menu over gameplay and freezes game time while it is open. OnGUI
 * sets the paused flag from the corner button, which is ignored while
 * PlayerController.changingWeapons is true. Update turns that flag into Time.timeScale each frame.
 * When paused, the menu shows either the Play/Options/Quit column or, if showOptions is set, an
 * options page whose three buttons switch QualitySettings to level 2, 1 or 0.
 */
using UnityEngine;

public class Pause : MonoBehaviour
{
	private void Start()
	{
		// Integer division: at 1080 px high the thumb becomes 72 px wide.
		skin.horizontalSliderThumb.fixedWidth = Screen.height / 15;
		pC = GetComponent<PlayerController>();
	}

	private void Update()
	{
		// timeScale is rewritten every frame, so a change to paused takes effect on the next
		// Update.
		if (paused)
		{
			Time.timeScale = 0f;
			return;
		}
		Time.timeScale = 1f;
	}

	private void OnGUI()
	{
		GUI.skin = skin;
		GUI.depth = -10;
		if (GUI.Button(new Rect(0f, 0f, Screen.height / 6, Screen.height / 6), "", "Pause") && !PlayerController.changingWeapons)
		{
			paused = true;
		}
		if (paused)
		{
			GUI.Box(new Rect(0f, 0f, Screen.width / 1.5f, Screen.height), "", "Smoke");
			if (!showOptions)
			{
				GUILayout.BeginArea(new Rect(Screen.width / 40, Screen.height / 4, Screen.width / 2, Screen.height / 1.5f));
				// Height is width/5.379 to match the button art; on a 1920 px wide screen that
				// gives 640 by about 119.
				if (GUILayout.Button("", "Play", GUILayout.Width(Screen.width / 3), GUILayout.Height(Screen.width / 3 / 5.379f)))
				{
					paused = false;
					PlayNoise();
				}
				GUILayout.Space(Screen.height / 15);
				if (GUILayout.Button("", "Options", GUILayout.Width(Screen.width / 3), GUILayout.Height(Screen.width / 3 / 5.379f)))
				{
					showOptions = true;
					PlayNoise();
				}
				GUILayout.Space(Screen.height / 15);
				if (GUILayout.Button("", "Quit", GUILayout.Width(Screen.width / 3), GUILayout.Height(Screen.width / 3 / 5.379f)))
				{
					PlayNoise();
					paused = false;
					Time.timeScale = 1f;
					Objective.deaths = 0;
					GetComponent<FadeGUI>().StartLoading("Main Menu");
				}
				GUILayout.EndArea();
			}
			if (showOptions)
			{
				GUILayout.BeginArea(new Rect(Screen.width / 40, Screen.height / 4, Screen.width / 2, Screen.height / 1.5f));
				// These two spaces equal the Play button's height plus the gap, so the inert
				// Options button sits where the real one stood.
				GUILayout.Space(Screen.width / 3 / 5.379f);
				GUILayout.Space(Screen.height / 15);
				GUILayout.Button("", "Options", GUILayout.Width(Screen.width / 3), GUILayout.Height(Screen.width / 3 / 5.379f));
				GUILayout.EndArea();
				GUILayout.BeginArea(new Rect(Screen.width / 2.5f, Screen.height / 4, Screen.width / 3, Screen.height / 1.25f));
				GUILayout.Box("", "Detail", GUILayout.Width(Screen.width / 5), GUILayout.Height(Screen.width / 5 / 3.375f));
				GUILayout.BeginHorizontal();
				// Each level shows an On style if it is current and an Off style otherwise; either
				// one sets that level, and true also applies the expensive changes.
				if (QualitySettings.GetQualityLevel() != 2)
				{
					if (GUILayout.Button("", "LowOff", GUILayout.Width(Screen.width / 9), GUILayout.Height(Screen.width / 9 / 1.605f)))
					{
						PlayNoise();
						QualitySettings.SetQualityLevel(2, true);
					}
				}
				else if (GUILayout.Button("", "LowOn", GUILayout.Width(Screen.width / 9), GUILayout.Height(Screen.width / 9 / 1.605f)))
				{
					PlayNoise();
					QualitySettings.SetQualityLevel(2, true);
				}
				if (QualitySettings.GetQualityLevel() != 1)
				{
					if (GUILayout.Button("", "MedOff", GUILayout.Width(Screen.width / 9), GUILayout.Height(Screen.width / 9 / 1.605f)))
					{
						PlayNoise();
						QualitySettings.SetQualityLevel(1, true);
					}
				}
				else if (GUILayout.Button("", "MedOn", GUILayout.Width(Screen.width / 9), GUILayout.Height(Screen.width / 9 / 1.605f)))
				{
					PlayNoise();
					QualitySettings.SetQualityLevel(1, true);
				}
				if (QualitySettings.GetQualityLevel() != 0)
				{
					if (GUILayout.Button("", "HighOff", GUILayout.Width(Screen.width / 9), GUILayout.Height(Screen.width / 9 / 1.605f)))
					{
						PlayNoise();
						QualitySettings.SetQualityLevel(0, true);
					}
				}
				else if (GUILayout.Button("", "HighOn", GUILayout.Width(Screen.width / 9), GUILayout.Height(Screen.width / 9 / 1.605f)))
				{
					PlayNoise();
					QualitySettings.SetQualityLevel(0, true);
				}
				GUILayout.EndHorizontal();
				GUILayout.EndArea();
				// A square a tenth of the screen width, placed outside the layout areas; at
				// 1920x1080 it is 192 px, at x 38 and y about 850.
				if (GUI.Button(new Rect(Screen.width / 10 / 5, Screen.height - Screen.width / 10 * 1.2f, Screen.width / 10, Screen.width / 10), "", "Back"))
				{
					showOptions = false;
					PlayNoise();
				}
			}
		}
	}

	private void PlayNoise()
	{
		GetComponent<AudioSource>().volume = 1f;
		// Stopping first cuts off a still-playing click so rapid presses don't stack.
		GetComponent<AudioSource>().Stop();
		GetComponent<AudioSource>().PlayOneShot(pressNoise);
	}

	public PlayerController pC;

	public bool paused;

	public GUISkin skin;

	private bool showOptions;

	public AudioClip pressNoise;
}
