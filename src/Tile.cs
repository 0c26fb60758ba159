/*
 * Serializable data: X and Z positions, a prefab index and a rotation direction.
 */
using System;
using UnityEngine;

[Serializable]
public class Tile
{
	public int TilePosX;
	public int TilePosZ;
	public int PrefabIdx;
	public int RotationDirection;
}
