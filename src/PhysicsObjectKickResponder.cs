/*
 * Throws a rigid body when kicked. Kicked is set and OnKick is invoked first, even when there is
 * no Rigidbody.
 */
using UnityEngine;
using System;

public class PhysicsObjectKickResponder : AbstractKickResponder
{
	public bool Kicked = false;
	public Action OnKick;

	private void Awake() 
	{
	}

	public override void Kick(Vector3 kickVelocity)
	{
		Kicked = true;
		if (OnKick != null)
			OnKick.Invoke();
		Rigidbody body = GetComponent<Rigidbody>();
		if (body != null)
		{
			// Translate moves the body half a unit along its local up axis.
			body.transform.Translate(0f, 0.5f, 0f); // little jump, for softly resting objects
			// The direction is the kick direction plus random horizontal jitter, renormalised,
			// then one unit up, all scaled by the kick speed. Example: kick (10,0,0) with no
			// jitter gives (10,10,0).
			body.velocity = ((new Vector3(UnityEngine.Random.Range(-1f, 1f), 0f, UnityEngine.Random.Range(-1f, 1f)) + kickVelocity.normalized).normalized + Vector3.up) * kickVelocity.magnitude;
			body.angularVelocity = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f)) * kickVelocity.magnitude * UnityEngine.Random.Range(0f, 1f);
		}
	}

	public override bool CanBeKicked() 
	{
		return true;
	}
}
