using UnityEngine;

public class Door : MonoBehaviour
{
	/// <summary>
	/// Hidden from the inspector, so these two are expected to be assigned from code.
	/// </summary>
	[HideInInspector]
	public RoomBorderOrientation	Orientation;

	[HideInInspector]
	public Room						ConnectingRoom;

	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
	}
}
