/*
 * Plays an ending sequence in which the camera glides between waypoints while a text passage types
 * out letter by letter over a fade drawn in OnGUI. Animate moves the camera to points[motion]. If
 * that is not the last point, ChangeToNext advances to the next passage, cuts the camera to the
 * following waypoint and starts a new glide and typing run. Reaching the last point fades out and
 * loads the main menu.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class EndOfGame : MonoBehaviour
{
  void OnEnable()
  {
    StartCoroutine(Fade.FadeScreen(0.5f, 1f));
	  co = StartCoroutine(Type());
    StartCoroutine(Animate(5f));
  }
  public Vector3[] points, rotations;
  public int motion; // This will be the counter for what point of the motions the camera is.

  public GUISkin skin;
  public string[] writing;
  public int currentWriting;
  
  
  public string typedWords;
  public string[] lastWord;
  public int currentLetter;
  public float typeSpeed = 0.1f;
  public AudioClip[] soundObjs;
  Coroutine co;

  void OnGUI()
  {
    GUI.skin = skin;
    GUI.depth = 0;

    GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, Fade.alphaVal);
    GUI.Box(new Rect(0f, 0f, Screen.width, Screen.height), "", "Black");
    skin.label.fontSize = Screen.height/20;
    GUI.Label(new Rect(Screen.width/4, Screen.height/4, Screen.width/2, Screen.height/2), typedWords);
    GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, 1);
  }

  IEnumerator Type()
  {
    while(true)
    {
      if(currentLetter < writing[currentWriting].Length)
      {
        typedWords += writing[currentWriting][currentLetter];
        currentLetter++;
      }
      yield return new WaitForSecondsRealtime(typeSpeed);
      // Typing stops once the text ends with this passage's lastWord entry. It stops through the
      // handle in co, which each new typing run replaces.
      if(typedWords.EndsWith(lastWord[currentWriting]))
      {
        StopCoroutine(co);
      }
    }
  }

  IEnumerator ChangeToNext(int i)
  {
    StartCoroutine(Fade.FadeScreen(1f, 0.5f));
    typedWords = null;
    currentLetter = 0;
    currentWriting++;
    yield return new WaitForSeconds(0.5f);
    // motion rises twice, so the camera cuts to an odd point and then glides to the next one. For
    // example, after reaching point 0 it jumps to point 1 and moves to point 2.
    motion++;
    transform.position = points[motion];
    transform.eulerAngles = rotations[motion];
    motion++;
    StartCoroutine(Fade.FadeScreen(0.5f, 0.5f));
    StartCoroutine(Animate(12f));
    co = StartCoroutine(Type());
  }

  IEnumerator Animate(float speed)
  {
    float elapsedTime = 0f;
    Vector3 startPos = transform.position, startRot = transform.eulerAngles, endPos = points[motion], endRot = rotations[motion];
    while(elapsedTime < speed)
    {
      transform.position = Vector3.Lerp(startPos, endPos, elapsedTime / speed);
      transform.eulerAngles = Vector3.Lerp(startRot, endRot, elapsedTime / speed);
      elapsedTime += Time.deltaTime;
      yield return null;
    }
    transform.position = endPos;
    transform.eulerAngles = endRot;
    // The end is detected by comparing positions, so the last waypoint must differ from every
    // earlier stop.
    if(transform.position == points[points.Length - 1])
    {
      StartCoroutine(Fade.FadeScreen(1f, 0.5f));
      yield return new WaitForSeconds(0.5f);
      SceneManager.LoadScene("Main Menu");
    }
    else
    {
      StartCoroutine(ChangeToNext(0));
    }
  }
}
