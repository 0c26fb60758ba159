// Stand-in for the ObjectPool extension-method script: CreatePool on a prefab, Spawn of a
// pooled copy, Recycle back into the pool. Pools live in static dictionaries keyed by object
// identity; destroyed copies (a destroyed Unity object == null) are dropped as they are met.

using System.Collections.Generic;
using UnityEngine;

public static class ObjectPool
{
    // Prefab -> its recycled (inactive) copies, ready to be spawned again.
    private static readonly Dictionary<GameObject, List<GameObject>> _pooled =
        new Dictionary<GameObject, List<GameObject>>(ReferenceEqualityComparer.Instance);

    // Copy made by a pool -> the prefab it was made from (whether spawned or recycled).
    private static readonly Dictionary<GameObject, GameObject> _spawned =
        new Dictionary<GameObject, GameObject>(ReferenceEqualityComparer.Instance);

    // Copies are counted against this before the dictionaries are swept for destroyed entries.
    private static int _pruneAt = 64;

    /// <summary>Makes a pool for this prefab (nothing happens when it already has one).</summary>
    public static void CreatePool(this Transform prefab)
    {
        if (prefab == null)
        {
            return;
        }
        GameObject prefabObject = prefab.gameObject;
        if (!_pooled.ContainsKey(prefabObject))
        {
            _pooled.Add(prefabObject, new List<GameObject>());
        }
        Prune();
    }

    /// <summary>
    /// Takes a recycled copy of this prefab from its pool, or instantiates a new one, puts it
    /// under parent at the given local position and rotation and activates it. A prefab with
    /// no pool gives a plain copy that the pool does not track (Recycle destroys it).
    /// </summary>
    public static GameObject Spawn(this GameObject prefab, Transform parent, Vector3 localPosition, Quaternion localRotation)
    {
        List<GameObject> recycled;
        if (!_pooled.TryGetValue(prefab, out recycled))
        {
            GameObject loose = Copy(prefab, parent, localPosition, localRotation);
            Place(loose, parent, localPosition, localRotation);
            loose.SetActive(true);
            return loose;
        }

        GameObject obj = null;
        while (recycled.Count > 0)
        {
            GameObject candidate = recycled[recycled.Count - 1];
            recycled.RemoveAt(recycled.Count - 1);
            if (candidate == null)
            {
                _spawned.Remove(candidate);
                continue;
            }
            obj = candidate;
            break;
        }

        if (obj == null)
        {
            obj = Copy(prefab, parent, localPosition, localRotation);
            _spawned[obj] = prefab;
            if (_spawned.Count >= _pruneAt)
            {
                Prune();
            }
        }

        Place(obj, parent, localPosition, localRotation);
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
        List<GameObject> recycled;
        if (_spawned.TryGetValue(obj, out prefab) && _pooled.TryGetValue(prefab, out recycled))
        {
            obj.SetActive(false);
            if (!ContainsReference(recycled, obj))
            {
                recycled.Add(obj);
            }
            return;
        }

        _spawned.Remove(obj);
        Object.Destroy(obj);
    }

    // Instantiates the prefab already at the world pose it is about to get, so its Awake and
    // OnEnable see where it stands.
    private static GameObject Copy(GameObject prefab, Transform parent, Vector3 localPosition, Quaternion localRotation)
    {
        Vector3 position = localPosition;
        Quaternion rotation = localRotation;
        if (parent != null)
        {
            position = parent.TransformPoint(localPosition);
            rotation = parent.rotation * localRotation;
        }
        return (GameObject)Object.Instantiate(prefab, position, rotation);
    }

    private static void Place(GameObject obj, Transform parent, Vector3 localPosition, Quaternion localRotation)
    {
        Transform t = obj.transform;
        t.SetParent(parent, false);
        t.localPosition = localPosition;
        t.localRotation = localRotation;
    }

    private static bool ContainsReference(List<GameObject> list, GameObject obj)
    {
        for (int i = 0; i < list.Count; ++i)
        {
            if (ReferenceEquals(list[i], obj))
            {
                return true;
            }
        }
        return false;
    }

    // Drops destroyed copies, and the pools of destroyed prefabs, from the dictionaries.
    private static void Prune()
    {
        var deadCopies = new List<GameObject>();
        foreach (var pair in _spawned)
        {
            if (pair.Key == null || pair.Value == null)
            {
                deadCopies.Add(pair.Key);
            }
        }
        foreach (var copy in deadCopies)
        {
            _spawned.Remove(copy);
        }

        var deadPrefabs = new List<GameObject>();
        foreach (var pair in _pooled)
        {
            if (pair.Key == null)
            {
                deadPrefabs.Add(pair.Key);
            }
            else
            {
                pair.Value.RemoveAll(copy => copy == null);
            }
        }
        foreach (var prefab in deadPrefabs)
        {
            _pooled.Remove(prefab);
        }

        _pruneAt = System.Math.Max(64, _spawned.Count * 2);
    }
}
