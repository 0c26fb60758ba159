/*
 * Answers path requests from creatures' Pathfinding components through the static Instance. Every
 * request first makes sure the graph exists: _nodes holds node positions and _neighbours holds, at
 * the same index, the indices of linked nodes, filled from either the ground tile map's grid or
 * PathTile connections. The two ends are snapped to their nearest nodes, A* runs between those
 * indices, and the cameFrom chain is walked back into positions. GetRandomValidNodePosition draws
 * from the same node list.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A* over a node graph: the walkable tiles of GameManager's ground tile map (GridBased) or the
/// scene's PathTile objects (WaypointBased). The graph is built on first use.
/// </summary>
public class Pathfinder : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the last Pathfinder to wake is the one every Pathfinding component asks.
    /// </summary>
    public static Pathfinder Instance;

    public PathfinderType PathfinderType;

    private List<Vector3> _nodes;
    private List<List<int>> _neighbours;

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Node positions from the node after the one nearest from, to the one nearest to; empty when
    /// there is no path.
    /// </summary>
    public List<Vector3> FindPath(Vector3 from, Vector3 to)
    {
        var path = new List<Vector3>();
        EnsureGraph();
        int start = NearestNode(from);
        int goal = NearestNode(to);
        if (start < 0 || goal < 0)
        {
            return path;
        }

        var cameFrom = new Dictionary<int, int>();
        var costSoFar = new Dictionary<int, float>();
        var closed = new HashSet<int>();
        var open = new PriorityQueue<int, float>();
        costSoFar[start] = 0f;
        // The priority is cost so far plus straight-line distance to the goal; the start has no
        // cost yet, so only that distance counts.
        open.Enqueue(start, Vector3.Distance(_nodes[start], _nodes[goal]));

        while (open.Count > 0)
        {
            int current = open.Dequeue();
            if (current == goal)
            {
                break;
            }
            // A node can be queued several times as cheaper routes to it turn up; only its first
            // dequeue expands it, and later copies are skipped here.
            if (!closed.Add(current))
            {
                continue;
            }

            foreach (int next in _neighbours[current])
            {
                float cost = costSoFar[current] + Vector3.Distance(_nodes[current], _nodes[next]);
                float known;
                // A neighbour is queued again only when this route is cheaper than the cost
                // recorded for it.
                if (closed.Contains(next) || (costSoFar.TryGetValue(next, out known) && known <= cost))
                {
                    continue;
                }
                costSoFar[next] = cost;
                cameFrom[next] = current;
                open.Enqueue(next, cost + Vector3.Distance(_nodes[next], _nodes[goal]));
            }
        }

        // When from and to snap to the same node, start equals goal, the loop below adds nothing
        // and the path is empty.
        if (start != goal && !cameFrom.ContainsKey(goal))
        {
            return path;
        }
        // Example: for start A, then B, then goal C, cameFrom maps C to B and B to A, so C and B
        // are added but A is not, and the reverse gives B, C.
        for (int node = goal; node != start; node = cameFrom[node])
        {
            path.Add(_nodes[node]);
        }
        path.Reverse();
        return path;
    }

    /// <summary>
    /// A random node's position, Vector3.zero when there are no nodes.
    /// </summary>
    public Vector3 GetRandomValidNodePosition()
    {
        EnsureGraph();
        if (_nodes.Count == 0)
        {
            return Vector3.zero;
        }
        return _nodes[Random.Range(0, _nodes.Count)];
    }

    private int NearestNode(Vector3 position)
    {
        int nearest = -1;
        // Squared distances keep the order of real ones without a square root; on a tie the lower
        // index stays, and -1 means there are no nodes.
        float nearestSqr = float.MaxValue;
        for (int i = 0; i < _nodes.Count; i++)
        {
            float sqr = (_nodes[i] - position).sqrMagnitude;
            if (sqr < nearestSqr)
            {
                nearestSqr = sqr;
                nearest = i;
            }
        }
        return nearest;
    }

    /// <summary>
    /// An empty graph is built again on the next use, in case the tiles or waypoints came later.
    /// </summary>
    private void EnsureGraph()
    {
        // Once the graph has any node it is kept, so tiles or waypoints that change after that are
        // not seen.
        if (_nodes != null && _nodes.Count > 0)
        {
            return;
        }
        _nodes = new List<Vector3>();
        _neighbours = new List<List<int>>();
        if (PathfinderType == PathfinderType.GridBased)
        {
            BuildGridGraph();
        }
        else
        {
            BuildWaypointGraph();
        }
    }

    private void BuildGridGraph()
    {
        GameManager gameManager = Singleton<GameManager>.Instance;
        if (gameManager == null || gameManager.SceneRoom == null)
        {
            return;
        }
        TileMap tileMap = gameManager.GroundTileMap;
        if (tileMap == null)
        {
            return;
        }

        var nodeByHash = new Dictionary<int, int>();
        var coords = new List<int[]>();
        // Tiles whose prefab is tagged Obst become no nodes; nodeByHash maps a tile's grid hash to
        // its node index, and coords keeps its grid x and z for the neighbour search below.
        for (int i = 0; i < tileMap.TileList.Count; i++)
        {
            Transform prefab = tileMap.TileSettingsList[tileMap.TileList[i].PrefabIdx].Prefab;
            if (prefab != null && prefab.CompareTag(Const.Tag.Obst))
            {
                continue;
            }
            int x, z;
            tileMap.GetPosition(i, out x, out z);
            nodeByHash[tileMap.GetHash(x, z)] = _nodes.Count;
            coords.Add(new[] { x, z });
            _nodes.Add(tileMap.transform.TransformPoint(tileMap.GetPosition(i)));
            _neighbours.Add(new List<int>());
        }

        for (int n = 0; n < _nodes.Count; n++)
        {
            for (int dx = -1; dx <= 1; dx++)
            {
                for (int dz = -1; dz <= 1; dz++)
                {
                    int other;
                    // All eight surrounding cells, diagonals included, are linked when they hold a
                    // node; the centre cell is skipped.
                    if ((dx != 0 || dz != 0)
                        && nodeByHash.TryGetValue(tileMap.GetHash(coords[n][0] + dx, coords[n][1] + dz), out other))
                    {
                        _neighbours[n].Add(other);
                    }
                }
            }
        }
    }

    private void BuildWaypointGraph()
    {
        PathTile[] tiles = FindObjectsOfType<PathTile>();
        var nodeByTile = new Dictionary<PathTile, int>();
        foreach (var tile in tiles)
        {
            nodeByTile[tile] = _nodes.Count;
            _nodes.Add(tile.transform.position);
            _neighbours.Add(new List<int>());
        }

        // Connections join both ways.
        foreach (var tile in tiles)
        {
            int a = nodeByTile[tile];
            foreach (var connection in tile.connections)
            {
                int b;
                // Null entries, tiles not found in the scene and links to itself are ignored, and
                // the Contains checks keep each pair listed once even when both tiles name each
                // other.
                if (connection != null && nodeByTile.TryGetValue(connection, out b) && a != b)
                {
                    if (!_neighbours[a].Contains(b))
                    {
                        _neighbours[a].Add(b);
                    }
                    if (!_neighbours[b].Contains(a))
                    {
                        _neighbours[b].Add(a);
                    }
                }
            }
        }
    }
}
