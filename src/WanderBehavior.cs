using UnityEngine;

/// <summary>
/// Picks a random point up to WanderDistance away on each of X and Z, accepts it only on a
/// non-obstacle tile, then follows a path to it.
/// </summary>
public class WanderBehavior : AiBehavior
{
    public float                 WanderDelayMin              = 2.0f;
    public float                 WanderDelayMax              = 10.0f;
    public float                 WanderDistance              = 10.0f;
    private float                _wanderDelayTimer           = 0.0f;

    private Vector3              _wanderTargetPosition;

    private Pathfinding          _pathfinding                = null;

    //--------------------MonoBehaviour--------------------
    private void Start()
    {
        _pathfinding = GetComponent<Pathfinding>();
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
            // Each axis is offset independently, so candidates fill a square, not a circle.
            randPos += new Vector3(Random.Range(-1.0f, 1.0f), 0.0f, Random.Range(-1.0f, 1.0f)) * WanderDistance;
           
            // Check for obst tile
            TileMap tileMap = Singleton<GameManager>.Instance.GroundTileMap;
            if (tileMap != null)
            {
                int tileIndex = tileMap.GetIndex(randPos.x, randPos.z);
                // A rejected candidate leaves the timer at zero, so another is tried next frame.
                if (tileIndex != -1)
                {
                    Tile tile = tileMap.TileList[tileIndex];
                    TileSettings tileSetting = tileMap.TileSettingsList[tile.PrefabIdx];
                    if (tileSetting.Prefab.tag != Const.Tag.Obst)
                    {
                        _wanderTargetPosition = randPos;
                        _wanderDelayTimer = Random.Range(WanderDelayMin, WanderDelayMax);

                        // Query pathing
                        if (_pathfinding != null)
                        {
                            // Without Pathfinding the target is stored but targetPos below stays
                            // at our own position, so the creature stands still.
                            _pathfinding.FindPath(this.transform.position, _wanderTargetPosition);
                        }
                    }
                }
            }
        }

        if(AiController != null)
        {
            AiController.EntityMoveDirection = Vector3.zero;
            AiController.EntityFaceDirection = Vector3.zero;

            // Determine target - pathing or straight line
            Vector3 targetPos = this.transform.position;
            if (_pathfinding != null &&
                _pathfinding.Path.Count > 0)
            {
                targetPos = _pathfinding.Path[0];
                // The waypoint is dropped within 0.1 units but still steered toward on this frame.
                if (Vector3.Distance(this.transform.position, _pathfinding.Path[0]) < 0.1f)
                {
                    _pathfinding.Path.RemoveAt(0);
                }
            }

            Vector3 lookVec = targetPos - this.transform.position;
            lookVec.y = 0.0f;
            float lookMag = lookVec.magnitude; 
            lookVec.Normalize();
            
            // Within 0.1 units no direction is set, which avoids steering from a near-zero vector.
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
