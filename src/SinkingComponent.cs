/*
 * Moves the object by SinkVelocity every second, one unit down by default.
 */
using UnityEngine;

public class SinkingComponent : MonoBehaviour
{
	public Vector3 SinkVelocity = -Vector3.up;

	private void Start()
	{
	}

	private void Update()
	{
		transform.position = transform.position + SinkVelocity*Time.deltaTime;
	}
}
