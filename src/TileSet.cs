/*
 * Serializable tile-set data: a TileSet asset holds prefabs and named groups whose entries carry a
 * 0..1 chance.
 */
using System;
using UnityEngine;


[Serializable]
public class TileInfoGroup
{
    public string Name = "Empty Group";
    public TileInfo[] TileInfos;
}

[Serializable]
public class TileInfo
{
    [Range(0,1)]
    public float Chance = 1;
    [HideInInspector]
    public float NormalizedChance = 1;
    public Transform Prefab;
}

public class TileSet : ScriptableObject
{
    public Transform[] Prefabs;
    public TileInfoGroup[] TileInfoGroups;
}
