/*
 * The four compass sides of a room border, clockwise from North.
 */
using UnityEngine;

public enum RoomBorderOrientation
{
    North,
    East,
    South,
    West
}
