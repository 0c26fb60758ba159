using UnityEngine;

/// <summary>
/// Ai behavior for drones that arent carrying a package. It claims a target object in the available pickups and
/// moves towards it, eventually flying down onto it, then it picks it up and deactivates navigation.
/// Flies up to a high altitude, and passes through walls.
/// </summary>
public class DronePickupBehavior : AiBehavior {

    public float TargetYPos = 5f;
    /// <summary>
    /// Seconds between pickup reservation attempts while no object is claimed.
    /// </summary>
    public float SearchTime = 2f;
    private GameObject _objectToPickup;
    private float _searchTimer = 0f;

    private void Start() {

    }

    private void Update() {

    }

    public override void EnterBehavior() {
        base.EnterBehavior();
    }

    public override void UpdateBehavior() {
        base.UpdateBehavior();

        if (_objectToPickup != null) {
            Vector3 dir = _objectToPickup.transform.position - transform.position;
            dir.y = 0;

            // If we're close enough to the target go down.
            if (dir.magnitude < 0.2f) {
                // The goal stacks the drone's and the object's half-heights on the object's
                // position. Example: object at y 0 with extents of 0.5 each gives a goal of 1.0.
                float goalHeight = _objectToPickup.transform.position.y;

                // Account for the body collider of the drone - go to the top of the vertical bounds.
                if (AiController.BodyCollider != null) {
                    goalHeight += AiController.BodyCollider.bounds.extents.y;
                }
                // Account for the object's collider, to the top of the vertical bounds.
                if (_objectToPickup.GetComponent<Collider>() != null) {
                    goalHeight += _objectToPickup.GetComponent<Collider>().bounds.extents.y;
                }

                if (Util.GreaterThan(transform.position.y, goalHeight, 0.2f)) {
                    AiController.EntityMoveDirection = -Vector3.up;
                    AiController.EntityFaceDirection = Vector3.zero;
                } else {
                    DroneController drone = AiController as DroneController;
                    if (drone != null) {
                        // Make sure the object isnt carried by a player to fix that bug.
                        CarryableObject carryable = _objectToPickup.GetComponent<CarryableObject>();
                        // An object that is already carried is released from its current carrier
                        // before the drone takes it.
                        if (carryable != null && carryable.Carried) {
                            carryable.Carrier.DropCarriedObject();
                        }
                        drone.CarryObject(_objectToPickup);
                        // Clear the claim so this drone does not try to pick the same object up
                        // again.
                        _objectToPickup = null;
                    }

                    AiController.EntityMoveDirection = Vector3.zero;
                    AiController.EntityFaceDirection = Vector3.zero;
                }
            } else {

                // If there is height remaining ascend to target height, then move towards target.
                if (Util.LessThan(transform.position.y, TargetYPos, 0.2f)) {
                    AiController.EntityMoveDirection = Vector3.up;
                    AiController.EntityFaceDirection = Vector3.zero;
                } else {
                    dir.Normalize();
                    AiController.EntityMoveDirection = dir;
                    AiController.EntityFaceDirection = dir;
                }
            }
        } else {

            // Raise to the target height.
            if (Util.LessThan(transform.position.y, TargetYPos, 0.2f)) {
                AiController.EntityMoveDirection = Vector3.up;
                AiController.EntityFaceDirection = Vector3.zero;
            } else {
                AiController.EntityMoveDirection = Vector3.zero;
                AiController.EntityFaceDirection = Vector3.zero;
            }

            // Search occasionally for a valid, unclaimed, available object to pick up.
            _searchTimer += Time.deltaTime;
            if (_searchTimer >= SearchTime) {
                // May return null when nothing is free. The drone then hovers at TargetYPos until
                // the next try.
                _objectToPickup = Singleton<GameManager>.Instance.ReserveRandomAvailablePickup();
                _searchTimer = 0;
            }

        }
    }

    public override void ExitBehavior() {
        base.ExitBehavior();
    }

    public override bool IsApplicable() {
        // Doesnt work on drones which are already carrying items.
        DroneController drone = AiController as DroneController;
        if (drone != null) {
            // Applicable only while the drone is empty-handed, and never for controllers that are
            // not drones.
            return drone.CarriedObject == null;
        }
        return false;
    }

}
