/*
 * Places an object carried by this AI directly below the drone and gives it the drone's rotation.
 */
using UnityEngine;

public class DroneController : AiController
{
	public override void UpdateCarriedObjectTransform(GameObject go)
	{
		if ( go != null )
		{
			Vector3 position = transform.position;

			if( BodyCollider != null )
			{
				// Moving down by half the body's height and then by half the carried collider's
				// height stacks the two objects vertically instead of overlapping them.
				position.y -= BodyCollider.bounds.extents.y;
			}

			if( go.GetComponent<Collider>() != null )
			{
				position.y -= go.GetComponent<Collider>().bounds.extents.y;
			}

			go.transform.position = position;
			go.transform.rotation = transform.rotation;
		}
	}
}
