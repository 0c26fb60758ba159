using UnityEngine;

/// <summary>
/// Turns its transform by RotationPerSec degrees a second about RotationAxis (local space).
/// </summary>
public class RotateEffect : MonoBehaviour
{
    public float RotationPerSec = 90f;
    public Vector3 RotationAxis = Vector3.up;

    private void Update()
    {
        transform.localRotation = transform.localRotation * Quaternion.AngleAxis(RotationPerSec * Time.deltaTime, RotationAxis);
    }
}
