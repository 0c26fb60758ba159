/*
 * While the scene track plays, drives a TwirlEffect from the music: its angle swings between
 * -MaxRotation and MaxRotation with TickTock, and its radius scales with loudness. Otherwise it
 * leaves the last values in place.
 */
using UnityEngine;

public class TwirlToMusic : MonoBehaviour
{
	public float MaxRotation = 30f;
	public float MaxScaleVolumeOffset = 0.25f;
	public float BaseRadius = 0.3f;
	public float ScaleSmoothFactor = 0.1f;

	private TwirlEffect _twirl;
	private float _scaleVel;
	private float _lastScale = 1f;

	private void Start()
	{
		_twirl = GetComponent<TwirlEffect>();
	}

	private void Update()
	{
		if (Singleton<MusicManager>.Instance.SceneTrackIsPlaying())
		{
			// Loudness maps to a scale factor; with the defaults this runs from 0.75 to 1.25 times
			// BaseRadius.
			var scale = Mathfx.Lerp(1f - MaxScaleVolumeOffset, 1f + MaxScaleVolumeOffset, Mathf.Clamp(Singleton<MusicManager>.Instance.RmsValue*3f+0.1f,0,1));
			var rotation = Mathf.Lerp(-MaxRotation, MaxRotation, Singleton<MusicManager>.Instance.TickTock);

			// Smoothing is spread over about 0.1 s and starts from the last frame's scale, so the
			// radius does not jump on every RMS spike.
			scale = Mathf.SmoothDamp(_lastScale, scale, ref _scaleVel, ScaleSmoothFactor);
			_lastScale = scale;

			_twirl.angle = rotation;
			_twirl.radius.x = BaseRadius*scale;
			_twirl.radius.y = BaseRadius*scale;
		}
	}
}
