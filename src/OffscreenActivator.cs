using UnityEngine;

/// <summary>
/// Trigger box around the streamed tiles: bodies inside fall, bodies outside hang still, so nothing
/// drops through the ground where no tiles are spawned.
/// </summary>
public class OffscreenActivator : MonoBehaviour
{
    private BoxCollider _boxCollider;

    public BoxCollider BoxCollider
    {
        get
        {
            if (_boxCollider == null)
            {
                _boxCollider = GetComponent<BoxCollider>();
            }
            return _boxCollider;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        Rigidbody body = other.attachedRigidbody;
        if (body != null)
        {
            body.useGravity = true;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        Rigidbody body = other.attachedRigidbody;
        if (body != null)
        {
            body.useGravity = false;
            body.velocity = Vector3.zero;
        }
    }
}
