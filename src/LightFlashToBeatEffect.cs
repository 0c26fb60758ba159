/*
 * While Active, flashes the Light on this object toward FlashColor, and optionally toward
 * FlashIntensity, by the game's beat sync value. When not Active it restores the colour and
 * intensity read at Start.
 */
using UnityEngine;

public class LightFlashToBeatEffect : MonoBehaviour
{
	public bool			Active;
	public bool			IntensityActive;

	public bool			LinkToVolume;

	public Color		FlashColor		= Color.white;
	public float		FlashIntensity	= 1.0f;

	private Color		_defaultLightColor;
	private float		_defaultIntensity;

	public bool			UseDoubleTimeValue = true;

	private float		_volumeLerp;

	// Use this for initialization
	void Start()
	{
		_defaultLightColor = GetComponent<Light>().color;
		_defaultIntensity = GetComponent<Light>().intensity;
	}
	
	// Update is called once per frame
	void Update()
	{
		if( Active )
		{
			// The double-time sync is used by default, and either value is used directly as the
			// blend amount.
			float syncValue = UseDoubleTimeValue ? Singleton<GameManager>.Instance.DoubleTimeSyncValue.Value : Singleton<GameManager>.Instance.SyncValue.Value;

			if( LinkToVolume )
			{
				// With LinkToVolume the flash is scaled by a smoothed loudness. The target is RMS
				// times 3 plus 0.1, clamped to 0..1, and SmoothStep with deltaTime * 10 moves
				// _volumeLerp part of the way toward it each frame, so sudden volume changes take
				// several frames to show.
				_volumeLerp = Mathf.SmoothStep( _volumeLerp, Mathf.Clamp( Singleton<MusicManager>.Instance.RmsValue * 3.0f + 0.1f, 0, 1 ), Time.deltaTime * 10.0f);
				syncValue *= _volumeLerp;
			}

			GetComponent<Light>().color = Color.Lerp( _defaultLightColor, FlashColor, syncValue);
			if( IntensityActive )
			{
				GetComponent<Light>().intensity = Mathf.Lerp( _defaultIntensity, FlashIntensity, syncValue);
			}
		}
		else
		{
			GetComponent<Light>().color = _defaultLightColor;
			// Intensity is written in either branch only when IntensityActive is set.
			if( IntensityActive )
			{
				GetComponent<Light>().intensity = _defaultIntensity;
			}
		}
	}
}
