/*
 * Water trigger volume. Props that enter become triggers with drag 0.5, and on exit they turn
 * solid again with drag set to 0. The player is told through EnterWater and ExitWater.
 */
using UnityEngine;

public class WaterComponent : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}

	private void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.CompareTag(Const.Tag.Prop))
		{
			// Turning the prop's collider into a trigger lets it pass through solid geometry while
			// the higher drag slows it.
			other.gameObject.GetComponent<Collider>().isTrigger = true;
			other.gameObject.GetComponent<Rigidbody>().drag = 0.5f;
		}
        else if (other.gameObject.CompareTag(Const.Tag.Player))
        {
            other.gameObject.GetComponent<PlayerController>().EnterWater();
        }
	}

	private void OnTriggerExit(Collider other)
	{
		if (other.gameObject.CompareTag(Const.Tag.Prop))
		{
			other.gameObject.GetComponent<Collider>().isTrigger = false;
			other.gameObject.GetComponent<Rigidbody>().drag = 0f;
		}
        else if (other.gameObject.CompareTag(Const.Tag.Player))
        {
            other.gameObject.GetComponent<PlayerController>().ExitWater();
        }
	}
}
