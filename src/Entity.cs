/*
 * Tracks health for a destroyable object. TakeDamage clamps health to the range 0 to maxHealth and
 * calls Die at zero, which counts player kills, spawns deathPrefab and destroys the object.
 */
using UnityEngine;

public class Entity : MonoBehaviour
{
  public float health, maxHealth = 10;
  public GameObject deathPrefab;
  public bool dead, playerKill; // The second is for boss-specific stuff in the Objective Class.

  void Awake()
  {
    health = maxHealth;
  }

  public virtual void TakeDamage(float dmg)
  {
    health -= dmg;
    health = Mathf.Clamp(health, 0, maxHealth);
    if(health <= 0)
    {
      health = 0;
      // The dead flag stops repeat Die calls from hits that land before Destroy takes effect at
      // the end of the frame.
      if(!dead)
      {
        Die();
      }
    }
  }

  public virtual void Die()
  {
    dead = true;
    if(dead)
    {
      if(playerKill)
      {
        Objective.kills++;
      }
      if(deathPrefab != null)
      {
        Instantiate(deathPrefab, transform.position, transform.rotation);
      }
      Destroy(gameObject);
    }
  }
}
