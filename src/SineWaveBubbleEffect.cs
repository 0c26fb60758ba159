/*
 * Pulses a uniform scale between MinScale and MaxScale by music loudness. It passes the scale to
 * ScaleAction when one is set, and otherwise applies it to this transform's local scale.
 */
using System;
using UnityEngine;

public class SineWaveBubbleEffect : MonoBehaviour
{
	public float	MinScale	= 0.975f;
	public float	MaxScale	= 1.025f;

	public Action<Vector3> ScaleAction;


	// Use this for initialization
	void Start()
	{
	
	}
	
	// Update is called once per frame
	void Update()
	{
		// The blend amount is RMS times 3 plus 0.1, clamped to 0..1, so silence still gives a size
		// a little above MinScale.
		float scale		= Mathfx.Lerp (MinScale, MaxScale, Mathf.Clamp( Singleton<MusicManager>.Instance.RmsValue * 3.0f + 0.1f, 0, 1));

		if( ScaleAction != null )
		{
			ScaleAction( new Vector3( scale, scale, scale ) );
		}
		else
		{
			transform.localScale = new Vector3( scale, scale, scale );
		}
	}
}
