/*
 * Produces one value that blends a slow sine sway with a beat pulse. While the scene track plays,
 * the blend ratio climbs to full pulse over one second; otherwise it falls back to full sway over
 * one second.
 */
using UnityEngine;

public class SyncValue
{
	private float _swaySyncValue;
	private float _pulseSyncValue;

	private float _swayPulseRatio;
	public float Value;

	public void UpdateValues(float timer, float beatTimer)
	{
		// Sway spans 0 to 1 with a four-second period, since sin(π/2 × t) repeats every 4 s.
		_swaySyncValue = 0.5f + 0.5f*Mathf.Sin(Mathf.PI/2f*timer);
		_pulseSyncValue = Mathfx.Pulse(0f, 1f, beatTimer%1);

		if (Singleton<MusicManager>.Instance.SceneTrackIsPlaying())
		{
			if (_swayPulseRatio < 1f)
			{
				_swayPulseRatio += Time.deltaTime;
				if (_swayPulseRatio > 1f)
					_swayPulseRatio = 1f;
			}
		}
		else
		{
			if (_swayPulseRatio > 0f)
			{
				_swayPulseRatio -= Time.deltaTime;
				if (_swayPulseRatio < 0f)
					_swayPulseRatio = 0f;
			}
		}

		Value = _swaySyncValue*(1 - _swayPulseRatio) + _pulseSyncValue*_swayPulseRatio;
	}
}
