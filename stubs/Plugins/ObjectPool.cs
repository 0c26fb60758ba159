// Stand-in for the ObjectPool extension-method script: CreatePool on a prefab, Spawn of a
// pooled copy, Recycle back into the pool. Pools live in static dictionaries; destroyed copies
// (a destroyed Unity object == null) are skipped as they are met.

using System.Collections.Generic;
using UnityEngine;

public static class ObjectPool
{
    // Prefab -> its recycled (inactive) copies, ready to be spawned again.
    private static readonly Dictionary<GameObject, List<GameObject>> _pooled = new Dictionary<GameObject, List<GameObject>>();

    // Copy made by a pool -> the prefab it was made from.
    private static readonly Dictionary<GameObject, GameObject> _spawned = new Dictionary<GameObject, GameObject>();

    /// <summary>Makes a pool for this prefab (nothing happens when it already has one).</summary>
    public static void CreatePool(this Transform prefab)
    {
        if (!_pooled.ContainsKey(prefab.gameObject))
        {
            _pooled.Add(prefab.gameObject, new List<GameObject>());
        }
    }

    /// <summary>
    /// Takes a recycled copy of this prefab from its pool, or instantiates a new one, puts it
    /// under parent at the given local position and rotation and activates it. A prefab with
    /// no pool gives a plain copy that the pool does not track (Recycle destroys it).
    /// </summary>
    public static GameObject Spawn(this GameObject prefab, Transform parent, Vector3 localPosition, Quaternion localRotation)
    {
        List<GameObject> recycled;
        _pooled.TryGetValue(prefab, out recycled);
        GameObject obj = null;
        while (obj == null && recycled != null && recycled.Count > 0)
        {
            obj = recycled[recycled.Count - 1];
            recycled.RemoveAt(recycled.Count - 1);
        }

        if (obj == null)
        {
            // Instantiated already at its world pose, so its Awake and OnEnable see where it stands.
            obj = (GameObject)Object.Instantiate(prefab, parent.TransformPoint(localPosition), parent.rotation * localRotation);
            if (recycled != null)
            {
                _spawned[obj] = prefab;
            }
        }

        Transform t = obj.transform;
        t.SetParent(parent, false);
        t.localPosition = localPosition;
        t.localRotation = localRotation;
        obj.SetActive(true);
        return obj;
    }

    /// <summary>
    /// Deactivates a copy a pool made and puts it back into that pool; an object that no pool
    /// made is destroyed.
    /// </summary>
    public static void Recycle(this GameObject obj)
    {
        if (obj == null)
        {
            return;
        }
        GameObject prefab;
        if (_spawned.TryGetValue(obj, out prefab))
        {
            obj.SetActive(false);
            _pooled[prefab].Add(obj);
            return;
        }
        Object.Destroy(obj);
    }
}
