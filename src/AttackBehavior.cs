using System.Linq;
using UnityEngine;

/// <summary>
/// Behavior for simple AI that sees something it tags as a target, and tries to move towards it and attack it.
/// </summary>
public class AttackBehavior : AiBehavior {

    /// <summary>
    /// Seconds between attacks. The timer counts down by Time.deltaTime.
    /// </summary>
    public float AttackDelay = 5f;
    public float AttackDistance = 2f;
    /// <summary>
    /// Compared as squared distance, so 10 means a squared threshold of 100.
    /// </summary>
    public float DisengageDistance = 10f;

    public SphereCollider ViewCollider;
    protected GameObject Target;
    public string[] TargetTagList;

    private float _attackDelayTimer = 0f;

    private void Start() {

    }

    private void Update() {

        // The cooldown is clamped at zero, so UpdateBehavior's check of zero or less means the
        // entity is ready to attack.
        if (_attackDelayTimer > 0f) {
            _attackDelayTimer -= Time.deltaTime;
            if (_attackDelayTimer < 0f) {
                _attackDelayTimer = 0f;
            }
        }

        if (Target != null) {
            // A held target is dropped unless it is within DisengageDistance, has an
            // EntityController and has health above zero.
            bool alive = false;
            // Check that it is within the disengage distance threshold.
            if ((Target.transform.position - transform.position).sqrMagnitude < DisengageDistance * DisengageDistance) {
                // If so have a look that it has an EntityController.
                EntityController targetEntity = Target.GetComponent<EntityController>();
                if (targetEntity != null) {
                    alive = targetEntity.Health > 0f;
                }
            }

            if (!alive) {
                Target = null;
            }
        }

        // If we have no target right now, look for one.
        if (Target == null) {
            Target = FindTargetInView();

            // If we found no valid target, attack the guy who attacked us.
            // Mainly for the flora, so they can fight back against anything that hits them.
            if (Target == null && AiController != null && AiController.LastAttacker != null) {
                EntityController attackerEntity = AiController.LastAttacker.GetComponent<EntityController>();
                if (attackerEntity.Health > 0f) {
                    Target = AiController.LastAttacker;
                }
            }
        }

    }

    /// <summary>
    /// Overridden from AiBehavior, this sets the EntityMoveDirection to be towards the target, as 
    /// long as there is one, and sets the EntityFaceDirection to towards the target if there is one. 
    /// </summary>
    public override void UpdateBehavior() {
        base.UpdateBehavior();
        if (AiController != null) {
            AiController.EntityMoveDirection = Vector3.zero;
            AiController.EntityFaceDirection = Vector3.zero;

            if (Target != null) {
                Vector3 diff = Target.transform.position - transform.position;
                // Distance is taken before y is zeroed. Height difference therefore counts toward
                // AttackDistance, while the move direction stays horizontal.
                float targetDistance = diff.magnitude;
                diff.y = 0f;
                diff.Normalize();

                // If target is outside our attack range, move towards them.
                if (targetDistance > AttackDistance) {
                    AiController.EntityMoveDirection = diff;
                    AiController.EntityFaceDirection = diff;
                } else {
                    AiController.EntityMoveDirection = Vector3.zero;
                    AiController.EntityFaceDirection = diff;

                    // If we're in range and able to attack, then do it.
                    if (_attackDelayTimer <= 0f && AiController.HasAnimation(AnimId.Attack) && 
                        AiController.Grounded && AiController.CurrentStateId == EntityStateId.Base ) {
                        // Restart the cooldown before attacking. Attacks also require an attack
                        // animation, being grounded and being in the Base state.
                        _attackDelayTimer = AttackDelay;
                        AiController.Attack(Target, TargetTagList);
                    }
                }
            }

        }
    }

    /// <summary>
    /// Overridden from Ai Behavior, checks that there is actually a target in view.
    /// If so return true, false if there isn't.
    /// </summary>
    /// <returns></returns>
    public override bool IsApplicable() {
        // A dead AI never reports this behavior as applicable, even while a target is still held.
        if (AiController != null && AiController.Health > 0f) {
            return Target != null;
        }
        return false;
    }

    /// <summary>
    /// Does an overlap sphere on the defined view collider, and eliminates any non-target tags.
    /// </summary>
    /// <returns></returns>
    public virtual GameObject FindTargetInView() {
        GameObject target = null;
        // The centre is converted to world space with the transform's scale, but the radius is
        // used unscaled. Scaling the object therefore does not widen the view range.
        Collider[] objectsInView = Physics.OverlapSphere(transform.TransformPoint(ViewCollider.center), ViewCollider.radius);

        foreach (var colliderObject in objectsInView) {
            // Make sure the object has a valid tag and isnt dead.
            if (TargetTagList != null && TargetTagList.Contains(colliderObject.gameObject.tag)) {
                EntityController other = colliderObject.gameObject.GetComponent<EntityController>();
                if (other == null || other.Health <= 0f) {
                    continue;
                }
                if (target == null) {
                    target = colliderObject.gameObject;
                } else {
                    // If there is an existing target, see which tag comes first in our list.
                    // So first in list means highest priority.
                    if (System.Array.IndexOf(TargetTagList,colliderObject.gameObject.tag) < System.Array.IndexOf(TargetTagList, target.tag)) {
                        // Only a strictly lower tag index replaces the current pick, so among
                        // equal-priority tags the first collider found is kept.
                        target = colliderObject.gameObject;
                    }
                }
            }

        }

        return target;
    }

}
