/*
 * While the scene track plays, tints the sibling VoxelAnimController's material from white toward
 * TargetColor in proportion to how far playback is through the song.
 */
using UnityEngine;

public class ColorChangeOverSongLengthEffect : MonoBehaviour
{
	public Color					TargetColor	= Color.white;

	private VoxelAnimController		_voxelAnimController;

	/// <summary>
	/// The starting colour is fixed at white and never read from the material, so any earlier tint
	/// is replaced on the first playing frame.
	/// </summary>
	private Color					_baseColor	= Color.white;

	// Use this for initialization
	void Start()
	{
		_voxelAnimController	= GetComponent<VoxelAnimController>();
	}
	
	// Update is called once per frame
	void Update()
	{
		if( Singleton<MusicManager>.Instance.SceneTrackIsPlaying() )
		{
			float percentThroughTrack = Mathf.Clamp( Singleton<MusicManager>.Instance.PercentThroughSong, 0, 1 );

			Color newColor = Color.Lerp( _baseColor, TargetColor, percentThroughTrack );

			_voxelAnimController.SetMaterialColor( newColor );
		}
	}
}
