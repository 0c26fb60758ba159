using UnityEngine;

/// <summary>
/// This is just for the Tutorial Glob. Attacks
/// anything within a certain distance from itself.
/// </summary>
public class AttackingGlobWeapon : GlobWeapon
{
    // How close to the glob you have to be for it to attack you.
    public float AttackDistance = 2.0f;
    // How long the glob waits before attacking again.
    public float AttackDelay = 5.0f;

    public override bool InUse()
    {
        // In use only while the entity is in its Attack state.
        return StateMachine.CurrentStateId == (int)EntityStateId.Attack;
    }
}
