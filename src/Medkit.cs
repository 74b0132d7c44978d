/*
 * Fully heals a player who enters this trigger, plays a pickup sound on the player's AudioSource
 * and then removes the medkit.
 */
using UnityEngine;

public class Medkit : MonoBehaviour
{
  public AudioClip medKitNoise;

  void OnTriggerEnter(Collider other)
  {
    if(other.GetComponent<PlayerController>())
    {
      other.GetComponent<PlayerController>().health = other.GetComponent<PlayerController>().maxHealth;
      other.GetComponent<PlayerController>().TakeDamage(0);
      other.GetComponent<PlayerController>().StartCoroutine(other.GetComponent<PlayerController>().Injury());
      other.GetComponent<AudioSource>().PlayOneShot(medKitNoise);
      Destroy(gameObject);
    }
  }
}
