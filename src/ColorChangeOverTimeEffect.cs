/*
 * Tints the VoxelAnimController's material from white toward TargetColor. Progress is its own
 * elapsed-time counter divided by the scene track clip's length, so it advances whenever a scene
 * track is assigned, whether or not the track is playing.
 */
using UnityEngine;

public class ColorChangeOverTimeEffect : MonoBehaviour
{
	public Color					TargetColor	= Color.white;

	private VoxelAnimController		_voxelAnimController;
	private float					_timer;

	private Color					_baseColor	= Color.white;

	// Use this for initialization
	void Start()
	{
		_voxelAnimController	= GetComponent<VoxelAnimController>();
	}
	
	// Update is called once per frame
	void Update()
	{
		if ( Singleton<SceneInfo>.Instance.SceneTrack != null )
		{
			// The timer advances only while SceneTrack is set and is never reset, so after the
			// clip length has passed the colour stays at TargetColor. For example, 30 s into a 120
			// s clip gives 0.25.
			_timer += Time.deltaTime;

			float percentThroughTrack = Mathf.Clamp( _timer / Singleton<SceneInfo>.Instance.SceneTrack.clip.length, 0, 1 );

			Color newColor = Color.Lerp( _baseColor, TargetColor, percentThroughTrack );

			_voxelAnimController.SetMaterialColor( newColor );
		}
	}
}
