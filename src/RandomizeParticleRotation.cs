/*
 * Each LateUpdate copies the live particles of the attached particle system into a buffer, gives
 * those with lifetime under 0.05 a random unit rotation axis, and writes them back; it also runs
 * in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RandomizeParticleRotation : MonoBehaviour {

    private ParticleSystem _system;
    private ParticleSystem.Particle[] _particles = new ParticleSystem.Particle[0];
    
    void LateUpdate () {

        if (_system == null) {
            _system = GetComponent<ParticleSystem>();
        }

        if (_system.IsAlive()) {
            _particles = new ParticleSystem.Particle[_system.maxParticles];
        }

        // GetParticles fills at most the buffer's length, so the buffer must hold maxParticles
        // entries to read every particle.
        if (_particles == null || _particles.Length < _system.maxParticles) {
            _particles = new ParticleSystem.Particle[_system.maxParticles];
        }

        int count = _system.GetParticles(_particles);

        for (int i = 0; i < count; i++) {

            if (_particles[i].lifetime < 0.05f) {
                _particles[i].axisOfRotation = new Vector3(
                    Random.Range(-1f, 1f),
                    Random.Range(-1f, 1f),
                    Random.Range(-1f, 1f)).normalized;
            }


        }

        // Passing count writes back only the particles that were read.
        _system.SetParticles(_particles, count);
    }


}
