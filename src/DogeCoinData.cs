/*
 * Holds inspector settings for showing coins: the prefab, the offset between items in a row, the
 * active and inactive colours and scales, and the refill tween's duration and scale. It has no
 * behaviour of its own.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class DogeCoinData : MonoBehaviour
{
	/// <summary>
	/// FormerlySerializedAs lets data serialized under the listed name load into this field.
	/// </summary>
	[FormerlySerializedAs("BloodPrefab")]
	public GameObject				DogeCoinPrefab;

	[FormerlySerializedAs("BloodArrayPositionOffset")]
	public Vector3					DogeCoinArrayPositionOffset = new Vector3( 0.5f, 0, 0 );

	[FormerlySerializedAs("BloodActiveColor")]
	public Color					DogeCoinActiveColor = new Color( 1, 1, 1, 1 );

	[FormerlySerializedAs("BloodInactiveColor")]
	public Color					DogeCoinInactiveColor = new Color( 0.5f, 0.5f, 0.5f, 0.5f );

	public float					RefillTweenDuration	= 1.0f;
	public float					RefillTweenScale = 2.0f;
	public float					InactiveScale = 0.5f;
	public float					ActiveScale = 1.0f;
}
