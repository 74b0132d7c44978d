/*
 * Runs a timed survival wave. Every half second it spawns a random enemy at a random spawn point
 * while fewer than enemyLimit objects tagged Enemy exist, and it shows a countdown outside scenes
 * whose name contains "5". When survivalTime passes, it enables nextObjective, handing over the
 * surviving enemies as its kill list in other scenes, and destroys itself.
 */
using UnityEngine;
using System.Collections;

public class Spawner : MonoBehaviour
{
  public int enemyLimit = 20;
  public float survivalTime = 60;
  public GameObject[] enemiesToSpawn;
  public float enemyAttackRange = 30;
  public Transform[] spawnPoints;
  public Objective nextObjective;
  float timeGone;
  GUIStyle guiStyle = new GUIStyle();

  void OnEnable()
  {
    StartCoroutine(SpawnEnemy());
  }

  IEnumerator SpawnEnemy()
  {
    if(GameObject.FindGameObjectsWithTag("Enemy").Length < enemyLimit)
    {
      int rand = Random.Range(0, spawnPoints.Length);
      GameObject objEnemy = Instantiate(enemiesToSpawn[Random.Range(0, enemiesToSpawn.Length)], spawnPoints[rand].position, spawnPoints[rand].rotation);
      // Spawned enemies start in combat, and both their vision and attack reach out to
      // enemyAttackRange.
      objEnemy.GetComponent<AI>().inCombat = true;
      objEnemy.GetComponent<AI>().visionRange = enemyAttackRange;
      objEnemy.GetComponent<AI>().attackRange = enemyAttackRange;
    }
    yield return new WaitForSeconds(0.5f);
    // Restarting itself keeps spawning for as long as the spawner exists, and the chain ends when
    // Destroy removes this object.
    StartCoroutine(SpawnEnemy());
  }

  void Update()
  {
    timeGone += Time.deltaTime;
  }

  void OnGUI()
  {
    if(timeGone >= survivalTime)
    {
      if(!UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.Contains("5"))
      {
        nextObjective.thingsToKill = GameObject.FindGameObjectsWithTag("Enemy");
      }
      nextObjective.gameObject.SetActive(true);
      Destroy(gameObject);
    }
    
    // Play Area:
    if(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.Contains("5"))
    {
      return;
    }
    guiStyle.fontSize = Screen.height / 24;
    guiStyle.alignment = TextAnchor.MiddleCenter;
    guiStyle.normal.textColor = Color.white;
    guiStyle.fontStyle = FontStyle.Bold;

    // Survive:
    GUI.Label(new Rect(Screen.width / 2.9f, 0, Screen.width/3, Screen.height/10), "Survive: " + Mathf.Round(survivalTime - timeGone), guiStyle);
  }
}
