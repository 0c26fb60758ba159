using UnityEngine;
using System.Linq;

/// <summary>
/// Sets the alpha of the required GUITexture from music loudness each frame, keeping the RGB
/// captured at Start.
/// </summary>
[RequireComponent(typeof(GUITexture))]
public class VideoAlphaEffect : MonoBehaviour
{
	private	Color	_baseColor;

	public	float	MinAlpha	= 0.1f;
	public	float	MaxAlpha	= 0.3f;

	// Use this for initialization
	void Start()
	{
		if( GetComponent<GUITexture>() != null )
		{
			_baseColor = GetComponent<GUITexture>().color;
		}
	}
	
	// Update is called once per frame
	void Update()
	{
		// RMS is floored at zero, quadrupled and clamped to 1. For example, RMS 0.125 gives 0.5,
		// which gives alpha 0.2 with the defaults.
		float rmsValue = Mathf.Clamp( Mathf.Max( Singleton<MusicManager>.Instance.RmsValue, 0.0f ) * 4.0f, 0, 1 );

		Color calculatedColor = _baseColor;
		calculatedColor.a = Mathf.Lerp ( MinAlpha, MaxAlpha, rmsValue );

		GetComponent<GUITexture>().color = calculatedColor;
	}
}
