/*
 * Keeps a heal target chosen from nearby entities whose tag is in TargetTagList and whose health
 * is above zero but below its maximum, walks toward it and heals it on a cooldown. The per-frame
 * Update counts the cooldown down and picks a new target whenever the current one is missing, dead
 * or fully healed. UpdateBehavior reads that Target and the shared _healDelayTimer to steer the AI
 * controller and cast the heal. IsApplicable is true only while the controller is alive and a
 * target is held.
 */
using System;
using System.Linq;
using UnityEngine;

public class HealBehavior : AiBehavior
{
    // Delay between two heals. Starts when a heal is cast.
    public float HealDelay = 5.0f;

    // The distance at which the heal will commence.
    public float HealDistance = 5.0f;

    public SphereCollider ViewCollider;
    protected GameObject Target = null;
    public string[] TargetTagList;


    private float _healDelayTimer = 0.0f;


    private void Start()
    {
    }

    private void Update()
    {
        if (_healDelayTimer > 0.0f)
        {
            _healDelayTimer -= Time.deltaTime;
            // Clamp so the timer rests at exactly zero, which the heal check reads as ready.
            if (_healDelayTimer < 0.0f)
                _healDelayTimer = 0.0f;
        }

        bool targetValid = false;
        if (Target != null)
        {
            var entityController = Target.GetComponent<EntityController>();
            if (entityController != null)
            {
                // Only a wounded, living target is kept; for example, Health 100 of MaxHealth 100
                // fails here and a new search runs.
                targetValid = entityController.Health > 0.0f && entityController.Health < entityController.MaxHealth;
            }
        }

        if (!targetValid)
        {
            Target = FindTargetInView();
        }
    }


    public override void UpdateBehavior()
    {
        base.UpdateBehavior();

        if (AiController != null)
        {
            AiController.EntityMoveDirection = Vector3.zero;
            AiController.EntityFaceDirection = Vector3.zero;

            if (Target != null)
            {
                // Distance is taken before y is zeroed, so a height gap counts toward HealDistance
                // while the move direction stays horizontal.
                Vector3 moveDir = (Target.transform.position - transform.position);
                float distanceFromTarget = moveDir.magnitude;
                moveDir.y = 0.0f;
                moveDir.Normalize();

                if (distanceFromTarget > HealDistance)
                {
                    // Approaching from where we are.
                    AiController.EntityMoveDirection = moveDir;
                    AiController.EntityFaceDirection = moveDir;
                }
                else
                {
                    // Stop and prepare to heal.
                    AiController.EntityMoveDirection = Vector3.zero;
                    AiController.EntityFaceDirection = moveDir;

                    // Heals only when grounded; the cooldown restarts before the heal is cast.
                    if (_healDelayTimer <= 0.0f && AiController.Grounded)
                    {
                        _healDelayTimer = HealDelay;
                        AiController.Heal(Target, TargetTagList);
                    }
                }
            }
        }
    }

    public override bool IsApplicable()
    {
        if (AiController != null && AiController.Health > 0.0f)
            return Target != null;
        return false;
    }

    public virtual GameObject FindTargetInView()
    {
        GameObject target = null;
        Collider[] colliders = Physics.OverlapSphere(transform.TransformPoint(ViewCollider.center), ViewCollider.radius);

        foreach (var c in colliders)
        {
            // With a null TargetTagList no collider qualifies and the search returns null.
            if (TargetTagList != null && TargetTagList.Contains(c.gameObject.tag))
            {
                var entity = c.gameObject.GetComponent<EntityController>();
                if (entity == null || entity.Health <= 0.0f || entity.Health >= entity.MaxHealth)
                    continue;

                // An earlier tag in TargetTagList wins; with tags {"A","B"}, an "A" entity
                // replaces a "B" one, and equal tags keep the first found.
                if (target == null)
                {
                    target = c.gameObject;
                }
                else if (Array.IndexOf(TargetTagList, c.gameObject.tag) < Array.IndexOf(TargetTagList, target.tag))
                {
                    target = c.gameObject;
                }
            }
        }

        return target;
    }
}
