using UnityEngine;

/// <summary>
/// Ai behavior for drones carrying packages, moves to a random position in the current room and drops it.
/// Flies up to a high altitude, and passes through walls.
/// </summary>
public class DroneDeliveryBehavior : AiBehavior {

    public PhysicMaterial InvalidDeliveryGroundMaterial;
    public float TargetYPos = 5f;
    public float DropYPos = 3f;
    private Room _room;
    private Vector3 _dropPos;

    // Lazily get the room we reside in.
    private Rect _roomBounds {
        get {
            if (_room == null) {
                Transform parent = transform.parent;

                while (parent != null && _room == null) {
                    _room = parent.GetComponent<Room>();
                    parent = parent.parent;
                }
            }

            if (_room != null) {
                return _room.GroundBounds;
            } else {
                return new Rect();
            }
        }
    }

    private void Start() {

    }

    private void Update() {

    }

    public override void EnterBehavior() {
        base.EnterBehavior();

        bool validTile = false;
        int tries = 0;
        // Draw random grid points until one lands on a tile whose collider material differs from
        // InvalidDeliveryGroundMaterial. An index of -1 means the point is off the tile map.
        do {
            _dropPos = Util.RandomPosOnGrid(_roomBounds, 2);

            TileMap tilemap = Singleton<GameManager>.Instance.GroundTileMap;

            if (tilemap != null) {
                int index = tilemap.GetIndex(_dropPos.x, _dropPos.z);

                // Make sure it isnt the pit.
                if (index != -1) {
                    Tile tile = tilemap.TileList[index];
                    TileSettings tileSetting = tilemap.TileSettingsList[tile.PrefabIdx];
                    if (tileSetting.Prefab.GetComponent<Collider>().sharedMaterial != InvalidDeliveryGroundMaterial) {
                        validTile = true;
                    }
                }
            }

            // The post-increment allows 51 draws in total. After that the last point is used even
            // if it was not valid.
            if (tries++ >= 50) {
                break;
            }

        } while (!validTile);

        // The goal is set at cruise height. UpdateBehavior only compares x and z against this
        // point.
        _dropPos.y = TargetYPos;
    }

    public override void UpdateBehavior() {
        base.UpdateBehavior();

        Vector3 dir = _dropPos - transform.position;
        dir.y = 0;

        // If we're reasonably close then drop at the correct height.
        if (dir.magnitude < 0.2f) {
            // Descend while still above DropYPos, then release the package.
            if (Util.GreaterThan(transform.position.y, DropYPos, 0.2f)) {
                AiController.EntityMoveDirection = -Vector3.up;
                AiController.EntityFaceDirection = Vector3.zero;
            } else {

                DroneController drone = AiController as DroneController;
                if (drone != null) {
                    // The package is added to the available pickups before it is dropped, while
                    // CarriedObject still refers to it.
                    Singleton<GameManager>.Instance.AvailableDronePickups.Add(drone.CarriedObject.gameObject);
                    drone.DropCarriedObject();
                }

                AiController.EntityMoveDirection = Vector3.zero;
                AiController.EntityFaceDirection = Vector3.zero;
            }
        } else {

            // If theres height remaining first move up to target height, then move towards target.
            if (Util.LessThan(transform.position.y, TargetYPos, 0.2f)) {
                // Climbing comes before any horizontal travel, so the drone reaches TargetYPos
                // first.
                AiController.EntityMoveDirection = Vector3.up;
                AiController.EntityFaceDirection = Vector3.zero;
            } else {
                dir.Normalize();
                AiController.EntityMoveDirection = dir;
                AiController.EntityFaceDirection = dir;
            }
        }
    }

    /// <summary>
    /// Overridden from AiBehavior, just checks if there's actually some dronepickup here to handle.
    /// </summary>
    /// <returns></returns>
    public override bool IsApplicable() {
        // Doesnt work on drones without a carried object.
        DroneController drone = AiController as DroneController;
        if (drone != null) {
            // Once the package is dropped this returns false, which is the condition under which
            // DronePickupBehavior becomes applicable.
            return drone.CarriedObject != null;
        }
        return false;
    }

}
