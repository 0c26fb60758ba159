// Stand-in for Unity's standard image effect scripts (Vignetting, ScreenOverlay,
// ColorCorrectionEffect, TwirlEffect). They are MonoBehaviours on a camera that render
// nothing here: only the fields the game's scripts read and write. `enabled` comes from Behaviour.

using UnityEngine;

/// <summary>Vignetting and chromatic aberration camera effect.</summary>
public class Vignetting : MonoBehaviour
{
    public float chromaticAberration;
}

/// <summary>Blends a texture over the screen.</summary>
public class ScreenOverlay : MonoBehaviour
{
    public Texture texture;
}

/// <summary>Remaps screen colours through a ramp texture.</summary>
public class ColorCorrectionEffect : MonoBehaviour
{
    public Texture textureRamp;
}

/// <summary>Twists the screen image about its centre.</summary>
public class TwirlEffect : MonoBehaviour
{
    public float angle;
    public Vector2 radius;
}
