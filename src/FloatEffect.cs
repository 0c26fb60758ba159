using System;
using UnityEngine;
using System.Linq;

/// <summary>
/// Bobs the object upward with music loudness. Each object gets a random height multiplier at
/// Start, and Update adds loudness to an offset that decays back toward the starting local height.
/// </summary>
public class FloatEffect : MonoBehaviour
{
	public float MinHeightMultiplier = 1;
	public float MaxHeightMultiplier = 6;

	private Vector3 _basePosition;
	private float _heightMultiplier;
	private float _currY;

	// Use this for initialization
	void Start()
	{
		_heightMultiplier = UnityEngine.Random.Range( MinHeightMultiplier, MaxHeightMultiplier );
		_basePosition     = transform.localPosition;
	}

	// Update is called once per frame
	void Update()
	{
		_currY += Mathf.Max( Singleton<MusicManager>.Instance.RmsValue, 0.0f ) * 4.0f * Time.deltaTime;
		// The offset loses deltaTime times itself each frame, so a steady RMS r settles near 4r.
		// The offset is then kept at zero or above.
		_currY -= Time.deltaTime * _currY;
		if( _currY < 0 )
		{
			_currY = 0;
		}

		Vector3 newPos = transform.localPosition;

		newPos.y = _basePosition.y + _currY * _heightMultiplier;
		
		transform.localPosition = newPos;
	}
}
