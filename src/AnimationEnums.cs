/// <summary>
/// Animation and entity-state identifiers; AnimId.None is -1, so Idle starts at 0.
/// </summary>
public enum AnimId
{
    None = -1,
    Idle,
    Walk,
    Attack,
    Heal,
    Hurt,
    Death,
    UseWeapon,
    Blink,
}

public enum EntityStateId
{
    Base,
    Hurt,
    Death,
    Attack,
    Heal,
    UseWeapon,
    Held,
    Kick,
    Kicked,
    Knockback,
    Blink,
    Sleep
}
