/*
 * Base for components that take a kick velocity and report whether they accept kicks.
 */
using UnityEngine;

public abstract class AbstractKickResponder : MonoBehaviour
{
	public abstract void Kick(Vector3 kickVelocity);
	public abstract bool CanBeKicked();
}
