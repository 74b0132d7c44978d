/*
 * Moves the boats one at a time along z from startZPos to endZPos, taking 30 seconds each, and
 * swaps each boat's crew objects as it leaves and arrives. Start must fill allyBois before the
 * first move, because boat index btm also picks crew group btm.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BoatController : MonoBehaviour
{
  // Use this for initialization
  void Start()
  {
    allyBois.Add(firstBoatBois);
    allyBois.Add(secondBoatBois);
    allyBois.Add(thirdBoatBois);
    allyBois.Add(fourthBoatBois);
    StartCoroutine(MoveBoats(0));
  }

  public List<GameObject[]> allyBois = new List<GameObject[]>();
  public GameObject[] firstBoatBois, secondBoatBois, thirdBoatBois, fourthBoatBois;
  public Transform[] boatsToMove;
  public float startZPos, endZPos;

  IEnumerator MoveBoats(int btm)
  {
    float elapsedTime = 0f;
    // Each crew array needs at least six entries: 0 and 1 are hidden on departure, 2 and 3 are
    // shown in transit, and 4 and 5 are shown on arrival.
    allyBois[btm][0].SetActive(false);
    allyBois[btm][1].SetActive(false);
    allyBois[btm][2].SetActive(true);
    allyBois[btm][3].SetActive(true);
    while(elapsedTime < 30f)
    {
      boatsToMove[btm].position = new Vector3(boatsToMove[btm].position.x, boatsToMove[btm].position.y, Mathf.Lerp(startZPos, endZPos, elapsedTime/30f));
      elapsedTime += Time.deltaTime;
      yield return null;
    }
    boatsToMove[btm].position = new Vector3(boatsToMove[btm].position.x, boatsToMove[btm].position.y, endZPos);
    allyBois[btm][2].SetActive(false);
    allyBois[btm][3].SetActive(false);
    allyBois[btm][4].SetActive(true);
    allyBois[btm][5].SetActive(true);
    if(btm +1 < boatsToMove.Length)
    {
      StartCoroutine(MoveBoats(btm+1));
    }
  }
}
