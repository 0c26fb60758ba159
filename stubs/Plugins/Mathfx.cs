// Stand-in for the Mathfx helper script (extra interpolation functions): only the
// overloads the game's scripts call.

public static class Mathfx
{
    /// <summary>Linear interpolation from start to end; t is clamped to 0..1, as in Mathf.Lerp.</summary>
    public static float Lerp(float start, float end, float t)
    {
        t = Clamp01(t);
        return start + (end - start) * t;
    }

    /// <summary>
    /// A beat pulse: max at t = 0 (on the beat), falling off quadratically to min at t = 1.
    /// t is clamped to 0..1.
    /// </summary>
    public static float Pulse(float min, float max, float t)
    {
        t = Clamp01(t);
        float falloff = (1f - t) * (1f - t);
        return min + (max - min) * falloff;
    }

    private static float Clamp01(float t)
    {
        if (t < 0f)
        {
            return 0f;
        }
        if (t > 1f)
        {
            return 1f;
        }
        return t;
    }
}
