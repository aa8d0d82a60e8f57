/*
 * Pooled looping particle effect that plays and stops only on request, and stops and clears its
 * particles when the pool frees it.
 */
using UnityEngine;

public class PoolableParticleLoop : PoolableObject
{
    public ParticleSystem particles;

    public override void InitialiseObject()
    {
        base.InitialiseObject();
    }

    public override void FreeResources()
    {
        base.FreeResources();
        particles.Stop();
        particles.Clear();
    }

    public void stopParticles()
    {
        particles.Stop();
    }

    public void playParticles()
    {
        particles.Play();
    }
}
