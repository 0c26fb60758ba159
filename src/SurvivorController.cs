/*
 * AI survivor that holds a carried object in front of its body, rotated to match its own facing.
 */
using UnityEngine;

public class SurvivorController : AiController
{

    public SphereCollider ViewCollider;

    public override void UpdateCarriedObjectTransform(GameObject go)
    {
        if (go != null)
        {
			Vector3 position = transform.position;
			
			if (BodyCollider != null) 
			{
				// Raises the item to 60% of the body's half height and pushes it to the body's
				// front face, then further out by the item's own depth.
				position.y += BodyCollider.bounds.extents.y * 0.6f;
				position += transform.forward * BodyCollider.bounds.extents.z;
			}
			
			if (go.GetComponent<Collider>() != null)
                position += transform.forward * go.GetComponent<Collider>().bounds.extents.z;

            go.transform.position = position;
            go.transform.rotation = transform.rotation;
        }
    }

}
