/*
 * Rocks the object about its local Z axis by the game's sync values, on top of the rotation it had
 * at Start, and pulses its uniform scale with music loudness.
 */
using UnityEngine;

public class WaveyRotateEffect : MonoBehaviour
{
	public float MaxRotation = 7.5f;

	private Quaternion	_baseRotation;

	// Use this for initialization
	void Start()
	{
		_baseRotation = transform.localRotation;
	}
	
	// Update is called once per frame
	void Update()
	{
		float scale		= Mathfx.Lerp (0.975f, 1.025f, Mathf.Clamp( Singleton<MusicManager>.Instance.RmsValue * 3.0f + 0.1f, 0, 1));

		// The half-time term spans 37.5% of MaxRotation each way and the regular term 12.5%. With
		// both sync values in 0..1, the angle stays within half of MaxRotation either side, which
		// is ±3.75 degrees by default.
		float currentRotationZ = Mathfx.Lerp( -MaxRotation * 0.375f, MaxRotation * 0.375f, Singleton<GameManager>.Instance.HalfTimeSyncValue.Value) + Mathfx.Lerp( -MaxRotation * 0.125f, MaxRotation * 0.125f, Singleton<GameManager>.Instance.SyncValue.Value);

		Quaternion additionalRotation = Quaternion.AngleAxis(currentRotationZ, Vector3.forward);
		// The extra rotation is applied in the object's own frame. Recomputing from the stored
		// base each frame stops the rotation from building up.
		transform.localRotation = _baseRotation * additionalRotation;

		transform.localScale = new Vector3( scale, scale, scale );
	}
}
