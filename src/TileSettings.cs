/*
 * Serializable pair of a prefab Transform and a persistence flag.
 */
using System;
using UnityEngine;

[Serializable]
public class TileSettings
{
	public Transform Prefab;
	public bool Persistent;
}
