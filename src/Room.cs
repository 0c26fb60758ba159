using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A piece of level: its tile maps, doors to neighbouring rooms and an optional player spawn.
/// </summary>
public class Room : MonoBehaviour
{
    public GameObject PlayerSpawn;
    public List<Door> DoorList = new List<Door>();
    public TileMap GroundTileMap;
    public TileMap PlaceableTileMap;

    /// <summary>
    /// The ground map's bounds (rect y is world z) moved by the map's world x and z.
    /// </summary>
    public Rect GroundBounds
    {
        get
        {
            if (GroundTileMap == null)
            {
                return new Rect();
            }
            Rect bounds = GroundTileMap.Bounds;
            Vector3 mapPos = GroundTileMap.transform.position;
            return new Rect(bounds.x + mapPos.x, bounds.y + mapPos.z, bounds.width, bounds.height);
        }
    }
}
