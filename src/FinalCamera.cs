using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

/// <summary>
/// Final cutscene: glides the camera to one pose while typing lines, then shows an ad and loads the
/// main menu.
/// </summary>
public class FinalCamera : MonoBehaviour
{
  public Vector3 endPoint, endRotation;

  void OnEnable()
  {
    StartCoroutine(Fade.FadeScreen(0.9f, 4f));
	  co = StartCoroutine(Type());
    StartCoroutine(Animate(10f));
  }
  public GUISkin skin;
  public string[] writing = new string[] {"This is a temporary text right here just to show that this is doable."};
  public string typedWords;
  public string[] lastWord;
  public int currentLine;
  public int currentLetter;
  public float typeSpeed = 0.1f;
  bool playingSound;
  Coroutine co;

  void OnGUI()
  {
    GUI.skin = skin;
    GUI.depth = -100;
    GUI.Label(new Rect(Screen.width / 4, Screen.height / 4, Screen.width / 2, Screen.height / 2), typedWords);
    // Runs once: turns every other audio source down to 0.1 before playing this object's own clip.
    if(!playingSound)
    {
      foreach(AudioSource audSrc in FindObjectsOfType<AudioSource>())
      {
        if(audSrc != GetComponent<AudioSource>())
        {
          audSrc.volume = 0.1f;
        }
      }
      GetComponent<AudioSource>().Play();
      playingSound = true;
    }
  }

  IEnumerator Type()
  {
    while(true)
    {
      // To stop the IEnumerator from completing, we need to reach into the writings to see when we get to the end of a section.
      if(currentLine == writing.Length) // We find it equal since .Length counts to 5 whereas the index shows us at 4, only happening when we've reached the end to our array.
      {
        yield return null; // Keeps the Coroutine processing for the rest of the game since this needs to be at the end, while still also stopping the rest of the code from repeating.
        continue;
      }
      if(currentLetter < writing[currentLine].Length)
      {
        typedWords += writing[currentLine][currentLetter];
        currentLetter++;
      }
      else if(currentLetter == writing[currentLine].Length && writing.Length > currentLine + 1)
      {
        // When we get to the last letter, add to the line and reset letters.
        typedWords += "\n";
        currentLine++;
        currentLetter = 0;
      }
      yield return new WaitForSecondsRealtime(typeSpeed);
      // lastWord needs an entry for every line index reached, or this throws.
      if(typedWords.EndsWith(lastWord[currentLine]))
      {
        // This has to be reduced since we want to add to the next line. Plus, we want to break the loop and start the next.
        yield return new WaitForSeconds(2);
        // After line 2 the text is kept and not cleared, so the next line follows it on screen.
        if(currentLine != 2)
        {
          typedWords = "";
          currentLetter = 0;
        }
        // Moves past the finished line before restarting; StartNext treats a count of 3 as the
        // end.
        currentLine++;
        Invoke("StartNext", 0.1f);
        // The wait above runs on scaled time, unlike the per-letter realtime wait, so it stalls
        // while the game is paused.
        StopCoroutine(co);
      }
    }
  }

  void StartNext()
  {
    // After the third section no more typing starts; the menu loads six seconds later.
    if(currentLine == 3)
    {
      Invoke("LoadMainMenu", 6);
      return;
    }
    co = StartCoroutine(Type());
  }

  IEnumerator Animate(float speed)
  {
    float elapsedTime = 0f;
    Vector3 startPos = transform.position, startRot = transform.eulerAngles, endPos = endPoint, endRot = endRotation;
    while(elapsedTime < speed)
    {
      transform.position = Vector3.Lerp(startPos, endPos, elapsedTime / speed);
      transform.eulerAngles = Vector3.Lerp(startRot, endRot, elapsedTime / speed);
      elapsedTime += Time.deltaTime;
      yield return null;
    }
    transform.position = endPos;
    transform.eulerAngles = endRot;
  }
  
  void LoadMainMenu()
  {
    // The ad is requested first, and loading starts one second after.
    FindObjectOfType<PlayRewardedAd>().ShowAd();
    Invoke("StartLoad", 1f);
  }
  void StartLoad()
  {
    FindObjectOfType<FadeGUI>().StartLoading("Main Menu");
  }
}
