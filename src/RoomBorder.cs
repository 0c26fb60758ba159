/// <summary>
/// Helpers for the sides of a room.
/// </summary>
public static class RoomBorder
{
    /// <summary>
    /// The side facing the given one: North-South, East-West.
    /// </summary>
    public static RoomBorderOrientation GetOpposingOrientation(RoomBorderOrientation orientation)
    {
        switch (orientation)
        {
            case RoomBorderOrientation.North:
                return RoomBorderOrientation.South;
            case RoomBorderOrientation.South:
                return RoomBorderOrientation.North;
            case RoomBorderOrientation.East:
                return RoomBorderOrientation.West;
            default:
                return RoomBorderOrientation.East;
        }
    }
}
