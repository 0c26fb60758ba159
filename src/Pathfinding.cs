using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds one creature's current path, asked of the scene's Pathfinder.
/// </summary>
public class Pathfinding : MonoBehaviour
{
    private List<Vector3> _path = new List<Vector3>();

    /// <summary>
    /// Never null; empty when there is no path.
    /// </summary>
    public List<Vector3> Path
    {
        get { return _path; }
    }

    public void FindPath(Vector3 from, Vector3 to)
    {
        _path.Clear();
        if (Pathfinder.Instance != null)
        {
            _path.AddRange(Pathfinder.Instance.FindPath(from, to));
        }
    }
}
