/*
 * Sets the alpha of an assigned GUITexture and RawImage from music loudness each frame, keeping
 * their current RGB.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiAlphaFlickerEffect : MonoBehaviour
{
	public GUITexture 	GuiTexture;
	public RawImage		RawImage;

	public float MinAlpha	= 0.05f;
	public float MaxAlpha	= 0.3f;

	// Use this for initialization
	void Start()
	{

	}
	
	// Update is called once per frame
	void Update()
	{
		// Negative RMS is floored at zero, and the rest is tripled and clamped. For example, RMS
		// 0.1 gives alpha 0.05 + 0.25 * 0.3 = 0.125 with the defaults.
		float rmsValue = Mathf.Clamp( Mathf.Max( Singleton<MusicManager>.Instance.RmsValue, 0.0f ) * 3.0f, 0, 1 );

		if ( GuiTexture != null )
		{
			GuiTexture.color = new Color( GuiTexture.color.r, GuiTexture.color.g, GuiTexture.color.b, Mathf.Lerp ( MinAlpha, MaxAlpha, rmsValue ) );
		}

		if ( RawImage != null )
		{
			RawImage.color = new Color( RawImage.color.r, RawImage.color.g, RawImage.color.b, Mathf.Lerp ( MinAlpha, MaxAlpha, rmsValue ) );
		}
	}
}
