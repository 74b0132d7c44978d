/*
 * Destroys any object with an AI component that enters this trigger.
 */
using UnityEngine;

public class OtherDestroyer : MonoBehaviour {

    void OnTriggerEnter (Collider other)
    {
        if(other.GetComponent<AI>())
        {
            Destroy(other.gameObject);
        }
	}
}
