/*
 * A pickup that, on miner contact, runs the base pickup handling, grants poison immunity for
 * imunityDuration seconds and records one poison_imunity in the session inventory.
 */
using UnityEngine;

public class PoisonImunityItem : TakeableObject {

	public float imunityDuration = 15.0f;


	public override void OnMinerCollision ()
	{

		base.OnMinerCollision ();
		
		EnergyManagerWithBatteries.Instance.turnOnPoisonImunity ( imunityDuration );

		SpecialInvetory.Instance.AddSession ( "poison_imunity", 1 );
	}
}
