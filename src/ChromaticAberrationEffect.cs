using UnityEngine;

/// <summary>
/// Sets the chromatic aberration of the Vignetting on this object from the game's beat sync values
/// while the scene track plays, and sets it to zero otherwise. RequireComponent makes sure the
/// Vignetting that Start looks up is present.
/// </summary>
[RequireComponent(typeof(Vignetting))]
public class ChromaticAberrationEffect : MonoBehaviour
{
	public float					MinChromaticAberration		= 0;
	public float					MaxChromaticAberration		= 4;

	private Vignetting				_vignetting;

	// Use this for initialization
	void Start()
	{
		_vignetting	= GetComponent<Vignetting>();
	}
	
	// Update is called once per frame
	void Update()
	{
		if( Singleton<MusicManager>.Instance.SceneTrackIsPlaying() )
		{
			// The half-time sync term scales each bound by 0.375 and the regular sync term by
			// 0.125, so the two terms together span half of the Min to Max range (0 to 2 with the
			// defaults).
			float chromaticAberration = Mathfx.Lerp (MinChromaticAberration * 0.375f, MaxChromaticAberration * 0.375f, Singleton<GameManager>.Instance.HalfTimeSyncValue.Value ) + Mathfx.Lerp ( MinChromaticAberration * 0.125f, MaxChromaticAberration * 0.125f, Singleton<GameManager>.Instance.SyncValue.Value );

			_vignetting.chromaticAberration = chromaticAberration;
		}
		else
		{
			_vignetting.chromaticAberration = 0;
		}
	}
}
