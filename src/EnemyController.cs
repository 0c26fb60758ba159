/*
 * An AI controller whose per-frame update only runs the base AiController update.
 */
using UnityEngine;

public class EnemyController : AiController
{
	public override void Update()
	{
		base.Update();
	}
}
