using UnityEngine;
using System.Linq;

/// <summary>
/// Every SearchTime seconds, looks for a free CarryableObject in view that sits on a non-obstacle
/// tile and can be reached by a path. It then walks the path and carries the object once within
/// TargetPickupDistance.
/// </summary>
public class SurvivorPickupBehavior : AiBehavior
{
    private GameObject _objectToPickup;
    public float TargetPickupDistance = 2.0f;

    public float SearchTime = 2.0f;
    private float _searchTimer = 0.0f;

    private Pathfinding _pathfinding;

    //--------------------MonoBehaviour--------------------
    private void Start()
    {
        _pathfinding = GetComponent<Pathfinding>();
    }

    private void Update()
    {
        // Deselect if no longer available
        if(_objectToPickup != null)
        {
            // The target is dropped if someone else carries it or it no longer has a
            // CarryableObject.
            CarryableObject carryableObject = _objectToPickup.GetComponent<CarryableObject>();
            if(carryableObject != null)
            {
                if(carryableObject.Carried)
                {
                    _objectToPickup = null;
                }
            }
            else
            {
                _objectToPickup = null;
            }
        }

        // Look for nearby obj
        if(_objectToPickup == null &&
           this.AiController.CarriedObject == null)
        {
            // The timer only advances while there is no target and the hands are empty.
            _searchTimer += Time.deltaTime;
            if (_searchTimer >= SearchTime)
            {
                SurvivorController sc = this.AiController as SurvivorController;
                if (sc != null)
                {
                    // Find closest
                    if (sc.ViewCollider != null)
                    {
                        // The sphere is the ViewCollider's centre in world space with its radius
                        // as set.
                        Collider[] colliders = Physics.OverlapSphere(this.transform.TransformPoint(sc.ViewCollider.center), sc.ViewCollider.radius);
                        foreach (Collider collider in colliders)
                        {
                            CarryableObject carryableObject = collider.gameObject.GetComponent<CarryableObject>();
                            if (carryableObject != null)
                            {
                                if (carryableObject.Carried == false)
                                {
                                    // Check for obst
                                    TileMap     tileMap     = Singleton<GameManager>.Instance.GroundTileMap;
                                    if(tileMap != null)
                                    {
                                        int tileIndex = tileMap.GetIndex(carryableObject.transform.position.x, carryableObject.transform.position.z);
                                        if(tileIndex != -1)
                                        {
                                            Tile            tile        = tileMap.TileList[tileIndex];
                                            TileSettings    tileSetting = tileMap.TileSettingsList[tile.PrefabIdx];
                                            if(tileSetting.Prefab.tag != Const.Tag.Obst)
                                            {
                                                // Test for path
                                                if (_pathfinding != null)
                                                {
                                                    // FindPath replaces the current path. A non-empty
                                                    // result both confirms the object is reachable and
                                                    // becomes the route UpdateBehavior follows.
                                                    _pathfinding.FindPath(this.transform.position, carryableObject.transform.position);
                                                    if (_pathfinding.Path.Any())
                                                    {
                                                        _objectToPickup = collider.gameObject;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // The scan stops at the first free object that passes the
                                    // tile and path checks.
                                    if (_objectToPickup != null)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    // Reset timer
                    _searchTimer = 0.0f;
                }
            }
        }
    }

    //--------------------IAiBehavior--------------------
    public override void EnterBehavior()
    {
        base.EnterBehavior();
    }

    // Look at the direction we're moving
    public override void UpdateBehavior()
    {
        base.UpdateBehavior();

        // Point towards object if we have one
        if (_objectToPickup != null)
        {
            // With no path the target stays at our own position, giving a zero move vector.
            Vector3 targetPosition = this.transform.position; 
            if (_pathfinding != null &&
                _pathfinding.Path.Count > 0)
            {
                targetPosition = _pathfinding.Path[0];
                // The waypoint is dropped within 0.1 units but still steered toward on this frame.
                if (Vector3.Distance(this.transform.position, _pathfinding.Path[0]) < 0.1f)
                {
                    _pathfinding.Path.RemoveAt(0);
                }
            }

            // Look towards object
            Vector3 lookVec = _objectToPickup.transform.position - this.transform.position;
            // Pickup range is measured in the horizontal plane only.
            lookVec.y = 0.0f;

            // In range for object
            if (lookVec.magnitude < TargetPickupDistance)
            {
                // Carry object
                SurvivorController sc = this.AiController as SurvivorController;
                if (sc != null)
                {
                    CarryableObject carryableObj = _objectToPickup.GetComponent<CarryableObject>();
                    if (carryableObj != null &&
                        carryableObj.Carried == false)
                    {
                        // The object is carried only if nobody took it this frame. The target is
                        // cleared either way.
                        sc.CarryObject(_objectToPickup);
                    }
                }

                // Clear stored off object
                _objectToPickup = null;

                // No movement when pickup object
                AiController.EntityMoveDirection = Vector3.zero;
                AiController.EntityFaceDirection = Vector3.zero;
            }
            else
            {
                // Steers toward the next waypoint rather than straight at the object.
                Vector3 moveVec = targetPosition - this.transform.position;
                moveVec.y = 0.0f;
                moveVec.Normalize();

                // Set ai controller direction
                AiController.EntityMoveDirection = moveVec;
                AiController.EntityFaceDirection = moveVec; 
            }
        }
    }

    public override void ExitBehavior()
    {
        base.ExitBehavior();
    }

    //--------------------IAiBehavior--------------------
    public override bool IsApplicable()
    {
        // Only if we can carry something and there's an object to pickup
        SurvivorController sc = this.AiController as SurvivorController;
        // Applicable only with empty hands and a selected target.
        if (sc != null &&
            sc.CarriedObject == null)
        {
            return _objectToPickup != null;
        }
        return false;
    }
}
