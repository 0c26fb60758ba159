using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Simple flocking behavior. Constantly keeps separation and a preferred distance away from the player.
/// </summary>
public class FlockBehavior : AiBehavior {

    public float SeparationDistance = 5f;
    public float CohesionDistance = 10f;
    public float SeparationFactor = 2f;
    public float CohesionFactor = 1f;
    public float RandomOffsetDistance = 3f;
    public float RandomOffsetResetTime = 3f;

    private PlayerController _player;
    private Vector3 _playerTargetOffset = Vector3.zero;
    private float _offsetResetTimer;

    private void Awake() {
        // Requires an object tagged Player with a PlayerController to exist at Awake.
        _player = GameObject.FindGameObjectWithTag(Const.Tag.Player).GetComponent<PlayerController>();
    }

    private void Update() {

    }

    /// <summary>
    /// Overridden from ai behavior, this registers this object to the player's flock.
    /// </summary>
    public override void EnterBehavior() {
        base.EnterBehavior();
        // Must be paired with the removal in ExitBehavior, or the flock list keeps members that
        // have stopped flocking.
        _player.FlockList.Add(gameObject);
    }

    /// <summary>
    /// Overridden from ai behavior, this sets the move direction to the combined cohesion and separation vectors, 
    /// and doesnt set the face direction so it continues where it was facing.
    /// </summary>
    public override void UpdateBehavior() {
        base.UpdateBehavior();

        if (AiController != null) {
            // There's always a random offset to where they would prefer to be to distribute the flock a bit more.
            _offsetResetTimer -= Time.deltaTime;
            if (_offsetResetTimer <= 0) {
                // A random horizontal direction scaled to RandomOffsetDistance, e.g. 3 units from
                // the player. It is re-rolled every RandomOffsetResetTime seconds.
                _playerTargetOffset = new Vector3(Random.Range(-1f, 1f), 0, Random.Range(-1f, 1f));
                _playerTargetOffset.Normalize();
                _playerTargetOffset *= RandomOffsetDistance;

                _offsetResetTimer = RandomOffsetResetTime;
            }

            // Keep themselves separated from the things around them.
            // But also keep cohesion with the flock themselves, as long as they arent in our separate range.
            Vector3 separationVector = Vector3.zero;
            var countClose = 0;
            Vector3 cohesionVector = Vector3.zero;
            var countCohesion = 0;
            foreach (var flockObject in _player.FlockList) {
                if (flockObject != gameObject) {
                    float distance = Vector3.Distance(flockObject.transform.position, transform.position);
                    if (distance < SeparationDistance) {
                        Vector3 seperateVector = transform.position - flockObject.transform.position;
                        seperateVector.Normalize();
                        // The push has length 1/distance, e.g. 0.5 at 2 units. Below 0.1 units it
                        // is capped at 10, so overlapping members do not divide by zero.
                        if (distance > 0.1f) {
                            seperateVector /= distance;
                        } else {
                            seperateVector /= 0.1f;
                        }
                        separationVector += seperateVector;
                        countClose++;
                    } else if (distance > CohesionDistance) {
                        cohesionVector += flockObject.transform.position;
                        countCohesion++;
                    }
                }
            }

            if (countClose > 0) {
                separationVector /= countClose;
            }

            // If theres no one for us to stay with, stay with the player
            if (countCohesion > 0) {
                cohesionVector /= countCohesion;
                // The cohesion goal is the midpoint between the far flockmates' average position
                // and the player's offset point.
                cohesionVector += (_player.transform.position + _playerTargetOffset);
                cohesionVector *= 0.5f;
            } else {
                cohesionVector = _player.transform.position + _playerTargetOffset;
            }

            cohesionVector -= transform.position;

            // Within 0.15 units of the goal, cohesion contributes nothing and only separation
            // moves the entity.
            if (cohesionVector.magnitude < 0.15f) {
                cohesionVector = Vector3.zero;
            }

            separationVector *= SeparationFactor;
            cohesionVector *= CohesionFactor;

            Vector3 moveVector = cohesionVector + separationVector;
            // Only the direction is passed on, so the factors set the blend between separation and
            // cohesion, not the speed. If both vectors are zero the result stays zero.
            moveVector.Normalize();
            AiController.EntityMoveDirection = moveVector;
        }

    }

    /// <summary>
    /// Overridden from the ai behavior, this removes this object from the flock list.
    /// </summary>
    public override void ExitBehavior() {
        _player.FlockList.Remove(gameObject);
        base.ExitBehavior();
    }

    /// <summary>
    /// Overridden from AiBehavior, this is always applicable.
    /// </summary>
    /// <returns></returns>
    public override bool IsApplicable() {
        return true;
    }


}
