/*
 * A pickup that plays looping particles while it is shown. When the miner touches it, it raises
 * DiamondTaken and stops the particles. The particles go back to their pool when the diamond's
 * resources are freed.
 */
using System;
using UnityEngine;

public class Diamond : TakeableObject
{
    private PoolableParticleLoop particles;
    static public event Action<Diamond> DiamondTaken;

    public static int diamondProbabilityInShape = 10;

    public override void OnMinerCollision()
    {
        base.OnMinerCollision();
        if (DiamondTaken != null)
        {
            DiamondTaken.Invoke(this);
        }
        if (particles != null)
        {
            particles.stopParticles();
        }
    }

    public override bool canGenerate(int inShape)
    {
        // With inShape below 1 only the base check applies. Otherwise diamondProbabilityInShape is
        // a percent, so the default of 10 passes when Random.Range(0, 100) yields 0 to 9.
        return base.canGenerate(inShape) && (inShape < 1 || UnityEngine.Random.Range(0, 100) < diamondProbabilityInShape);
    }

    public override void InitialiseObject()
    {
        base.InitialiseObject();
        Prefab.MaxActiveObjects = 0;
    }
    public override void FreeResources()
    {
        base.FreeResources();
        if (particles != null)
        {
            particles.MarkAsPoolFree();
        }
        particles = null;
    }
    public override void ShowStarted()
    {
        base.ShowStarted();
        // Particles are fetched from the shared player on every show and parented to the diamond
        // so they follow it; FreeResources hands them back.
        particles = ParticlesPlayer.particlePlayer.getItemParticles(true);
        particles.transform.parent = this.transform;
        particles.transform.localPosition = IngredientObject.particlePos;
        particles.transform.localScale = Vector3.one;
        particles.playParticles();
    }
}
