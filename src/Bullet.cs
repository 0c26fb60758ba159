/*
 * Destroys itself after Lifetime seconds, or after damaging an EntityController whose tag is in
 * TargetTagList, passing Shooter as the source.
 */
using UnityEngine;
using System.Linq;

public class Bullet : MonoBehaviour
{
    public float Speed = 5f;
    [HideInInspector]
    public GameObject Shooter;
    public float Damage = 2f;
    public float Lifetime = 5f;

    [HideInInspector]
    public string[] TargetTagList;

    float _lifeTimer = 0;

    // Update is called once per frame
    void Update()
    {
        _lifeTimer += Time.deltaTime;

        if (_lifeTimer >= Lifetime)
        {
            Destroy(gameObject);
        }
    }

    protected void OnTriggerEnter(Collider other)
    {
        // TargetTagList must be set before any contact. A listed tag without an EntityController
        // leaves the bullet alive.
        if (TargetTagList.Contains(other.tag))
        {
            EntityController entityController = other.GetComponent<EntityController>();
            if (entityController != null)
            {
                entityController.TakeDamage(Damage, Shooter);
                Destroy(gameObject);
            }
        }
    }


}
