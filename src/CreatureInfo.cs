/*
 * One spawn entry: a prefab and how many copies CreatureManager creates.
 */
using System;
using UnityEngine;

[Serializable]
public class CreatureInfo
{
    public GameObject Prefab;
    public int SpawnCount;
}
