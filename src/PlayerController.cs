using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's creature: moves with the "Horizontal" and "Vertical" axes relative to the main
/// camera, and on Interact drops what it carries, kicks or picks up what is nearest.
/// </summary>
public class PlayerController : EntityController
{
    public float KickSpeed = 10f;
    public float InteractRadius = 2f;
    [HideInInspector] public List<GameObject> FlockList = new List<GameObject>();

    private float _dryMoveSpeed;
    private int _waterCount;

    public override void Update()
    {
        UpdateMoveInput();
        base.Update();

        // After the base update, so the kick goes along this frame's facing.
        if (Input.GetButtonDown(Const.Input.Interact) && TakesInput)
        {
            Interact();
        }
    }

    /// <summary>A sleeping or dead player takes no move, face or interact input.</summary>
    private bool TakesInput
    {
        get { return CurrentStateId != EntityStateId.Sleep && CurrentStateId != EntityStateId.Death; }
    }

    /// <summary>
    /// Halves MoveSpeed; overlapping water volumes only count once.
    /// </summary>
    public void EnterWater()
    {
        if (_waterCount++ == 0)
        {
            _dryMoveSpeed = MoveSpeed;
            MoveSpeed *= 0.5f;
        }
    }

    public void ExitWater()
    {
        if (_waterCount > 0 && --_waterCount == 0)
        {
            MoveSpeed = _dryMoveSpeed;
        }
    }

    private void UpdateMoveInput()
    {
        if (!TakesInput)
        {
            EntityMoveDirection = Vector3.zero;
            return;
        }

        Vector3 camForward = Vector3.forward;
        Vector3 camRight = Vector3.right;
        Camera cam = Camera.main;
        if (cam != null)
        {
            camForward = cam.transform.forward;
            camForward.y = 0f;
            camForward.Normalize();

            camRight = cam.transform.right;
            camRight.y = 0f;
            camRight.Normalize();
        }

        Vector3 moveDir = camRight * Input.GetAxis("Horizontal") + camForward * Input.GetAxis("Vertical");
        if (moveDir.sqrMagnitude > 1f)
        {
            moveDir.Normalize();
        }

        EntityMoveDirection = moveDir;
        if (moveDir != Vector3.zero)
        {
            EntityFaceDirection = moveDir.normalized;
        }
    }

    private void Interact()
    {
        if (CarriedObject != null)
        {
            DropCarriedObject();
            return;
        }

        // Nearest first; the first collider that can be kicked or carried is used.
        var colliders = new List<Collider>(Physics.OverlapSphere(transform.position, InteractRadius));
        colliders.Sort((a, b) =>
            (a.transform.position - transform.position).sqrMagnitude.CompareTo(
            (b.transform.position - transform.position).sqrMagnitude));

        foreach (var c in colliders)
        {
            GameObject other = c.gameObject;
            if (other == gameObject)
            {
                continue;
            }

            var kickResponder = other.GetComponent<AbstractKickResponder>();
            if (kickResponder != null && kickResponder.CanBeKicked())
            {
                kickResponder.Kick(transform.forward * KickSpeed);
                return;
            }

            var carryable = other.GetComponent<CarryableObject>();
            if (carryable != null && !carryable.Carried)
            {
                CarryObject(other);
                return;
            }
        }
    }
}
