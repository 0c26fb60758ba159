// Stand-in for Unity's AudioClip and AudioSource: sample data and play state only, nothing is heard.
// A playing source's time advances in real time (Host.Step calls AudioSource.AdvanceAll).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Interleaved float sample data (frames * channels) with a name, like an imported sound.</summary>
    public class AudioClip : Object
    {
        internal float[] _data = new float[0];
        private int _samples;
        internal int _channels = 1;
        private int _frequency = 44100;

        /// <summary>Sample frames in the clip (one frame holds a value for each channel).</summary>
        public int samples
        {
            get { return _samples; }
        }

        public int frequency
        {
            get { return _frequency; }
        }

        public float length
        {
            get { return (float)_samples / _frequency; }
        }

        /// <summary>A silent clip of lengthSamples frames; stream makes no difference here.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            var clip = new AudioClip();
            clip.name = name;
            clip._samples = lengthSamples;
            clip._channels = channels;
            clip._frequency = frequency;
            clip._data = new float[lengthSamples * channels];
            return clip;
        }

        /// <summary>
        /// Writes interleaved samples starting at frame offsetSamples; a write past the end wraps
        /// to the start of the clip.
        /// </summary>
        public bool SetData(float[] data, int offsetSamples)
        {
            for (int i = 0; i < data.Length; i++)
            {
                _data[(offsetSamples * _channels + i) % _data.Length] = data[i];
            }
            return true;
        }
    }

    /// <summary>
    /// Plays a clip in real time: time advances by the unscaled frame time times pitch while playing; the end of
    /// the clip wraps when loop is set, else the source stops with time back to 0.
    /// </summary>
    public class AudioSource : Behaviour
    {
        private static readonly List<AudioSource> s_playing = new List<AudioSource>();

        public bool loop;
        public float pitch = 1f;
        private AudioClip _clip;
        private float _volume = 1f;

        [NonSerialized] private bool _playing;
        [NonSerialized] private bool _paused;
        [NonSerialized] private double _time;
        [NonSerialized] private float _delay;
        [NonSerialized] private bool _wrapped;

        public AudioClip clip
        {
            get { return _clip; }
            set
            {
                if (value != _clip)
                {
                    // A new clip starts from its beginning; a playing source stops as in Unity.
                    Stop();
                    _clip = value;
                }
            }
        }

        /// <summary>0..1, as Unity clamps it.</summary>
        public float volume
        {
            get { return _volume; }
            set { _volume = Mathf.Clamp01(value); }
        }

        /// <summary>Play position in seconds (0 when stopped).</summary>
        public float time
        {
            get { return (float)_time; }
        }

        /// <summary>True from Play (or PlayDelayed, delay included) until Stop, Pause or the end of a clip that does not loop.</summary>
        public bool isPlaying
        {
            get { return _playing && !_paused; }
        }

        /// <summary>Plays the clip from the start. Does nothing without a clip.</summary>
        public void Play()
        {
            PlayDelayed(0f);
        }

        /// <summary>Like Play, but sound starts after delay seconds of game time.</summary>
        public void PlayDelayed(float delay)
        {
            if (_clip == null)
            {
                return;
            }
            _time = 0;
            _playing = true;
            _paused = false;
            _delay = Math.Max(0f, delay);
            _wrapped = false;
            if (!s_playing.Contains(this))
            {
                s_playing.Add(this);
            }
        }

        public void Stop()
        {
            _playing = false;
            _paused = false;
            _time = 0;
            _delay = 0f;
            _wrapped = false;
            s_playing.Remove(this);
        }

        /// <summary>Halts playing and keeps the time, for UnPause.</summary>
        public void Pause()
        {
            _paused = true;
        }

        public void UnPause()
        {
            _paused = false;
        }

        /// <summary>
        /// Fills samples with the channel's clip samples that end at the play position (the last
        /// entry is the frame just before it), times volume. Zeros when not playing, and for
        /// frames before the start of the clip (unless a looping clip has already wrapped, when
        /// they come from its end).
        /// </summary>
        public void GetOutputData(float[] samples, int channel)
        {
            Array.Clear(samples, 0, samples.Length);
            if (!isPlaying || _delay > 0f)
            {
                return;
            }
            int total = _clip.samples;
            int pos = (int)(_time * _clip.frequency);
            int n = samples.Length;
            for (int i = 0; i < n; i++)
            {
                int frame = pos - n + i;
                if (frame < 0)
                {
                    if (!(loop && _wrapped))
                    {
                        continue;
                    }
                    frame = ((frame % total) + total) % total;
                }
                samples[i] = _clip._data[frame * _clip._channels + channel] * _volume;
            }
        }

        private void Advance(float dt)
        {
            if (_paused)
            {
                return;
            }
            if (_delay > 0f)
            {
                _delay -= dt;
                if (_delay > 0f)
                {
                    return;
                }
                // The part of the frame left after the delay is played.
                dt = -_delay;
                _delay = 0f;
            }
            double len = _clip.length;
            _time += (double)dt * pitch;
            if (_time >= len)
            {
                if (loop)
                {
                    _time %= len;
                    _wrapped = true;
                }
                else
                {
                    Stop();
                }
            }
        }

        /// <summary>
        /// Host.Step: advances every playing source on an active scene object by dt (scaled game
        /// time). A playing source that is disabled, destroyed or no longer on an active scene
        /// object stops, as Unity stops a disabled source.
        /// </summary>
        internal static void AdvanceAll(float dt)
        {
            AudioSource[] active = Object.FindObjectsOfType<AudioSource>();
            foreach (var source in s_playing.ToArray())
            {
                if (Array.IndexOf(active, source) < 0 || !source.enabled)
                {
                    source.Stop();
                }
                else
                {
                    source.Advance(dt);
                }
            }
        }

        /// <summary>Host.Reset: stops every playing source.</summary>
        internal static void ResetAll()
        {
            foreach (var source in s_playing.ToArray())
            {
                source.Stop();
            }
        }
    }
}
