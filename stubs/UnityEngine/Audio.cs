// Stand-in for Unity's AudioClip and AudioSource: sample data and play state only, nothing is heard.
// A playing source's time advances with game time (Host.Step calls AudioSource.AdvanceAll).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Interleaved float sample data (frames * channels) with a name, like an imported sound.</summary>
    public class AudioClip : Object
    {
        private float[] _data = new float[0];
        private int _samples;
        private int _channels = 1;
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

        /// <summary>Length in seconds: frames over frequency.</summary>
        public float length
        {
            get { return _frequency > 0 ? (float)_samples / _frequency : 0f; }
        }

        /// <summary>A silent clip of lengthSamples frames; stream is accepted and makes no difference here.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            if (lengthSamples < 0)
            {
                throw new ArgumentException("lengthSamples must not be negative", "lengthSamples");
            }
            if (channels < 1)
            {
                throw new ArgumentException("channels must be at least 1", "channels");
            }
            if (frequency < 1)
            {
                throw new ArgumentException("frequency must be at least 1", "frequency");
            }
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
            if (data == null || _data.Length == 0)
            {
                return false;
            }
            int start = Wrap(offsetSamples * _channels);
            for (int i = 0; i < data.Length; i++)
            {
                _data[(start + i) % _data.Length] = data[i];
            }
            return true;
        }

        /// <summary>One channel's value of one frame, 0 outside the clip.</summary>
        internal float Sample(int frame, int channel)
        {
            if (frame < 0 || frame >= _samples || channel < 0 || channel >= _channels)
            {
                return 0f;
            }
            return _data[frame * _channels + channel];
        }

        private int Wrap(int index)
        {
            int n = _data.Length;
            return ((index % n) + n) % n;
        }
    }

    /// <summary>
    /// Plays a clip in game time: time advances by deltaTime times pitch while playing; the end of
    /// the clip wraps when loop is set, else the source stops with time back to 0.
    /// </summary>
    public class AudioSource : Behaviour
    {
        private static readonly List<AudioSource> s_playing = new List<AudioSource>();

        private AudioClip _clip;
        private bool _loop;
        private float _volume = 1f;
        private float _pitch = 1f;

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
                    StopPlaying();
                    _clip = value;
                }
            }
        }

        public bool loop
        {
            get { return _loop; }
            set { _loop = value; }
        }

        /// <summary>0..1, as Unity clamps it.</summary>
        public float volume
        {
            get { return _volume; }
            set { _volume = Mathf.Clamp01(value); }
        }

        public float pitch
        {
            get { return _pitch; }
            set { _pitch = value; }
        }

        /// <summary>Play position in seconds (0 when stopped).</summary>
        public float time
        {
            get { return (float)_time; }
            set
            {
                float len = _clip != null ? _clip.length : 0f;
                _time = Math.Max(0f, Math.Min(value, len));
            }
        }

        /// <summary>True from Play (or PlayDelayed, delay included) until Stop, Pause or the end of a clip that does not loop.</summary>
        public bool isPlaying
        {
            get { return _playing && !_paused; }
        }

        /// <summary>
        /// Plays the clip: from the start when it was already playing or paused, else from the
        /// current time (0 unless set). Does nothing without a clip.
        /// </summary>
        public void Play()
        {
            StartPlaying(0f);
        }

        /// <summary>Like Play, but sound starts after delay seconds of game time.</summary>
        public void PlayDelayed(float delay)
        {
            StartPlaying(Math.Max(0f, delay));
        }

        /// <summary>Stops playing; time goes back to 0.</summary>
        public void Stop()
        {
            StopPlaying();
        }

        /// <summary>Halts playing and keeps the time, for UnPause.</summary>
        public void Pause()
        {
            if (_playing)
            {
                _paused = true;
            }
        }

        /// <summary>Resumes a paused source from its kept time.</summary>
        public void UnPause()
        {
            if (_playing && _paused)
            {
                _paused = false;
            }
        }

        /// <summary>
        /// Fills samples with the channel's clip samples that end at the play position (the last
        /// entry is the frame just before it), times volume. Zeros when not playing, and for
        /// frames before the start of the clip (unless a looping clip has already wrapped, when
        /// they come from its end).
        /// </summary>
        public void GetOutputData(float[] samples, int channel)
        {
            if (samples == null)
            {
                return;
            }
            Array.Clear(samples, 0, samples.Length);
            if (!isPlaying || _clip == null || _clip.samples == 0 || _delay > 0f)
            {
                return;
            }
            int total = _clip.samples;
            int pos = (int)(_time * _clip.frequency);
            if (pos > total)
            {
                pos = total;
            }
            int n = samples.Length;
            for (int i = 0; i < n; i++)
            {
                int frame = pos - n + i;
                if (frame < 0)
                {
                    if (!(_loop && _wrapped))
                    {
                        continue;
                    }
                    frame = ((frame % total) + total) % total;
                }
                samples[i] = _clip.Sample(frame, channel) * _volume;
            }
        }

        private void StartPlaying(float delay)
        {
            if (_clip == null)
            {
                return;
            }
            if (_playing)
            {
                _time = 0;
            }
            _playing = true;
            _paused = false;
            _delay = delay;
            _wrapped = false;
            if (!s_playing.Contains(this))
            {
                s_playing.Add(this);
            }
        }

        private void StopPlaying()
        {
            _playing = false;
            _paused = false;
            _time = 0;
            _delay = 0f;
            _wrapped = false;
            s_playing.Remove(this);
        }

        private void Advance(float dt)
        {
            if (_paused || _clip == null)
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
            _time += (double)dt * _pitch;
            if (len <= 0)
            {
                StopPlaying();
                return;
            }
            if (_time >= len)
            {
                if (_loop)
                {
                    _time %= len;
                    _wrapped = true;
                }
                else
                {
                    StopPlaying();
                }
            }
            else if (_time < 0)
            {
                // Negative pitch plays backwards; passing the start is the end of the clip.
                if (_loop)
                {
                    _time = ((_time % len) + len) % len;
                    _wrapped = true;
                }
                else
                {
                    StopPlaying();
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
            if (s_playing.Count == 0)
            {
                return;
            }
            var active = new HashSet<AudioSource>(Object.FindObjectsOfType<AudioSource>(), ReferenceEqualityComparer.Instance);
            foreach (var source in s_playing.ToArray())
            {
                if ((object)source == null || source == null)
                {
                    s_playing.Remove(source);
                    continue;
                }
                if (!source._playing)
                {
                    s_playing.Remove(source);
                    continue;
                }
                if (!active.Contains(source) || !source.enabled)
                {
                    source.StopPlaying();
                    continue;
                }
                source.Advance(dt);
            }
        }

        /// <summary>Host.Reset: forgets every playing source.</summary>
        internal static void ResetAll()
        {
            foreach (var source in s_playing.ToArray())
            {
                if ((object)source != null)
                {
                    source._playing = false;
                    source._paused = false;
                    source._time = 0;
                    source._delay = 0f;
                    source._wrapped = false;
                }
            }
            s_playing.Clear();
        }
    }
}
