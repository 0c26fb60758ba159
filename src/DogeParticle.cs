/*
 * Plays a coin sound for CoinPlayTime seconds after spawn, retriggering it every CoinPlayDelay
 * seconds and raising its pitch from a random start toward EndPitch.
 */
using UnityEngine;

public class DogeParticle : MonoBehaviour
{
	public AudioSource	CoinSound;
	public float		CoinPlayTime = 0.5f;
	public float		CoinPlayDelay = 0.05f;

	public float		StartPitchMin = 0.5f;
	public float		StartPitchMax = 1;
	public float		EndPitch = 1.9f;

	private float		_timer;
	private float		_lastPlayTime;
	private float		_startPitch;
	// Use this for initialization
	void				Start () 
	{
		_startPitch = Random.Range(StartPitchMin, StartPitchMax);
	}
	
	// Update is called once per frame
	void				Update () 
	{
		// Once the timer passes CoinPlayTime, no further retriggers happen and the pitch stays at
		// its last value.
		if (_timer < CoinPlayTime)
		{
			if (Time.timeSinceLevelLoad > _lastPlayTime + CoinPlayDelay)
			{
				_lastPlayTime = Time.timeSinceLevelLoad;
				CoinSound.Play();
			}
			// The pitch moves in a straight line from the start pitch: with a start of 0.5 and a
			// timer of 0.25 of 0.5, it becomes 0.5 + 1.4 * 0.5 = 1.2.
			CoinSound.pitch = _startPitch + (EndPitch - _startPitch) * _timer / CoinPlayTime;
			_timer += Time.deltaTime;
		}
	}
}
