/*
 * Passes kicks to the EntityController on the same object and accepts them only while its Health
 * is above zero.
 */
using UnityEngine;

public class EntityKickResponder : AbstractKickResponder
{
	EntityController _entity;

	private void Awake()
	{
		_entity = gameObject.GetComponent<EntityController>();
	}

	public override void Kick(Vector3 kickVelocity) 
	{
		_entity.ReceiveKick(kickVelocity);
	}

	public override bool CanBeKicked() 
	{
		return _entity.Health > 0;
	}
}
