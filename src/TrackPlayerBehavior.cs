using UnityEngine;

/// <summary>
/// Drifts between random points within RadiusAroundPlayer of the player, at a speed set by the
/// music's loudness. A new point is chosen on arrival or when the delay timer runs out.
/// </summary>
public class TrackPlayerBehavior : AiBehavior
{
    public float                 MoveDelayMin                = 2.0f;
    public float                 MoveDelayMax                = 10.0f;
    public float                 RadiusAroundPlayer          = 15.0f;
    private float                _moveDelayTimer             = 0.0f;
    private Vector3              _targetPosition             = Vector3.zero;
    private GameObject           _playerGameObject           = null;

    //--------------------MonoBehaviour--------------------
    private void Start()
    {
        // The player is found by tag once, at Start.
        _playerGameObject = GameObject.FindGameObjectWithTag(Const.Tag.Player);
    }

    // Look at the direction we're moving
    public override void UpdateBehavior()
    {
        base.UpdateBehavior();

        // Update tiemr
        if (_moveDelayTimer > 0.0f)
        {
            _moveDelayTimer -= Time.deltaTime;
            if (_moveDelayTimer < 0.0f)
            {
                _moveDelayTimer = 0.0f;
            }
        }

        // When the timer expires a new target is chosen even if the current one was not reached.
        bool findNewTarget = _moveDelayTimer <= 0.0f;
        if (AiController != null)
        {
            AiController.EntityMoveDirection = Vector3.zero;
            AiController.EntityFaceDirection = Vector3.zero;

            Vector3 lookVec = _targetPosition - this.transform.position;
            float lookMag = lookVec.magnitude;
            lookVec.Normalize();

            // Within 1 unit counts as arrived. Speed is RmsValue × 4 clamped to 0–1: 0.1 gives
            // 0.4, 0.25 or more gives full speed, and silence stops the creature while it keeps
            // facing the target.
            if (lookMag > 1.0f)
            {
                // Move slowly/stop to music loudness
                float moveSpeed = 0.0f + Mathf.Clamp(Mathf.Max(Singleton<MusicManager>.Instance.RmsValue, 0.0f) * 4.0f, 0.0f, 1.0f);
                
                // Set ai controller direction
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
            _moveDelayTimer = UnityEngine.Random.Range(MoveDelayMin, MoveDelayMax);

            // Generate random position
            float   dist    = UnityEngine.Random.Range(0.0f, RadiusAroundPlayer);
            // The direction is random in X/Z and then normalised, so dist alone sets the range. If
            // both components are zero the target lands on the player.
            Vector3 offset  = new Vector3(UnityEngine.Random.Range(-0.5f, 0.5f), 0.0f, UnityEngine.Random.Range(-0.5f, 0.5f));
            offset.Normalize();
            _targetPosition = _playerGameObject.transform.position + (offset * dist);
            // The target is kept at our own height so the arrival test ignores height.
            _targetPosition.y = this.transform.position.y;
        }
    }

    //--------------------IAiBehavior--------------------
    public override bool IsApplicable()
    {
        return true;
    }
}
