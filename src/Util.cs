using UnityEngine;

/// <summary>
/// Small random and comparison helpers.
/// </summary>
public static class Util
{
    private static int _lastNoRepeat = int.MinValue;

    /// <summary>
    /// Random int in [min, max) that differs from the last one returned whenever there is a choice.
    /// </summary>
    public static int RandomRangeNoRepeat(int min, int max)
    {
        int value;
        if (max - min > 1 && _lastNoRepeat >= min && _lastNoRepeat < max)
        {
            // Pick from the range less one value, then step over the last one.
            value = Random.Range(min, max - 1);
            if (value >= _lastNoRepeat)
            {
                value++;
            }
        }
        else
        {
            value = Random.Range(min, max);
        }
        _lastNoRepeat = value;
        return value;
    }

    /// <summary>
    /// Random point of the rect on the ground plane (rect y is world z, y is 0), on a multiple of
    /// gridSize inside the rect when one fits.
    /// </summary>
    public static Vector3 RandomPosOnGrid(Rect rect, float gridSize)
    {
        return new Vector3(RandomOnGrid(rect.xMin, rect.xMax, gridSize), 0f, RandomOnGrid(rect.yMin, rect.yMax, gridSize));
    }

    private static float RandomOnGrid(float min, float max, float gridSize)
    {
        if (gridSize <= 0f)
        {
            return Random.Range(min, max);
        }
        int first = Mathf.CeilToInt(min / gridSize);
        int last = Mathf.FloorToInt(max / gridSize);
        if (last < first)
        {
            return Mathf.Round((min + max) * 0.5f / gridSize) * gridSize;
        }
        return Random.Range(first, last + 1) * gridSize;
    }

    public static Vector3 RandomPosInBounds(Bounds bounds)
    {
        Vector3 center = bounds.center;
        Vector3 extents = bounds.extents;
        return new Vector3(
            center.x + Random.Range(-extents.x, extents.x),
            center.y + Random.Range(-extents.y, extents.y),
            center.z + Random.Range(-extents.z, extents.z));
    }

    public static bool GreaterThan(float a, float b, float tolerance)
    {
        return a > b + tolerance;
    }

    public static bool LessThan(float a, float b, float tolerance)
    {
        return a < b - tolerance;
    }

    /// <summary>
    /// Smooth 0..1 ease in and out: t * t * (3 - 2t).
    /// </summary>
    public static float HermiteSmooth(float t)
    {
        return t * t * (3f - 2f * t);
    }
}
