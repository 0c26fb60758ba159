/*
 * Sets the global ambient light to AmbientBaseColor on Awake, then, while the scene track plays,
 * blends it toward AmbientTargetColor by music loudness.
 */
using UnityEngine;

public class AmbientLightMusicEffect : MonoBehaviour
{
	public Color					AmbientBaseColor	= Color.white;
	public Color					AmbientTargetColor	= Color.white;

	void Awake()
	{
		RenderSettings.ambientLight = AmbientBaseColor;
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
			// RMS is tripled and offset by 0.1 before clamping. Silence therefore still gives a
			// 0.1 blend, and any RMS of 0.3 or more reaches the target.
			float rmsValue = Mathf.Clamp( Singleton<MusicManager>.Instance.RmsValue * 3.0f + 0.1f, 0, 1 );

			RenderSettings.ambientLight = Color.Lerp( AmbientBaseColor, AmbientTargetColor, rmsValue );
		}
	}
}
