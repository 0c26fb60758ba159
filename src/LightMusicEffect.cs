/*
 * Whenever a track is playing, blends the Light's colour and intensity from their starting values
 * toward TargetColor and TargetIntensity by music loudness.
 */
using UnityEngine;

public class LightMusicEffect : MonoBehaviour
{
	public Color	TargetColor		= Color.red;
	public float	TargetIntensity	= 0.5f;
	public float 	RMSMultiplier = 3.0f;

	private Color					_baseColor;
	private float					_baseIntensity;

	private Light					_light;

	void Awake()
	{
	}

	// Use this for initialization
	void Start()
	{
		_light = gameObject.GetComponent<Light>();

		if( _light != null )
		{
			_baseColor		= _light.color;
			_baseIntensity	= _light.intensity;
		}
	}
	
	// Update is called once per frame
	void Update()
	{
		// This is gated by TrackIsPlaying, not by the SceneTrackIsPlaying check used by the
		// song-length effects.
		if( Singleton<MusicManager>.Instance.TrackIsPlaying() )
		{
			// With the default multiplier of 3, silence still blends 0.1 of the way and any RMS of
			// 0.3 or more reaches the targets. For example, RMS 0.1 gives 0.4.
			float rmsValue = Mathf.Clamp( Singleton<MusicManager>.Instance.RmsValue * RMSMultiplier + 0.1f, 0, 1 );

			if( _light != null )
			{
				Color newColor = Color.Lerp( _baseColor, TargetColor, rmsValue );

				_light.color = newColor;

				float newIntensity = Mathf.Lerp( _baseIntensity, TargetIntensity, rmsValue );

				_light.intensity = newIntensity;
			}
		}
	}
}
