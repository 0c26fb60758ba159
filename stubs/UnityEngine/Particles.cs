// Stand-in for Unity's ParticleSystem: emission and particle lifetimes in game time, nothing drawn.
// Host.Step calls ParticleSystem.AdvanceAll for the systems on active scene objects.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Plays from its first frame in the scene: it emits emissionRate particles a second, up to
    /// maxParticles alive, for duration seconds (again and again when loop is set). Each particle's
    /// lifetime counts down and it dies at 0.
    /// </summary>
    public class ParticleSystem : Component
    {
        public struct Particle
        {
            /// <summary>Seconds left to live; the particle dies at 0.</summary>
            public float lifetime;

            public Vector3 axisOfRotation;
        }

        public float duration = 5f;
        public bool loop = true;
        public float startLifetime = 5f;
        public float emissionRate = 10f;
        public int maxParticles = 1000;

        [NonSerialized] private List<Particle> _particles = new List<Particle>();
        [NonSerialized] private bool _emitting = true;
        [NonSerialized] private float _cycleTime;

        /// <summary>True while it emits or has live particles.</summary>
        public bool IsAlive()
        {
            return _emitting || _particles.Count > 0;
        }

        /// <summary>Copies the live particles into the array (as many as fit) and returns how many it copied.</summary>
        public int GetParticles(Particle[] particles)
        {
            int count = Math.Min(particles.Length, _particles.Count);
            _particles.CopyTo(0, particles, 0, count);
            return count;
        }

        /// <summary>Replaces the live particles with the first size of the array (at most maxParticles).</summary>
        public void SetParticles(Particle[] particles, int size)
        {
            _particles.Clear();
            for (int i = 0; i < Math.Min(size, maxParticles); i++)
            {
                _particles.Add(particles[i]);
            }
        }

        private void Advance(float dt)
        {
            for (int i = _particles.Count - 1; i >= 0; i--)
            {
                Particle p = _particles[i];
                p.lifetime -= dt;
                if (p.lifetime <= 0f)
                {
                    _particles.RemoveAt(i);
                }
                else
                {
                    _particles[i] = p;
                }
            }
            if (_emitting)
            {
                Emit(dt);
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
                if (t1 < duration)
                {
                    EmitCount(Due(t1) - Due(t0));
                    _cycleTime = t1;
                    return;
                }
                EmitCount(Due(duration) - Due(t0));
                remaining = t1 - duration;
                _cycleTime = 0f;
                if (!loop)
                {
                    _emitting = false;
                    return;
                }
            }
        }

        private long Due(float cycleTime)
        {
            return (long)Math.Floor((double)emissionRate * cycleTime + 1e-6);
        }

        private void EmitCount(long count)
        {
            for (long i = 0; i < count && _particles.Count < maxParticles; i++)
            {
                _particles.Add(new Particle { lifetime = startLifetime, axisOfRotation = new Vector3(0f, 0f, 1f) });
            }
        }

        /// <summary>Host.Step: advances every particle system on an active scene object by dt (scaled game time).</summary>
        internal static void AdvanceAll(float dt)
        {
            foreach (var system in Object.FindObjectsOfType<ParticleSystem>())
            {
                system.Advance(dt);
            }
        }
    }
}
