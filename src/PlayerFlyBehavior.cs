/*
 * Flies the entity using the camera axes relative to the main camera's flattened forward and
 * right, while steering toward the height TargetYPos. After AutoFlyTime seconds without input it
 * heads for a point at TargetYPos above the player and stops within 1 unit. Movement includes the
 * vertical part; facing uses only the horizontal part. IsApplicable is always true.
 */
using System;
using UnityEngine;

public class PlayerFlyBehavior : AiBehavior
{
    public float TargetYPos = 5.0f;
    public float AutoFlyTime = 10.0f;

    private PlayerController _player;
    private float _autoFlyTimer = 0.0f;


    private void Awake()
    {
        _player = GameObject.FindGameObjectWithTag(Const.Tag.Player).GetComponent<PlayerController>();
    }

    private void Update()
    {
    }

    public override void UpdateBehavior()
    {
        base.UpdateBehavior();

        if (AiController != null)
        {
            Vector2 camAxisIn = new Vector2(Input.GetAxis("Cam Horiz"), Input.GetAxis("Cam Vert"));

            Vector3 cam_Forward = Camera.main.transform.forward;
            cam_Forward.y = 0.0f;
            cam_Forward.Normalize();

            Vector3 cam_Right = Camera.main.transform.right;
            cam_Right.y = 0.0f;
            cam_Right.Normalize();

            Vector3 moveDir = cam_Right * camAxisIn.x + cam_Forward * camAxisIn.y;

            // If nothing was input for a long time, fly to the player.
            if (camAxisIn == Vector2.zero)
            {
                // Idle time accumulates only while both axes read zero; any input resets it below.
                _autoFlyTimer += Time.deltaTime;
                if (_autoFlyTimer >= AutoFlyTime)
                {
                    Vector3 targetPos = _player.transform.position;
                    targetPos.y = TargetYPos;
                    moveDir = targetPos - transform.position;
                    if (moveDir.magnitude < 1.0f)
                        moveDir = Vector3.zero;
                    else
                        moveDir.Normalize();
                }
            }
            else
            {
                _autoFlyTimer = 0.0f;
            }

            // Example: at y = 3 with TargetYPos 5, distVert is 2, y becomes 1, and with horizontal
            // input (1,0,0) the normalised move is about (0.71, 0.71, 0).
            float distVert = TargetYPos - transform.position.y;
            if (Math.Abs(distVert) > 0.25f)
            {
                moveDir.y = Mathf.Sign(distVert);
            }

            moveDir.Normalize();

            AiController.EntityMoveDirection = moveDir;

            moveDir.y = 0.0f;
            // A purely vertical move flattens to zero, which Normalize leaves as zero facing.
            moveDir.Normalize();

            AiController.EntityFaceDirection = moveDir;
        }
    }

    public override bool IsApplicable()
    {
        return true;
    }
}
