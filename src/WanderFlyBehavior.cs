using UnityEngine;

/// <summary>
/// Flies toward random points near itself within the room's height band, with a random drift added
/// and speed scaled by music loudness.
/// </summary>
public class WanderFlyBehavior : AiBehavior
{
    public float                 WanderDelayMin              = 2.0f;
    public float                 WanderDelayMax              = 10.0f;
    /// <summary>
    /// Only min and max are used, as the flight height band.
    /// </summary>
    public RangeAttribute        YRange                      = new RangeAttribute(0.5f, 7.5f);
                                 
    private float                _wanderDelayTimer           = 0.0f;
    private Vector3              _wanderTargetPosition       = Vector3.zero;
    private Room                 _room                       = null;
    private Bounds               _bounds;
    private Vector3               _randomMoveDir             = Vector3.zero;

    //--------------------MonoBehaviour--------------------
    private void Start()
    {
        Transform parentTransform = this.transform.parent;
        // Uses the nearest ancestor that has a Room.
        while(parentTransform != null && _room == null)
        {
            _room = parentTransform.GetComponent<Room>();
            parentTransform = parentTransform.parent;
        }

        // Without a Room, _bounds stays a zero-size box at the origin and no target is ever
        // chosen, so the target stays at zero.
        if(_room)
        {
            // Example: GroundBounds (0, 0, 20, 10) with YRange 0.5–7.5 gives centre (10, 4, 5) and
            // extents (10, 3.5, 5). The rect's y maps to world z.
            _bounds = new Bounds() { 
                center  = new Vector3(_room.GroundBounds.x + (_room.GroundBounds.width * 0.5f), (YRange.min + YRange.max) * 0.5f, _room.GroundBounds.y + (_room.GroundBounds.height * 0.5f)),
                extents = new Vector3(_room.GroundBounds.width * 0.5f, (YRange.max - YRange.min) * 0.5f, _room.GroundBounds.height * 0.5f)
            };
        }
    }

    private void Update()
    {
    }

    // Look at the direction we're moving
    public override void UpdateBehavior()
    {
        base.UpdateBehavior();

        // Update tiemr
        if (_wanderDelayTimer > 0.0f)
        {
            _wanderDelayTimer -= Time.deltaTime;
            if (_wanderDelayTimer < 0.0f)
            {
                _wanderDelayTimer = 0.0f;
            }
        }

        // After a random timer reach new position
        bool findNewTarget = _wanderDelayTimer <= 0.0f;


        // Adjust move dir for bounds
        _randomMoveDir += new Vector3(Random.Range(-1.0f, 1.0f), Random.Range(-2.0f, 2.0f), Random.Range(-1.0f, 1.0f)) * Time.deltaTime * 5.0f;
        // The drift is a random walk, twice as jumpy vertically. Outside the box, any component
        // pushing further out is zeroed, though target steering can still carry the creature out.
        if (_bounds.Contains(this.transform.position) == false)
        {
            if (this.transform.position.x < _bounds.min.x &&
                _randomMoveDir.x < 0.0f)
            {
                _randomMoveDir.x = 0.0f;
            }
            else if (this.transform.position.x > _bounds.max.x &&
                     _randomMoveDir.x > 0.0f)
            {
                _randomMoveDir.x = 0.0f;
            }

            if (this.transform.position.y < _bounds.min.y &&
                _randomMoveDir.y < 0.0f)
            {
                _randomMoveDir.y = 0.0f;
            }
            else if (this.transform.position.y > _bounds.max.y &&
                     _randomMoveDir.y > 0.0f)
            {
                _randomMoveDir.y = 0.0f;
            }

            if (this.transform.position.z < _bounds.min.z &&
                _randomMoveDir.z < 0.0f)
            {
                _randomMoveDir.z = 0.0f;
            }
            else if (this.transform.position.z > _bounds.max.z &&
                     _randomMoveDir.z > 0.0f)
            {
                _randomMoveDir.z = 0.0f;
            }
        }
        // Kept at unit length, or zero if every component was cleared.
        _randomMoveDir.Normalize();

        if (AiController != null)
        {
            AiController.EntityMoveDirection = Vector3.zero;
            AiController.EntityFaceDirection = Vector3.zero;

            Vector3 lookVec = _wanderTargetPosition - this.transform.position;
            float lookMag = lookVec.magnitude;
            lookVec.Normalize();
            // A unit step toward the target plus the unit drift. When they oppose, the sum nears
            // zero.
            lookVec += _randomMoveDir;
            lookVec.Normalize();
            
            // Within 0.25 units counts as arrived.
            if (lookMag > 0.25f)
            {
                // Set ai controller direction due to music
                float moveSpeed = 0.25f + Mathf.Clamp(Mathf.Max(Singleton<MusicManager>.Instance.RmsValue, 0.0f) * 3.0f, 0.0f, 1.0f);
                // Speed is 0.25 + RmsValue × 3 clamped to 0–1: silence gives 0.25, 0.2 gives 0.85,
                // and 1/3 or more gives 1.25.
                AiController.EntityMoveDirection = lookVec * moveSpeed;
                AiController.EntityFaceDirection = lookVec;
            }
            else
            {
                findNewTarget = true;
            }
        }

        if(findNewTarget == true)
        {
            _wanderDelayTimer = Random.Range(WanderDelayMin, WanderDelayMax);

            if (_room != null)
            {
                // Bounds takes a full size, so X/Z span ±7.5 around our position and y spans the
                // room's height band.
                // The box is not clipped to the room.
                Bounds randPosBounds = new Bounds(new Vector3(this.transform.position.x, _bounds.center.y, this.transform.position.z), new Vector3(15.0f, _bounds.size.y, 15.0f));
                _wanderTargetPosition = Util.RandomPosInBounds(randPosBounds);
            }
        }
    }

    //--------------------IAiBehavior--------------------
    public override bool IsApplicable()
    {
        return true;
    }
}
