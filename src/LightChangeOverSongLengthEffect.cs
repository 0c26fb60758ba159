/*
 * While the scene track plays, blends the Light on this object from its starting colour and range
 * toward TargetColor and TargetRange as the song progresses.
 */
using UnityEngine;

public class LightChangeOverSongLengthEffect : MonoBehaviour
{
	public float					TargetRange	= 10.0f;
	public Color					TargetColor	= Color.black;

	private Color					_baseColor;
	private float					_baseRange;

	private Light					_light;

	void Awake()
	{
	}

	// Use this for initialization
	void Start()
	{
		// Base values are read once here. While the track plays, any later change to the light's
		// colour or range made elsewhere is overwritten.
		_light = gameObject.GetComponent<Light>();

		if( _light != null )
		{
			_baseColor	= _light.color;
			_baseRange	= _light.range;
		}
	}
	
	// Update is called once per frame
	void Update()
	{
		if( Singleton<MusicManager>.Instance.SceneTrackIsPlaying() )
		{
			float percentThroughTrack = Mathf.Clamp( Singleton<MusicManager>.Instance.PercentThroughSong, 0, 1 );

			if( _light != null )
			{
				Color newColor = Color.Lerp( _baseColor, TargetColor, percentThroughTrack );

				_light.color	= newColor;
				// For example, halfway through the song, a starting range of 20 and the default
				// target of 10 give a range of 15. Without a Light the component does nothing.
				_light.range	= Mathf.Lerp(_baseRange, TargetRange, percentThroughTrack);
			}
		}
	}
}
