/*
 * Builds a palette of ColorCount colours at Start, with white first. Each frame it picks a colour
 * between neighbouring palette entries by music loudness, with louder sound moving further along
 * the list, and applies it to the VoxelAnimController's material.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ColorFlashEffect : MonoBehaviour
{
	private VoxelAnimController _voxelAnimController;

	public int 					ColorCount	= 5;

	private readonly List<Color>	_colorList	= new List<Color>();

	// Use this for initialization
	void Start()
	{
		_voxelAnimController = GetComponent<VoxelAnimController>();

		for( int i = 0; i < ColorCount; ++i )
		{
			if( i == 0 )
			{
				_colorList.Add( Color.white );
			}
			else
			{
				// Each non-white colour has one channel at 1, one random in 0..1, and one drawn
				// from a band that falls as the index rises (0.6 to 0.8 for ColorCount 5 and i 2).
				// Sorting on random keys shuffles the three, so the channel fixed at 1 can land in
				// any position.
				List<float> rgbList = (
					                      from channel in new List<float>
					                      {
						                      UnityEngine.Random.Range( 1 - i * (1.0f / ColorCount), 1 - i * (0.5f / ColorCount) ),
						                      UnityEngine.Random.Range( 0f, 1f ),
						                      1.0f
					                      } orderby UnityEngine.Random.value select channel
				                      ).ToList();

				_colorList.Add( new Color( rgbList[0], rgbList[1], rgbList[2] ) );
			}
		}
	}

	// Update is called once per frame
	void Update()
	{
		// Clamping at .999 keeps the ceiling index below at most ColorCount - 1, which requires
		// ColorCount to still match the list built in Start. For example, RMS 0.15 with 5 colours
		// gives 0.6, then t = 2.4, which blends entries 2 and 3 by 0.4.
		float flickerAmount = Mathf.Clamp( Mathf.Max( Singleton<MusicManager>.Instance.RmsValue, 0.0f ) * 4.0f, 0, .999f );

		float t = flickerAmount * (ColorCount - 1);
		int firstColorIndex = Mathf.FloorToInt( t );
		int secondColorIndex = Mathf.CeilToInt( t );

		Color firstColor = _colorList[firstColorIndex];
		Color secondColor = _colorList[secondColorIndex];

		Color finalColor = Color.Lerp( firstColor, secondColor, t % 1f );

		_voxelAnimController.SetMaterialColor( finalColor );
	}
}
