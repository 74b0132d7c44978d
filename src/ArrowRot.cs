/*
 * Turns this object about the vertical axis every frame so that its forward points away from the
 * player, rotating at up to 360 degrees per second.
 */
using UnityEngine;

public class ArrowRot : MonoBehaviour
{
  Transform playerTran;
  void Start()
  {
    playerTran = FindObjectOfType<PlayerController>().transform;
  }

  // Update is called once per frame
  void Update()
  {
    Quaternion lookRot = Quaternion.LookRotation(playerTran.position - transform.position);
    transform.eulerAngles = Vector3.up * Mathf.MoveTowardsAngle(transform.eulerAngles.y, lookRot.eulerAngles.y + 180, 360 * Time.deltaTime);
  }
}
