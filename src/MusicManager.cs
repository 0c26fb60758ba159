using UnityEngine;

/// <summary>
/// Plays one track at a time and reports its beat, progress and loudness. When the scene track
/// ends by itself, GameManager is told through TrackComplete.
/// </summary>
public class MusicManager : Singleton<MusicManager>
{
    private const int RmsSampleCount = 1024;

    public float BeatsPerSecond = 2f;

    private AudioSource _currentTrack;
    private float _beatOffset;
    private bool _sceneTrackWasPlaying;
    private float[] _samples = new float[RmsSampleCount];

    public AudioSource SceneTrack { get; private set; }

    public float RmsValue { get; private set; }

    public float TimeInBeats
    {
        get
        {
            if (_currentTrack == null)
            {
                return 0f;
            }
            return _currentTrack.time * BeatsPerSecond + _beatOffset;
        }
    }

    public int BeatCount
    {
        get { return Mathf.FloorToInt(TimeInBeats); }
    }

    /// <summary>
    /// Goes 0 to 1 over one beat and back over the next.
    /// </summary>
    public float TickTock
    {
        get { return Mathf.PingPong(TimeInBeats, 1f); }
    }

    public float PercentThroughSong
    {
        get
        {
            if (_currentTrack == null || _currentTrack.clip == null || _currentTrack.clip.length <= 0f)
            {
                return 0f;
            }
            return _currentTrack.time / _currentTrack.clip.length;
        }
    }

    /// <summary>
    /// Stops the playing track and plays this one, with no beat offset.
    /// </summary>
    public void PlayTrack(AudioSource source)
    {
        if (_currentTrack != null)
        {
            _currentTrack.Stop();
        }
        // A track stopped here did not end by itself.
        _sceneTrackWasPlaying = false;
        _beatOffset = 0f;

        _currentTrack = source;
        if (_currentTrack != null)
        {
            _currentTrack.Play();
        }
    }

    public void PlaySceneTrack(AudioSource source, float beatOffset)
    {
        PlayTrack(source);
        SceneTrack = source;
        _beatOffset = beatOffset;
        _sceneTrackWasPlaying = SceneTrackIsPlaying();
    }

    public void SetPitch(float pitch)
    {
        if (_currentTrack != null)
        {
            _currentTrack.pitch = pitch;
        }
    }

    public bool TrackIsPlaying()
    {
        return _currentTrack != null && _currentTrack.isPlaying;
    }

    public bool SceneTrackIsPlaying()
    {
        return SceneTrack != null && SceneTrack == _currentTrack && SceneTrack.isPlaying;
    }

    private void Update()
    {
        RmsValue = 0f;
        if (TrackIsPlaying())
        {
            _currentTrack.GetOutputData(_samples, 0);
            float sum = 0f;
            for (int i = 0; i < _samples.Length; i++)
            {
                sum += _samples[i] * _samples[i];
            }
            RmsValue = Mathf.Sqrt(sum / _samples.Length);
        }

        // Playing last frame and not now, without PlayTrack stopping it: the track ran out.
        bool sceneTrackRanOut = _sceneTrackWasPlaying && !SceneTrackIsPlaying();
        _sceneTrackWasPlaying = SceneTrackIsPlaying();
        if (sceneTrackRanOut)
        {
            var gameManager = Singleton<GameManager>.Instance;
            if (gameManager != null)
            {
                gameManager.TrackComplete();
            }
        }
    }
}
