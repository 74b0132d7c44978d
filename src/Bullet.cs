using UnityEngine;

/// <summary>
/// A projectile's script: damages the Entity it enters and removes itself on any solid collider.
/// </summary>
public class Bullet : MonoBehaviour
{
    public float damage;

    void OnTriggerEnter(Collider other)
    {
        if (other.isTrigger)
        {
            return;
        }
        if (other.GetComponent<Entity>())
        {
            other.GetComponent<Entity>().TakeDamage(damage);
        }
        Destroy(gameObject);
    }
}
