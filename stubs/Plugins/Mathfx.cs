// Stand-in for the Mathfx helper script (extra interpolation functions): only the
// overloads the game's scripts call.

using UnityEngine;

public static class Mathfx
{
    /// <summary>Linear interpolation from start to end; t is clamped to 0..1, as in Mathf.Lerp.</summary>
    public static float Lerp(float start, float end, float t)
    {
        return Mathf.Lerp(start, end, t);
    }

    /// <summary>A beat pulse: max at t = 0 (on the beat), falling off quadratically to min at t = 1.</summary>
    public static float Pulse(float min, float max, float t)
    {
        t = Mathf.Clamp01(t);
        return min + (max - min) * ((1f - t) * (1f - t));
    }
}
