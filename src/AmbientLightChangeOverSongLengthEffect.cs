/*
 * While the scene track plays, fades the scene's global ambient light from its value at Awake
 * toward AmbientTargetColor, reaching the target at the end of the song.
 */
using UnityEngine;

public class AmbientLightChangeOverSongLengthEffect : MonoBehaviour
{
	public Color					AmbientTargetColor	= Color.black;

	private Color					_ambientBaseColor;

	void Awake()
	{
		// The starting colour is read in Awake, before any Update has written to the ambient
		// light.
		_ambientBaseColor	= RenderSettings.ambientLight;
	}

	// Use this for initialization
	void Start()
	{
	
	}
	
	// Update is called once per frame
	void Update()
	{
		if( Singleton<MusicManager>.Instance.SceneTrackIsPlaying() )
		{
			// When the track is not playing, the ambient light keeps its last value and is not
			// reset.
			float percentThroughTrack = Mathf.Clamp( Singleton<MusicManager>.Instance.PercentThroughSong, 0, 1 );

			RenderSettings.ambientLight = Color.Lerp( _ambientBaseColor, AmbientTargetColor, percentThroughTrack );
		}
	}
}
