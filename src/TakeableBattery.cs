/*
 * A battery pickup that adds one life and records a battery in the special inventory on miner
 * contact. It is never chosen by generation and sets its prefab's active limit to 0. When shown,
 * it attaches looping item particles at the ingredient particle position and returns them to the
 * pool when it is freed.
 */
using UnityEngine;

public class TakeableBattery : TakeableObject {

	PoolableParticleLoop particles;

	public override  void OnMinerCollision ()
	{
		EnergyManagerWithBatteries.Instance.addLives ( 1 );

		base.OnMinerCollision ();
        SpecialInvetory.Instance.AddSession(SpecialInvetory.batteryName, 1);

        // The particles are stopped on pickup but kept until FreeResources returns them to the
        // pool.
        if (particles != null) {
			particles.stopParticles ();
		}
	}

	public override bool canGenerate (int inShape)
	{
		return false;
	}

	public override void InitialiseObject ()
	{
		base.InitialiseObject ();
		Prefab.MaxActiveObjects = 0;
	}

	public override void FreeResources ()
	{
		base.FreeResources ();
		if (particles != null) {
			particles.MarkAsPoolFree ();
		}
		particles = null;
	}

	public override void ShowStarted ()
	{
		base.ShowStarted ();
		particles = ParticlesPlayer.particlePlayer.getItemParticles ( true );
		particles.transform.parent = transform;
		particles.transform.localPosition = IngredientObject.particlePos;
		particles.transform.localScale = Vector3.one;
		particles.playParticles ();
	}
}
