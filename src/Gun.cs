/*
 * Fires a gun held by either a player or an AI, picking the behavior by which of those two
 * components is found above it in the hierarchy. For a player, a ray from the camera's first child
 * deals damage directly, spawns a hit or blood effect and turns the aim point toward the hit. For
 * an AI, the aim point faces its attack target. Both then spawn physical bullets from every fire
 * point, enforce the fire rate through nextPossibleShootTime and use one round per shot. An empty
 * magazine starts a reload: player guns only set animator flags here and are refilled through
 * ReloadAmmo, while AI guns run the one-second Reload coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Gun : MonoBehaviour
{
    public float bulletSpeed = 3500f;
    public float bulletDamage = 2f;
    public float shotsPerMinute = 60f;
    public int ammoPerMag = 30;
    public float bulletSpread = 1f;

    public Transform aimPoint;

    public Transform[] firePoints;
    public Rigidbody bullet;

    /// <summary>
    /// Filled to ammoPerMag in Awake, so it is full before Start or any Shoot call.
    /// </summary>
    public int currentAmmoInMag;
    [HideInInspector]
    public float secondsBetweenShots;
    /// <summary>
    /// Time.time after which the next shot is allowed; it starts at zero, so the first shot is
    /// never delayed.
    /// </summary>
    float nextPossibleShootTime;
    public bool reloading;
    public ParticleSystem muzzleFlash;
    public GameObject hitEffect;
    public GameObject bloodSplat;
    public LayerMask mask;

    void Awake()
    {
        currentAmmoInMag = ammoPerMag;
    }

    private void Start()
    {
        // For example, 60 shots per minute gives 1 second between shots and 600 gives 0.1 seconds.
        // A value of zero makes the result infinite, so the gun never becomes ready again after
        // its first shot.
        secondsBetweenShots = 60 / shotsPerMinute;
        // Requires at least one fire point; the flash is parented to the first one so it follows
        // the barrel.
        GameObject muzzleObj = Instantiate(Resources.Load("MuzzleFlash"), firePoints[0].position, firePoints[0].rotation) as GameObject;
        muzzleObj.transform.parent = firePoints[0];
        muzzleFlash = muzzleObj.GetComponent<ParticleSystem>();
        // Polls every 4 seconds after a 2 second delay, so an empty player gun starts its reload
        // animation even when nobody tries to fire.
        InvokeRepeating("Check", 2, 4);
    }

    void Check()
    {
        if (currentAmmoInMag <= 0 && GetComponentInParent<PlayerController>())
        {
            GetComponentInParent<PlayerController>().anim.SetBool("PlayingReload", false);
            GetComponentInParent<PlayerController>().anim.SetBool("Reload", true);

            // PlayingReload is cleared now and set again 0.2 seconds later by SetReload.
            Invoke("SetReload", 0.2f);
        }
    }

    //Shoot function
    public void Shoot()
    {
        //If you're out of ammo
        if (currentAmmoInMag <= 0)
        {
            if (GetComponentInParent<PlayerController>())
            {
                GetComponentInParent<PlayerController>().anim.SetBool("PlayingReload", false);
                GetComponentInParent<PlayerController>().anim.SetBool("Reload", true);

                Invoke("SetReload", 0.2f);
            }
            else
            {
                //You can no longer fire because you're out of ammo
                StartCoroutine(Reload());
            }
        }

        // After an empty-magazine reload starts above, this fails because the ammo count is zero.
        if(CanShoot())
        {
            //Shoot stuff

            if (GetComponentInParent<PlayerController>())
            {
                GetComponentInParent<PlayerController>().MakeNoise();

                RaycastHit hit;
                // Hitscan ray of 200 units, limited to the layers in mask.
                if(Physics.Raycast(transform.GetComponentInParent<PlayerController>().cam.GetChild(0).transform.position, transform.GetComponentInParent<PlayerController>().cam.GetChild(0).transform.forward, out hit, 200, mask))
                {
                    // Objects tagged Ally take no damage and get the plain hit effect.
                    if(hit.collider.GetComponent<Entity>() && hit.collider.tag != "Ally")
                    {
                        hit.collider.GetComponent<Entity>().playerKill = true;
                        hit.collider.GetComponent<Entity>().TakeDamage(bulletDamage);
                        // Health after TakeDamage decides whether a hit marker or a kill marker is
                        // shown.
                        if (hit.collider.GetComponent<Entity>().health > 0)
                        {
                            GetComponentInParent<PlayerController>().ShowHitMarker();
                        }
                        else if (hit.collider.GetComponent<Entity>().health <= 0)
                        {
                            GetComponentInParent<PlayerController>().ShowKillMarker();
                        }
                        Instantiate(bloodSplat, hit.point, transform.rotation);
                    }
                    else
                    {
                        Instantiate(hitEffect, hit.point, transform.rotation);
                    }
                    aimPoint.rotation = Quaternion.LookRotation(hit.point - aimPoint.position);
                }
                else if (!hit.collider)
                {
                    aimPoint.rotation = Quaternion.LookRotation(transform.GetComponentInParent<PlayerController>().cam.GetChild(0).transform.forward * 200);
                }

                GetComponentInParent<PlayerController>().StartRecoil();

                // Guns whose object name contains any of these strings fire the CockGun trigger
                // 0.2 seconds after each shot.
                if (gameObject.name.Contains("Enfield") || gameObject.name.Contains("KAR") || gameObject.name.Contains("type_2"))
                {
                    Invoke("CockGun", 0.2f);
                }
            }
            if (GetComponentInParent<AI>())
            {
                GetComponentInParent<AI>().StartRecoil();
                // Aims 1 unit above the target's position.
                aimPoint.LookAt(GetComponentInParent<AI>().attackTarget.position + Vector3.up * 1f);
            }

            foreach (Transform firePoint in firePoints)
            {
                //Instantiate our bullet
                Rigidbody projectile = Instantiate(bullet, firePoint.position,
                    Quaternion.Euler(Random.Range(firePoint.eulerAngles.x - bulletSpread,
                    firePoint.eulerAngles.x + bulletSpread),
                    Random.Range(firePoint.eulerAngles.y - bulletSpread,
                    firePoint.eulerAngles.y + bulletSpread),
                    firePoint.eulerAngles.z));
                if (projectile.GetComponent<Bullet>())
                {
                    projectile.GetComponent<Bullet>().damage = bulletDamage;
                }

                projectile.AddForce(projectile.transform.forward * bulletSpeed);

                // Set on every pass through the loop, always to the same value.
                nextPossibleShootTime = Time.time + secondsBetweenShots;
            }

            if (muzzleFlash)
            {
                muzzleFlash.Play();
            }

            // Only non-player guns play a sound here, with the pitch varied between 0.95 and 1.05.
            if (!GetComponentInParent<PlayerController>())
            {
                if(GetComponent<AudioSource>()) { 
                GetComponent<AudioSource>().pitch = Random.Range(0.95f, 1.05f);
                GetComponent<AudioSource>().PlayOneShot(GetComponent<AudioSource>().clip);
                }
            }
            // One round per trigger pull, no matter how many fire points spawned a bullet.
            currentAmmoInMag--;
            if (currentAmmoInMag <= 0)
            {
                if (GetComponentInParent<PlayerController>())
                {
                    GetComponentInParent<PlayerController>().anim.SetBool("PlayingReload", false);
                    GetComponentInParent<PlayerController>().anim.SetBool("Reload", true);

                    Invoke("SetReload", 0.2f);
                }
                else
                {
                    StartCoroutine(Reload());
                }
            }
        }

    }

    void SetReload()
    {
        GetComponentInParent<PlayerController>().anim.SetBool("PlayingReload", true);
    }

    public bool CanShoot()
    {
        bool canShoot = true;
        if(Time.time < nextPossibleShootTime)
        {
            canShoot = false;
        }
        if(currentAmmoInMag == 0 || reloading)
        {
            canShoot = false;
        }
        return canShoot;
    }

    /// <summary>
    /// True whenever the magazine is not full.
    /// </summary>
    public bool CanReload()
    {
        if(currentAmmoInMag < ammoPerMag)
        {
            return true;
        }
        return false;
    }

    public bool ShouldReload()
    {
        if(currentAmmoInMag == 0)
        {
            return true;
        }
        return false;
    }

    public IEnumerator Reload()
    {
        reloading = true;
        // Uses real time, so the delay ignores Time.timeScale; while reloading is set, CanShoot
        // returns false.
        yield return new WaitForSecondsRealtime(1);
        reloading = false;
        ReloadAmmo();
    }

    /// <summary>
    /// Refills the magazine completely and clears the player's PlayingReload flag.
    /// </summary>
    public void ReloadAmmo()
    {
        if (transform.GetComponentInParent<PlayerController>())
        {
            GetComponentInParent<PlayerController>().anim.SetBool("PlayingReload", false);
        }
        currentAmmoInMag = ammoPerMag;
        reloading = false;
    }

    void CockGun()
    {
        GetComponentInParent<PlayerController>().anim.SetTrigger("CockGun");
    }
}
