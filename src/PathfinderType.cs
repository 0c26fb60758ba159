/// <summary>
/// Selects grid-based or waypoint-based pathfinding; GridBased is value 0.
/// </summary>
public enum PathfinderType
{
    GridBased,
    WaypointBased
}
