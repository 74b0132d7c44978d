/*
 * When an object with a PlayerController enters this trigger, it spawns the optional bomb prefab
 * here, calls the player's PlantBomb and ends the Objective on this object or a parent. It then
 * sends every Ally-tagged AI onward.
 */
using UnityEngine;

public class BombPlantObject : MonoBehaviour {

    public GameObject bombToSpawn;

    void OnTriggerEnter (Collider other)
    {
        if(other.GetComponent<PlayerController>())
        {
            if(bombToSpawn != null)
            {
                Instantiate(bombToSpawn, transform.position, transform.rotation);
            }
            other.GetComponent<PlayerController>().PlantBomb();
            GetComponentInParent<Objective>().EndObjective();

            foreach (GameObject go in GameObject.FindGameObjectsWithTag("Ally"))
            {
                if (go.GetComponent<AI>())
                {
                    go.GetComponent<AI>().hasReachedObjective = false;
                    go.GetComponent<AI>().canMove = true;
                    go.GetComponent<AI>().movingBridge = true;
                    go.GetComponent<AI>().Invoke("OverDaBridge", 10);
                    go.GetComponent<UnityEngine.AI.NavMeshAgent>().speed = 5;
                    // The destination is 70 units along world forward from this trigger, offset by
                    // whole numbers from -10 to 9 on x and z so the allies spread out.
                    go.GetComponent<UnityEngine.AI.NavMeshAgent>().SetDestination(transform.position + (Vector3.forward * 70) + new Vector3(Random.Range(-10, 10), 0, Random.Range(-10, 10)));
                }
            }
        }

    }
}
