using UnityEngine;

/// <summary>
/// Moves straight toward its target in X/Z without pathfinding.
/// </summary>
public class WanderFloatBehavior : AiBehavior
{
    public float                 WanderDelayMin              = 2.0f;
    public float                 WanderDelayMax              = 10.0f;
    public float                 WanderDistance              = 10.0f;
    private float                _wanderDelayTimer           = 0.0f;

    private Vector3              _wanderTargetPosition;

    //--------------------MonoBehaviour--------------------
    private void Start()
    {
        // The target starts at our own position so the creature holds still until a point is
        // accepted.
        _wanderTargetPosition = this.transform.position;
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

        // After a random timer pick a random nearby movement spot 
        if(_wanderDelayTimer <= 0.0f)
        {
            Vector3 randPos = this.gameObject.transform.position;
            randPos += new Vector3(Random.Range(-1.0f, 1.0f), 0.0f, Random.Range(-1.0f, 1.0f)) * WanderDistance;

            // Check free area for floating
            Vector3 randPosCheck = randPos;
            randPosCheck.y += 1.0f;
            // A 0.5 radius sphere is cast from 1 unit above the candidate down 2 units, covering
            // ±1 around its height.
            RaycastHit[] raycastHits = Physics.SphereCastAll(randPosCheck, 0.5f, -Vector3.up, 2.0f);
            bool hitObst = false;
            foreach (RaycastHit raycastHit in raycastHits)
            {
                if (raycastHit.transform.tag == Const.Tag.Obst)
                {
                    hitObst = true;
                }
            }
            // A candidate is accepted only when the cast touches no object tagged Obst. Otherwise
            // the timer stays at zero and another candidate is tried next frame.
            if(hitObst == false)
            {
                _wanderTargetPosition = randPos;
                _wanderDelayTimer = Random.Range(WanderDelayMin, WanderDelayMax); 
            }
        }

        if(AiController != null)
        {
            AiController.EntityMoveDirection = Vector3.zero;
            AiController.EntityFaceDirection = Vector3.zero;

            Vector3 targetPos = _wanderTargetPosition;
            Vector3 lookVec = targetPos - this.transform.position;
            // The magnitude is taken before y is zeroed, so a height difference alone can keep the
            // creature moving with a zero horizontal direction.
            float lookMag = lookVec.magnitude;
            lookVec.y = 0.0f;
            lookVec.Normalize();
            
            if (lookMag > 0.1f)
            {
                // Set ai controller direction
                AiController.EntityMoveDirection = lookVec;
                AiController.EntityFaceDirection = lookVec; 
            }
        }
    }

    //--------------------IAiBehavior--------------------
    public override bool IsApplicable()
    {
        return true;
    }
}
