/*
 * Marks a cover area. Units entering its trigger are added to their availableCover list and
 * removed on leaving, and coverToTake picks one of its positions for a unit.
 */
using System.Collections.Generic;
using UnityEngine;

public class Cover : MonoBehaviour
{

    public Transform[] coverPositions;
    public bool[] coverTaken;

    public LayerMask mask;


    private void OnTriggerEnter(Collider other)
    {
        if (other.GetComponent<AI>())
        {
            // Each enter adds one reference, so repeated enters add duplicates and each exit
            // removes only one of them.
            other.GetComponent<AI>().availableCover.Add(GetComponent<Cover>());
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.GetComponent<AI>())
        {
            other.GetComponent<AI>().availableCover.Remove(GetComponent<Cover>());
        }
    }

    public Vector3 coverToTake(Transform hideFrom, AI aiTo)
    {
        // Falls back to the unit's position. Otherwise the last free slot whose ray first hits
        // hideFrom's root wins, so coverTaken must be at least as long as coverPositions.
        Vector3 coverPos = aiTo.transform.position;
        //find a free cover position with a line of sight to hideFrom 
        for (int i = 0; i < coverPositions.Length; i++)
        {
            if (!coverTaken[i])
            {
                Debug.DrawRay(coverPositions[i].position, (hideFrom.position - coverPositions[i].position) * 200, Color.red);
                RaycastHit hit;
                if (Physics.Raycast(coverPositions[i].position, (hideFrom.position - coverPositions[i].position), out hit, 200, mask))
                {

                    if (hit.transform.root == hideFrom)
                    {
                        coverPos = coverPositions[i].position;
                    }

                }
            }
        }
        return coverPos;
    }
}
