using UnityEngine;

/// <summary>
/// AI behavior that moves the entity into a formation position around the player.
/// </summary>
public class FormUpBehavior : AiBehavior {

    public float FormUpTargetDistance = 3f;

    private Vector3 _formUpTargetOffset;
    private GameObject _player;

    private void Start() {
        // Looked up once, so an object tagged Player must already exist when Start runs.
        _player = GameObject.FindGameObjectWithTag(Const.Tag.Player);
    }

    private void Update() {

    }

    /// <summary>
    /// Overridden from ai behavior, this sets a random offset for moving to form around the player.
    /// </summary>
    public override void EnterBehavior() {
        base.EnterBehavior();
        // Both components lie in [-1, 0]. In the player's local space the slot is therefore behind
        // and to the left, FormUpTargetDistance away.
        _formUpTargetOffset = new Vector3(Random.Range(-1f, 0f), 0, Random.Range(-1f, 0f)).normalized * FormUpTargetDistance;
    }

    /// <summary>
    /// Overridden from AiBehavior, this sets the target position to be formed up relative to the player.
    /// </summary>
    public override void UpdateBehavior() {
        base.UpdateBehavior();
        if (AiController != null) {
            AiController.EntityMoveDirection = Vector3.zero;
            AiController.EntityFaceDirection = Vector3.zero;


            Vector3 formUpGoal = _player.transform.position + _player.transform.TransformDirection(_formUpTargetOffset);
            Vector3 diff = formUpGoal - transform.position;
            // Distance includes height but the direction is flattened. Within 0.25 units the
            // entity stops moving and facing.
            float distance = diff.magnitude;
            diff.y = 0;
            diff.Normalize();

            if (distance > 0.25f) {
                AiController.EntityMoveDirection = diff;
                AiController.EntityFaceDirection = diff;
            }
        }
    }

    /// <summary>
    /// Overridden from AiBehavior, this always returns true.
    /// </summary>
    /// <returns></returns>
    public override bool IsApplicable() {
        return true;
    }


}
