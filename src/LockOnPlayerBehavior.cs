/*
 * Runs a timed lock-on cycle against the player, using _lockOnTimer as both state and clock: -1
 * means idle. IsApplicable starts a cycle when the player is inside a 3-unit sphere, setting the
 * timer to 0 and turning the light flash on. UpdateBehavior then chases the player for LockOnTime
 * seconds, stands still until PostLockOnTime, and resets to idle with the flash off.
 */
using System;
using System.Linq;
using UnityEngine;

public class LockOnPlayerBehavior : AiBehavior
{
    public float LockOnTime = 4.0f;
    public float PostLockOnTime = 6.0f;

    private GameObject _playerGameObject;
    private float _lockOnTimer = -1.0f;

    private LightFlashToBeatEffect _lightFlashToBeatEffect;


    private void Awake()
    {
        _playerGameObject = GameObject.FindGameObjectWithTag(Const.Tag.Player);
        _lightFlashToBeatEffect = GetComponentInChildren<LightFlashToBeatEffect>();
    }

    public override void UpdateBehavior()
    {
        base.UpdateBehavior();

        _lockOnTimer += Time.deltaTime;

        if (AiController != null)
        {
            AiController.EntityMoveDirection = Vector3.zero;
            AiController.EntityFaceDirection = Vector3.zero;

            // Between LockOnTime and PostLockOnTime neither branch runs, so the entity holds still
            // with the zeroed directions.
            if (_lockOnTimer < LockOnTime)
            {
                Vector3 moveDirection = _playerGameObject.transform.position - transform.position;
                moveDirection.y = 0.0f;
                float distanceFromTarget = moveDirection.magnitude;
                moveDirection.Normalize();
                if (distanceFromTarget > 0.25f)
                {
                    // Move vector length equals the distance, so 2 units away gives magnitude 2
                    // and the push fades on approach; within 0.25 it stops.
                    AiController.EntityMoveDirection = moveDirection * distanceFromTarget;
                    AiController.EntityFaceDirection = moveDirection;
                }
            }
            else if (_lockOnTimer > PostLockOnTime)
            {
                // Back to idle, so IsApplicable tests proximity again.
                _lockOnTimer = -1.0f;

                _lightFlashToBeatEffect.Active = false;
            }
        }
    }

    public override bool IsApplicable()
    {
        if (_lockOnTimer < 0.0f)
        {
            Vector3 p = transform.position;
            p.y = 0.0f;
            // The sphere is centred at the entity's position dropped to y = 0.
            Collider[] colliders = Physics.OverlapSphere(p, 3.0f);
            if (colliders.Any(c => c.CompareTag(_playerGameObject.tag)))
            {
                _lockOnTimer = 0.0f;

                _lightFlashToBeatEffect.Active = true;

                return true;
            }
        }
        else if (_lockOnTimer >= 0.0f)
        {
            // Once a cycle has started it stays applicable until the reset.
            return true;
        }

        return false;
    }
}
