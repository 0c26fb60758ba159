/*
 * Flashes random glitch textures through the ScreenOverlay once the scene track passes
 * GlitchStartPercentThroughSong, with gaps that shrink toward the end of the song. A main timer
 * decides when a glitch starts and picks the next gap and show time. A second timer hides the
 * overlay once the show time has passed. Stopping the track hides any glitch on screen, but the
 * main timer keeps its count.
 */
using System;
using UnityEngine;
using System.Linq;

[RequireComponent(typeof(ScreenOverlay))]
public class GlitchScreenOverlayEffect : MonoBehaviour
{
    private ScreenOverlay _screenOverlay;

    /// <summary>
    /// The next gap starts at zero, so the first glitch appears on the first frame after the start
    /// threshold is passed.
    /// </summary>
    private float         _timeToNextGlitch;
    private float         _glitchTimer;
    private float         _glitchShowTimer;
    private float         _glitchShowTime;
    private bool          _showingGlitch;

    public Texture2D[]    _glitchTextures;

    public float          GlitchStartPercentThroughSong = 0.65f;

    public float          TimeBetweenGlitchesStartMin = 5.0f;
    public float          TimeBetweenGlitchesStartMax = 10.0f;
    public float          TimeBetweenGlitchesEndMin = 1.0f;
    public float          TimeBetweenGlitchesEndMax = 2.0f;

    public float          GlitchShowTimeMin = 0.05f;
    public float          GlitchShowTimeMax = 0.2f;

    // Use this for initialization
    void Start()
    {
	    _screenOverlay = GetComponent<ScreenOverlay>();
		_screenOverlay.enabled = false;
    }


    // Update is called once per frame
    void Update()
    {
	    if( Singleton<MusicManager>.Instance.SceneTrackIsPlaying() )
	    {
		    //Handle the main glitch timer
		    if( Singleton<MusicManager>.Instance.PercentThroughSong > GlitchStartPercentThroughSong )
		    {
		    	_glitchTimer += Time.deltaTime;

			    if( _glitchTimer > _timeToNextGlitch )
			    {
				    //Show a random glitch texture
				    _screenOverlay.enabled		= true;
				    // Random.Range with int bounds excludes the upper bound, so every texture in
				    // the array can be chosen. The array must not be empty.
				    _screenOverlay.texture		= _glitchTextures[UnityEngine.Random.Range(0, _glitchTextures.Count())];
				    _showingGlitch 				= true;

				    //Perform new calcs for timer value
				    float endSectionLength = 1.0f - GlitchStartPercentThroughSong;
				    if( endSectionLength > 0 )
				    {
					    // Progress through the final section runs from 0 to 1. For example, with
					    // the default 0.65 start, a point 82.5% through the song gives 0.5, which
					    // gives gaps between 3 and 6 seconds.
					    float endSectionProgress = ( Singleton<MusicManager>.Instance.PercentThroughSong - GlitchStartPercentThroughSong ) / endSectionLength;

					    // Subtracting the gap instead of zeroing the timer carries the overshoot
					    // into the next gap, so frame timing does not stretch the intervals.
					    _glitchTimer -= _timeToNextGlitch;

					    _timeToNextGlitch = UnityEngine.Random.Range( Mathf.Lerp( TimeBetweenGlitchesStartMin, TimeBetweenGlitchesEndMin, endSectionProgress ), Mathf.Lerp( TimeBetweenGlitchesStartMax, TimeBetweenGlitchesEndMax, endSectionProgress ) );
					    _glitchShowTime = UnityEngine.Random.Range( GlitchShowTimeMin, GlitchShowTimeMax );
				    }
			    }
		    }
	    
	    	//Handle the subglitch
		    if( _screenOverlay.texture != null && _showingGlitch )
		    {
			    // This timer counts only while a glitch is on screen and returns to zero each time
			    // one is hidden.
			    _glitchShowTimer += Time.deltaTime;
			    if( _glitchShowTimer > _glitchShowTime )
			    {
				    _screenOverlay.enabled		= false;
				    _screenOverlay.texture		= null;
				    _glitchShowTimer			= 0;
				    _showingGlitch 				= false;
			    }
		    }
	    }
	    else
	    {
		    // Stopping the track hides any glitch being shown.
		    _screenOverlay.enabled		= false;
		    _screenOverlay.texture		= null;
		    _glitchShowTimer			= 0;
		    _showingGlitch 				= false;
	    }
    }
}
