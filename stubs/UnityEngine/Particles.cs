// Stand-in for Unity's ParticleSystem: emission and particle lifetimes in game time, nothing drawn.
// Host.Step calls ParticleSystem.AdvanceAll for the systems on active scene objects.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// While playing it emits emissionRate particles a second, up to maxParticles alive, for
    /// duration seconds (again and again when loop is set). Each particle's lifetime counts down
    /// and it dies at 0. With playOnAwake (the default) a system starts playing on its first frame
    /// in the scene unless a script has already played or stopped it.
    /// </summary>
    public class ParticleSystem : Component
    {
        /// <summary>One particle's state.</summary>
        public struct Particle
        {
            /// <summary>World position.</summary>
            public Vector3 position;

            /// <summary>World units a second.</summary>
            public Vector3 velocity;

            /// <summary>Seconds left to live; the particle dies at 0.</summary>
            public float lifetime;

            /// <summary>The lifetime it was born with.</summary>
            public float startLifetime;

            public float size;

            /// <summary>Degrees about axisOfRotation.</summary>
            public float rotation;

            /// <summary>Degrees a second.</summary>
            public float angularVelocity;

            public Vector3 axisOfRotation;
        }

        private float _duration = 5f;
        private bool _loop = true;
        private float _startLifetime = 5f;
        private float _emissionRate = 10f;
        private int _maxParticles = 1000;
        private bool _playOnAwake = true;

        [NonSerialized] private List<Particle> _list;
        [NonSerialized] private bool _playing;
        [NonSerialized] private bool _emitting;
        [NonSerialized] private float _cycleTime;
        [NonSerialized] private bool _started;

        private List<Particle> _particles
        {
            get
            {
                if (_list == null)
                {
                    _list = new List<Particle>();
                }
                return _list;
            }
        }

        /// <summary>Seconds of one emission cycle.</summary>
        public float duration
        {
            get { return _duration; }
            set { _duration = Math.Max(0f, value); }
        }

        public bool loop
        {
            get { return _loop; }
            set { _loop = value; }
        }

        /// <summary>Lifetime, in seconds, of each particle emitted.</summary>
        public float startLifetime
        {
            get { return _startLifetime; }
            set { _startLifetime = value; }
        }

        /// <summary>Particles a second while emitting.</summary>
        public float emissionRate
        {
            get { return _emissionRate; }
            set { _emissionRate = Math.Max(0f, value); }
        }

        /// <summary>Most particles alive at once.</summary>
        public int maxParticles
        {
            get { return _maxParticles; }
            set { _maxParticles = Math.Max(0, value); }
        }

        /// <summary>From Play until Stop, or until a system that does not loop has finished its duration and its particles.</summary>
        public bool isPlaying
        {
            get { return _playing; }
        }

        /// <summary>Starts a new emission cycle unless already playing.</summary>
        public void Play()
        {
            _started = true;
            if (_playing)
            {
                return;
            }
            _playing = true;
            _emitting = true;
            _cycleTime = 0f;
        }

        /// <summary>Stops emitting; the particles alive live out their lifetimes.</summary>
        public void Stop()
        {
            _started = true;
            _playing = false;
            _emitting = false;
            _cycleTime = 0f;
        }

        /// <summary>True while it emits or has live particles (with children: or any child system does).</summary>
        public bool IsAlive(bool withChildren = true)
        {
            if (_emitting || _particles.Count > 0)
            {
                return true;
            }
            if (withChildren)
            {
                foreach (var child in GetComponentsInChildren<ParticleSystem>())
                {
                    if (!ReferenceEquals(child, this) && child.IsAlive(false))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>Copies the live particles into the array (as many as fit) and returns how many it copied.</summary>
        public int GetParticles(Particle[] particles)
        {
            if (particles == null)
            {
                throw new ArgumentNullException("particles");
            }
            int count = Math.Min(particles.Length, _particles.Count);
            _particles.CopyTo(0, particles, 0, count);
            return count;
        }

        /// <summary>Replaces the live particles with the first size of the array (at most maxParticles).</summary>
        public void SetParticles(Particle[] particles, int size)
        {
            if (particles == null)
            {
                throw new ArgumentNullException("particles");
            }
            int count = Math.Min(Math.Min(size, particles.Length), _maxParticles);
            _particles.Clear();
            for (int i = 0; i < count; i++)
            {
                _particles.Add(particles[i]);
            }
        }

        private void Advance(float dt)
        {
            if (!_started)
            {
                _started = true;
                if (_playOnAwake)
                {
                    Play();
                }
            }

            // Age and move the particles alive; those whose lifetime runs out die.
            for (int i = _particles.Count - 1; i >= 0; i--)
            {
                Particle p = _particles[i];
                p.lifetime -= dt;
                if (p.lifetime <= 0f)
                {
                    _particles.RemoveAt(i);
                    continue;
                }
                p.position += p.velocity * dt;
                p.rotation += p.angularVelocity * dt;
                _particles[i] = p;
            }

            if (_emitting)
            {
                Emit(dt);
            }

            if (_playing && !_emitting && _particles.Count == 0)
            {
                _playing = false;
            }
        }

        /// <summary>
        /// Emits the particles due in the next dt seconds of the cycle: floor(rate * cycle time)
        /// have been emitted by any point of a cycle.
        /// </summary>
        private void Emit(float dt)
        {
            float remaining = dt;
            while (true)
            {
                float t0 = _cycleTime;
                float t1 = t0 + remaining;
                if (t1 < _duration)
                {
                    EmitCount(Due(t1) - Due(t0));
                    _cycleTime = t1;
                    return;
                }
                EmitCount(Due(_duration) - Due(t0));
                remaining = t1 - _duration;
                _cycleTime = 0f;
                if (!_loop || _duration <= 0f)
                {
                    _emitting = false;
                    return;
                }
            }
        }

        private long Due(float cycleTime)
        {
            return (long)Math.Floor((double)_emissionRate * cycleTime + 1e-6);
        }

        private void EmitCount(long count)
        {
            if (count <= 0)
            {
                return;
            }
            Vector3 origin = transform.position;
            for (long i = 0; i < count && _particles.Count < _maxParticles; i++)
            {
                var p = new Particle();
                p.position = origin;
                p.lifetime = _startLifetime;
                p.startLifetime = _startLifetime;
                p.size = 1f;
                p.axisOfRotation = new Vector3(0f, 0f, 1f);
                _particles.Add(p);
            }
        }

        /// <summary>Host.Step: advances every particle system on an active scene object by dt (scaled game time).</summary>
        internal static void AdvanceAll(float dt)
        {
            foreach (var system in Object.FindObjectsOfType<ParticleSystem>())
            {
                if (system != null)
                {
                    system.Advance(dt);
                }
            }
        }
    }
}
