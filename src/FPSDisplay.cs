/*
 * Shows the frame time in milliseconds and the frames per second near the top left, using a
 * running average of frame durations.
 */
using UnityEngine;

public class FPSDisplay : MonoBehaviour
{
  float deltaTime = 0.0f;

  void Update()
  {
    // Each frame moves the average 10% toward the latest frame time, which smooths out spikes.
    deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
  }

  void OnGUI()
  {
    int w = Screen.width, h = Screen.height;

    GUIStyle style = new GUIStyle();

    Rect rect = new Rect((Screen.width / 8), 0, w, h * 2 / 100);
    style.alignment = TextAnchor.UpperLeft;
    style.fontSize = h * 4 / 100;
    style.normal.textColor = new Color(255f, 255f, 255f, 1f);
    float msec = deltaTime * 1000.0f;
    float fps = 1.0f / deltaTime;
    string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
    GUI.Label(rect, text, style);
  }
}
