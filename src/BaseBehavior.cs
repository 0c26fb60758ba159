using UnityEngine;

/// <summary>
/// Behavior with the lowest priority, which means it should be applicable when there's nothing else. Simply disables movement.
/// </summary>
public class BaseBehavior : AiBehavior {

    /// <summary>
    /// Always true, so this acts as the fallback whenever no higher-priority behavior applies.
    /// </summary>
    public override bool IsApplicable() {
        return true;
    }

    public override void UpdateBehavior() {
        base.UpdateBehavior();
        if (AiController != null) {
            AiController.EntityMoveDirection = Vector3.zero;
            AiController.EntityFaceDirection = Vector3.zero;
        }
    }

}
