using UnityEngine;

/// <summary>
/// Only holds prefab references; Start and Update do nothing.
/// </summary>
public class RoomGeneratorSettings : MonoBehaviour
{
    public GameObject GroundCollisionPrefab;
    public GameObject[] GroundTilePrefabs;
    public GameObject DoorPrefab;
    public GameObject BorderPrefab;
    public GameObject TreePrefab;

	public GameObject PlayerPlaceholder;

	// Use this for initialization
	void Start()
	{
	
	}
	
	// Update is called once per frame
	void Update()
	{
	
	}
}
