/*
 * Pack animal that follows its AI leader at a quarter of the leader's speed. Once the leader
 * enters combat, it switches for good to wandering between random nearby points at runSpeed.
 */
using UnityEngine;
using UnityEngine.AI;

public class Donkey : Entity
{
    NavMeshAgent agent;
    Animator anim;
    public AI personToFollow;
    public float walkSpeed = 1;
    public float runSpeed = 3;
    public bool inCombat;

    // Start is called before the first frame update
    void Start()
    {
        // Overrides any inspector value of walkSpeed so the pace matches the leader's
        // quarter-speed march.
        walkSpeed = personToFollow.moveSpeed / 4;
        agent = GetComponent<NavMeshAgent>();
        agent.speed = walkSpeed;
        anim = GetComponent<Animator>();
    }

    // Update is called once per frame
    void Update()
    {
        if (!inCombat)
        {
            agent.SetDestination(personToFollow.transform.position);
            if (personToFollow.inCombat)
            {
                inCombat = true;
            }
        }
        else
        {
            agent.stoppingDistance = 0;
            if (agent.remainingDistance < 0.5f)
            {
                // Two separate insideUnitCircle draws give each axis ±10 independently, so a leg
                // can reach about 14 units diagonally.
                agent.SetDestination(transform.position + new Vector3(Random.insideUnitCircle.x * 10, 0, Random.insideUnitCircle.y * 10));
                agent.speed = runSpeed;
            }
        }

        anim.SetFloat("MoveSpeed", agent.velocity.magnitude);
    }
}
