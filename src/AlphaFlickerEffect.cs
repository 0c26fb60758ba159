/*
 * Sets the alpha of the first child renderer's material colour from music loudness each frame,
 * between MinAlpha and MaxAlpha. Start stores the material's colour once, so Update keeps that
 * colour's RGB and only replaces its alpha.
 */
using UnityEngine;
using System.Linq;

public class AlphaFlickerEffect : MonoBehaviour
{
	public float					MinAlpha					= 0.05f;
	public float					MaxAlpha					= 0.3f;

	public string 					ColorShaderPropertyName	= "_Color";

	private Color					_baseMaterialColor;

	// Use this for initialization
	void Start()
	{
        // Reading renderer.material gives this object its own material instance, so the base
        // colour read here belongs to the same material that Update later writes.
        Renderer renderer = this.GetComponentInChildren<Renderer>();

        if (renderer != null)
        {

        	Material rendererMaterialInstance = renderer.material;

	        if (rendererMaterialInstance != null )
	        {
	        	_baseMaterialColor = rendererMaterialInstance.GetColor (ColorShaderPropertyName);
	        }
        }
	}
	
	// Update is called once per frame
	void Update()
	{
		// RMS is floored at zero, multiplied by 4 and clamped, so any RMS of 0.25 or more gives
		// full flicker. For example, RMS 0.1 gives 0.4, which gives alpha 0.05 + 0.25 * 0.4 = 0.15
		// with the defaults.
		float flickerAmount = Mathf.Clamp( Mathf.Max( Singleton<MusicManager>.Instance.RmsValue, 0.0f ) * 4.0f, 0, 1 );

        Renderer renderer = this.GetComponentInChildren<Renderer>();
        if ( renderer != null )
        {
        	Material rendererMaterialInstance = renderer.material;
	        if ( rendererMaterialInstance != null )
	        {
	        	// Each frame starts again from the stored colour, so only the alpha changes and
	        	// earlier writes have no effect on the result.
	        	Color targetColor = _baseMaterialColor;

		        targetColor.a = Mathf.Lerp ( MinAlpha, MaxAlpha, flickerAmount );

		        rendererMaterialInstance.SetColor( ColorShaderPropertyName, targetColor );
		    }
		}
	}
}
