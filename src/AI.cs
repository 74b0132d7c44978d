/*
 * Drives one soldier: it picks the nearest object carrying targetTag, checks line of sight with a
 * raycast, turns toward visible targets and shoots, and moves with a NavMeshAgent. Awake and Start
 * set up weapons and two repeating timers: FindAttackTarget every 0.3 s and CheckIfCanSee every
 * 0.6 s. The second timer calls CombatMovement, which steers through the canMove flag and a
 * delayed SetMove. Out of combat the unit marches toward the shared static nextObjective, which
 * Objective rewrites as missions advance. Update does per-frame aiming, firing, icon turning and
 * the dive pose, and after death it removes the agent, collider, timers and icon.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class AI : Entity
{
    [Header("Combat")]
    public string targetTag = "";    public float moveSpeed = 15;
    public float visionRange = 80;
    public float attackRange = 80;
    public float turnSpeed = 180;
    public bool canMove = true;
    [Header("Non Combat")]
    public static Transform nextObjective;

    public static Transform playerTran;
    public Transform icon;
    public Transform attackTarget;
    public bool canSeeTarget;
    public bool inCombat;
    public bool defenseMission;
    /// <summary>
    /// Only recorded for defense missions, where CombatMovement keeps the unit wandering within 5
    /// units of it.
    /// </summary>
    private Vector3 startPos;
    public LayerMask mask;
    private Quaternion targetRotation;


    [Header("Weapon")]
    public Gun[] possibleGuns;
    public Gun currentGun;
    public GameObject[] possibleOtherGuns;
    public GameObject otherGun;
    [Header("Spine Rotation")]
    public Transform spineRotatePoint;
    public Transform spineReference;
    public Transform spineToRotate;
    public float aimheight;
    [Header("Animations")]
    public Animator animator;
    private NavMeshAgent agent;
    public List<Cover> availableCover;
    [Header("Grenades")]
    public Transform grenadePoint;
    public Rigidbody grenade;
    [Header("Diving")]
    public Transform diveObject;
    public Vector3 diveStartPos;
    public bool diving;
    /// <summary>
    /// Set by Objective's trigger. While true, NonComMovement stops choosing new march points.
    /// </summary>
    public bool hasReachedObjective;

    public Vector3 spineStartPos;
    /// <summary>
    /// Recoil target for the spine, computed in Start.
    /// </summary>
    public Vector3 endPos;
    /// <summary>
    /// While true, CombatMovement and both NonComMovement methods return at once; OverDaBridge
    /// clears it.
    /// </summary>
    public bool movingBridge;

    void Awake()
    {
        // Needs a PlayerController in the scene and a child named Icon; if either is absent, these
        // lines throw.
        playerTran = FindObjectOfType<PlayerController>().transform;
        icon = transform.Find("Icon").transform;
        health = maxHealth;

        // GetComponentsInChildren also returns a Rigidbody on this object itself. Each body found
        // is made kinematic with its collider disabled, so every such Rigidbody needs a Collider
        // beside it.
        foreach (Rigidbody r in GetComponentsInChildren<Rigidbody>())
        {
            r.GetComponent<Collider>().enabled = false;
            r.isKinematic = true;
        }

        if (GetComponent<NavMeshAgent>())
        {
            agent = GetComponent<NavMeshAgent>();
        }
        if (defenseMission)
        {
            startPos = transform.position;
        }
        // agent is used here without a check, so the object must carry a NavMeshAgent.
        agent.speed = moveSpeed;
        // One random index picks both weapons, so possibleOtherGuns must be at least as long as
        // possibleGuns. With an empty possibleGuns, Range(0,0) returns 0 and the indexing throws.
        int rand = Random.Range(0, possibleGuns.Length);
        currentGun = possibleGuns[rand];
        currentGun.gameObject.SetActive(true);
        otherGun = possibleOtherGuns[rand];
        otherGun.SetActive(true);

    }
    void Start()
    {
        FindAttackTarget();

        // Targeting starts at once and visibility 0.1 s later. Each timer runs until CancelInvoke
        // in the dead branch of Update.
        InvokeRepeating("FindAttackTarget", 0, 0.3f);
        InvokeRepeating("CheckIfCanSee", 0.1f, 0.6f);
        currentGun.gameObject.SetActive(true);
        otherGun.SetActive(true);
        // Recoil endpoints: endPos is the spine's local position shifted 0.008 along the body's
        // world forward as it was at Start.
        spineStartPos = spineToRotate.localPosition;
        endPos = spineToRotate.localPosition + transform.forward * 0.008f;
        // Called only once here. It issues a march order only when the agent is within 0.5 of its
        // destination and nextObjective is set.
        NonComMovement();
    }

    // Update is called once per frame
    void Update()
    {
        // Both weapon models are switched back on in any frame where the main one is found
        // inactive.
        if (!currentGun.gameObject.activeInHierarchy)
        {
            currentGun.gameObject.SetActive(true);
            otherGun.SetActive(true);
        }

        // This branch keeps running on every frame after death. The agent is destroyed on the
        // first such frame, which is why the agent check above is needed.
        if (dead)
        {
            if (agent) {
                agent.isStopped = true;
            }

            StopAllCoroutines();
            CancelInvoke();
            Destroy(agent);
            Destroy(GetComponent<Collider>());
            


            if (icon != null)
            {
                Destroy(icon.gameObject);
            }
        }
        else
        {
            if (!playerTran) {
                return;
            }
            //Rotate icon 
            Quaternion lookRotBoi = Quaternion.LookRotation(playerTran.position - icon.position);

            // The icon's yaw moves at most turnSpeed*deltaTime degrees per frame toward the player
            // direction plus 180, so it turns to face away from the player. At turnSpeed 180 and
            // 60 fps that is 3 degrees per frame.
            icon.eulerAngles = Vector3.up * Mathf.MoveTowardsAngle(icon.eulerAngles.y, lookRotBoi.eulerAngles.y + 180, turnSpeed * Time.deltaTime);


            if (animator)
            {
                if (inCombat)
                {
                    animator.SetBool("Marching", false);
                }
                UpdateAnim();
            }
            //sticks downs
            if (diving)
            {
                // StartDive stored diveStartPos as the position minus the dive object's offset. On
                // the first dive frame this puts the body back where it was, a third of a unit
                // lower, and afterwards it follows the dive object's animated offset.
                transform.position = diveStartPos + transform.TransformVector(diveObject.localPosition) - Vector3.up/3;

            }
            else
            {

                //if player can see target 
                if (attackTarget == null || canSeeTarget == false)
                {
                    // Aiming and firing are skipped when there is no target or the last
                    // CheckIfCanSee found it hidden.
                    aimheight = 0;
                    return;
                }

                if (canSeeTarget)
                {
                    LookAtTarget();

                    // Fires only when the target is closer than attackRange, within about 37
                    // degrees of forward (Direction above 0.8, since cos 37° ≈ 0.8), and the gun
                    // reports it can shoot. Example: a target dead ahead at 30 units with range 80
                    // draws fire.
                    if (Vector3.Distance(attackTarget.position, transform.position) < attackRange && attackTarget != null && Direction(attackTarget.position, transform) > 0.8f && currentGun.CanShoot()) {
                        currentGun.Shoot();
                    }
                }
            }
        }
    }

    private void ThrowGrenade() {

        Rigidbody grenadeBoom = Instantiate(grenade, grenadePoint.position, grenadePoint.rotation);
        grenadeBoom.gameObject.layer = gameObject.layer;
        // The integer Range overload excludes its upper bound, so the force is 500 to 799.
        grenadeBoom.AddForce(grenadeBoom.transform.forward * Random.Range(500, 800));

    }

    private void UpdateAnim()
    {
        if (!agent) {
            return;
        }
        // Crouched follows motion: any nonzero agent velocity stands the unit up, and standing
        // still crouches it.
        if (agent.velocity.magnitude > 0)
        {
            animator.SetBool("Crouched", false);
        }
        else
        {
            animator.SetBool("Crouched", true);
        }
        // Side and Forward are the velocity projected onto the body's axes. Walking straight ahead
        // at speed 3 gives Forward 3 and Side 0; strafing right gives a positive Side.
        float side = Vector3.Dot(transform.right, agent.velocity);
        float fow = Vector3.Dot(transform.forward, agent.velocity);

        animator.SetFloat("Side", side);
        animator.SetFloat("Forward", fow);


    }

    private void PlayFootStep()
    {
        // Each step gets a pitch between 0.9 and 1.1.
        GetComponent<AudioSource>().pitch = 1 + Random.Range(-0.1f, 0.1f);
        GetComponent<AudioSource>().Play();
    }

    //Turns to target - rotates spine
    void LookAtTarget()
    {
        //Look at the target 
        targetRotation = Quaternion.LookRotation(attackTarget.position - transform.position);

        // Only the yaw of the look rotation turns the body; its pitch is passed to the spine in
        // RotateSpine.
        transform.eulerAngles = Vector3.up * Mathf.MoveTowardsAngle(transform.eulerAngles.y, targetRotation.eulerAngles.y, turnSpeed * Time.deltaTime);

        if (spineRotatePoint != null)
        {
            RotateSpine();
        }
    }

    void RotateSpine()
    {
        // Euler x is reported in the 0 to 360 range, so aiming 10 degrees upward gives 350 rather
        // than -10.
        aimheight = targetRotation.eulerAngles.x;
        spineRotatePoint.localEulerAngles = new Vector3(aimheight, 0, 0);
        // After the pivot above is pitched, the spine copies spineReference's world rotation.
        spineToRotate.eulerAngles = spineReference.eulerAngles;
    }

    private void FindAttackTarget()
    {
        // A target that is still visible is kept even if a closer one appears.
        if (attackTarget != null && canSeeTarget)
        {
            return;
        }
        if (attackTarget != null && attackTarget.GetComponent<Entity>().dead == true)
        {
            attackTarget = null;
            canSeeTarget = false;
        }

        //Get the closest target and set it
        if (ClosestEnemy(targetTag) != null && ClosestEnemy(targetTag) != attackTarget)
        {
            // ClosestEnemy runs a full tag search on each call, up to three times in this check. A
            // target that is already the closest is left unchanged.
            attackTarget = ClosestEnemy(targetTag).transform;

        }

    }

    private void CheckIfCanSee()
    {
        if (!gameObject.activeSelf) {
            return;
        }
        if (attackTarget != null && attackTarget.GetComponent<Entity>().dead == true)
        {
            attackTarget = null;
            canSeeTarget = false;
        }

        //raycast 
        if (!attackTarget) {
            return;
        }
        // The ray goes from one unit above this pivot toward one unit above the target's pivot, up
        // to visionRange, on mask layers only. The target counts as seen only when the first hit's
        // root transform is the target itself.
        bool canSee = false;
        Debug.DrawRay(transform.position + Vector3.up * 1, (attackTarget.position + Vector3.up * 1 - (transform.position + Vector3.up * 1)) * visionRange, Color.red);
        RaycastHit hit;
        if (Physics.Raycast(transform.position + Vector3.up * 1, (attackTarget.position + Vector3.up * 1 - (transform.position + Vector3.up * 1)), out hit, visionRange, mask))
        {

            if (hit.transform.root == attackTarget)
            {
                canSee = true;
                // inCombat latches on the first sighting. Nothing in this class clears it;
                // Objective resets it for allies.
                inCombat = true;
            }

        }
        canSeeTarget = canSee;
        // Combat steering therefore runs at this timer's 0.6 s rate and is suspended while diving.
        if (inCombat && !diving)
        {
            CombatMovement();
        }
    }

    private void CombatMovement() {
        if (!gameObject.activeSelf || movingBridge) {
            return;
        }
        animator.SetBool("Marching", false);
        // Once the unit has stopped with canMove cleared, SetMove is queued after 3, 4 or 5
        // seconds. IsInvoking stops several calls from stacking.
        if (!canMove && agent.velocity == Vector3.zero && !IsInvoking("SetMove"))
        {
            Invoke("SetMove", Random.Range(3, 6));
        }

        if (defenseMission) {
            
            if (canMove == false)
            {
                // This only sets the animator flag. At a 1% chance per 0.6 s check, a crouched
                // unit within half of attackRange throws on average about once a minute.
                if (animator.GetBool("Crouched") && Random.value <= 0.01f && Vector3.Distance(attackTarget.position, transform.position) < attackRange / 2)
                {
                    animator.SetBool("ThrowGrenade", true);
                }
            }
            else
            {
                // Picks a random point within 5 units of startPos, then clears canMove until
                // SetMove re-arms it.
                Vector2 pointInCircle = Random.insideUnitCircle;
                Vector3 pointinNavMesh = startPos + new Vector3(pointInCircle.x * 5, 0, pointInCircle.y * 5);
                agent.SetDestination(pointinNavMesh);
                canMove = false;
            }
            return;
        }
        // A visible target closer than a third of attackRange (26.7 units at range 80) makes the
        // unit halt where it stands.
        if (canSeeTarget && Vector3.Distance(attackTarget.position, transform.position) < attackRange / 3)
        {
            agent.SetDestination(transform.position);
        }

        // New orders are given only when the agent has stopped or is heading for the target's
        // current position.
        if (agent.velocity == Vector3.zero || agent.destination == attackTarget.position) {
            
            //If cannot move 
            if (canMove == false)
            {
                if (animator.GetBool("Crouched") && Random.value <= 0.01f && Vector3.Distance(attackTarget.position, transform.position) < attackRange / 2)
                {
                    animator.SetBool("ThrowGrenade", true);
                }
            }
            else if (canMove == true)
            {
                agent.speed = moveSpeed;
                if (!canSeeTarget)
                {
                    //Set next destination to the target and move towards it 
                    agent.SetDestination(attackTarget.transform.position);
                }
                else if (canSeeTarget)
                {
                    // When the target is visible, the unit moves to a random point within 10 units
                    // of itself and then waits for SetMove.
                    Vector2 pointInCircle = Random.insideUnitCircle;
                    Vector3 pointinNavMesh = transform.position + new Vector3(pointInCircle.x * 10, 0, pointInCircle.y * 10);
                    agent.SetDestination(pointinNavMesh);
                    canMove = false;
                }
            }
        }
    }

    IEnumerator CrouchStand() {
        // Flips Crouched, then restarts itself after 2, 3 or 4 seconds, so it loops until
        // StopAllCoroutines.
        animator.SetBool("Crouched", !animator.GetBool("Crouched"));
        yield return new WaitForSeconds(Random.Range(2, 5));
        StartCoroutine(CrouchStand());
    }
    public void NonComMovement() {
        if (!gameObject.activeSelf || movingBridge) {
            return;
        }
        if (defenseMission) {
            return;
        }
        if (inCombat) {
            agent.speed = moveSpeed;
            return;
        }
        // A remaining distance under 0.5 means the previous march leg is finished.
        if (agent.remainingDistance < 0.5f && !hasReachedObjective) {
            if (!nextObjective)
            {
                return;
            }
            animator.SetBool("Marching", true);
            // The point falls inside the objective's horizontal footprint taken from its world
            // scale: a scale x of 10 allows ±5 along x. Marching runs at a quarter of moveSpeed.
            Vector3 pointinNavMesh = nextObjective.position + new Vector3(Random.Range(-nextObjective.lossyScale.x / 2f, nextObjective.lossyScale.x/2f), 0 , Random.Range(-nextObjective.lossyScale.z / 2f, nextObjective.lossyScale.z / 2f));
            agent.SetDestination(pointinNavMesh);
            agent.speed = moveSpeed/4;
        }
    }

    public void NonComMovementBOOM()
    {
        if (!gameObject.activeSelf || movingBridge)
        {
            return;
        }

        if (!nextObjective)
        {
            return;
        }
        animator.SetBool("Marching", false);
        // Same point choice as NonComMovement, but without the arrival and inCombat checks, at
        // full moveSpeed and with Marching off.
        Vector3 pointinNavMesh = nextObjective.position + new Vector3(Random.Range(-nextObjective.lossyScale.x / 2f, nextObjective.lossyScale.x / 2f), 0, Random.Range(-nextObjective.lossyScale.z / 2f, nextObjective.lossyScale.z / 2f));
        agent.SetDestination(pointinNavMesh);
        agent.speed = moveSpeed;
        
    }

    private void SetMove() {
        if (!gameObject.activeSelf) {
            return;
        }
        // The unit stays unable to move while its target is within a third of attackRange, and
        // rechecks every 3 to 5 seconds. Once it is farther away, canMove lets the next
        // CombatMovement give an order.
        if (attackTarget != null && Vector3.Distance(attackTarget.position, transform.position) < attackRange / 3) {
            canMove = false;
        }else
        {
            canMove = true;
        }
        if (canMove == false) {
            Invoke("SetMove", Random.Range(3, 6));
        }
    }
    /// <summary>
    /// Cosine of the angle between boi's forward and the direction to targetPos: 1 dead ahead, 0 to
    /// the side.
    /// </summary>
    public float Direction(Vector3 targetPos, Transform boi)
    {
        return Vector3.Dot((targetPos - boi.position).normalized, boi.forward);
    }

    private GameObject ClosestEnemy(string find)
    {
        GameObject[] targets = GameObject.FindGameObjectsWithTag(find);
        GameObject closest = null;
        float distance = Mathf.Infinity;
        Vector3 position = transform.position;
        foreach (GameObject go in targets)
        {
            Vector3 diff = go.transform.position - position;
            // Squared distances keep the ordering without a square root. Returns null when nothing
            // carries the tag, and the first object found wins a tie.
            float curDistance = diff.sqrMagnitude;
            if (curDistance < distance)
            {
                closest = go;
                distance = curDistance;
            }
        }
        return closest;
    }

    void Disable()
    {
        animator.SetBool("Dead", true);

        Destroy(GetComponent<Collider>());
        // Removing the tag takes the body out of ClosestEnemy searches at once, five seconds
        // before it is destroyed.
        gameObject.tag = "Untagged";
        Destroy(gameObject, 5);
    }

    public override void Die()
    {
        // The dead guard means a kill is counted and Disable runs only once, however many hits
        // land.
        if (!dead)
        {
            dead = true;
            if (playerKill)
            {
                Objective.kills++;
                FindObjectOfType<PlayerController>().ShowKills();
            }
            Disable();
        }
    }

    private void SetSpeed(float speed) {
        if (agent)
        {
            agent.speed = speed;
        }
    }

    private void NotThrowing() {
        animator.SetBool("ThrowGrenade", false);
    }

    private void StartDive() {
        diving = true;
        // diveStartPos is set so that Update's position formula starts at the current spot. The
        // agent is destroyed, so the body is placed directly until EndDive builds a new one.
        diveStartPos = transform.position - transform.TransformVector(diveObject.localPosition);
        Destroy(agent);   
    }

    private void EndDive() {
        
        transform.Rotate(Vector3.up * 90);
        animator.SetBool("Standing", true);
        animator.SetBool("Diving", false);
        // The replacement agent gets a fixed size and offset. It stays stopped, and turnSpeed
        // stays 0, until EndStanding, so the unit neither moves nor turns toward targets while
        // standing up.
        NavMeshAgent temp = gameObject.AddComponent(typeof(NavMeshAgent)) as NavMeshAgent;
        temp.speed = moveSpeed;
        temp.baseOffset = -0.008f;
        temp.angularSpeed = 120;
        turnSpeed = 0;
        temp.radius = 0.04f;
        temp.height = 0.2f;
        agent = temp;
        diving = false;
        agent.isStopped = true;

    }

    private void EndStanding() {
        turnSpeed = 180;
        agent.isStopped = false;

        animator.SetBool("Standing", false);
    }


    private IEnumerator RecoilPos()
    {
        float elapsedTime = 0;
        Vector3 currentPos = spineToRotate.localPosition;
        // Moves the spine to endPos over 0.05 s, snaps exactly onto it, then EndRecoil brings it
        // back to spineStartPos over another 0.05 s.
        while (elapsedTime < 0.05F)
        {
            spineToRotate.localPosition = Vector3.Lerp(currentPos, endPos, (elapsedTime / 0.05F));
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        spineToRotate.localPosition = endPos;
        StartEndRecoil();
    }

    private IEnumerator EndRecoil()
    {
        float elapsedTime = 0;
        while (elapsedTime < 0.05F)
        {
            spineToRotate.localPosition = Vector3.Lerp(endPos, spineStartPos, (elapsedTime / 0.05F));
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        spineToRotate.localPosition = spineStartPos;
    }

    public void StartRecoil()
    {
        StartCoroutine(RecoilPos());
    }

    private void StartEndRecoil() {
        StartCoroutine(EndRecoil());
    }

    public void OverDaBridge() {
        movingBridge = false;
    }
}
