using UnityEngine;

/// <summary>
/// An abstract controller for a glob's weapon.
/// </summary>
public abstract class GlobWeapon : EntityController
{
    /// Reference to the owning GameObject
    [HideInInspector]
    public GameObject Owner;

    /// Mainly for checking if you're still in the middle of shooting.
    public abstract bool InUse();

    // Use this for initialization
    public override void Start()
    {
        base.Start();
    }
}
