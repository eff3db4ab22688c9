/*
 * Restarts the ParticleSystem on demand: Emit stops and clears a running system before playing, so
 * every call begins fresh. When the particles field is unassigned, Start falls back to the
 * required component.
 */
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Basic calls to the Particle system
/// </summary>
[RequireComponent(typeof(ParticleSystem))]
public class ParticleSystemController : MonoBehaviour
{
    [SerializeField] protected ParticleSystem particles;


    private void Start()
    {
        if (particles == null) particles = GetComponent<ParticleSystem>();
    }

    public void Emit()
    {
        if (particles != null)
        {
            if (particles.isPlaying)
            {
                particles.Stop();
                particles.Clear();
            }
            particles.Play();
        }
    }

    public void Test()
    {
    }
}
