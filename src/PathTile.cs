/*
 * Component that keeps a list of connected PathTiles, hidden from the Inspector.
 */
using UnityEngine;
using System.Collections.Generic;


public class PathTile : MonoBehaviour
{
	[HideInInspector]
	public List<PathTile> connections = new List<PathTile>();
}
