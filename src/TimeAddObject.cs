/*
 * Time bonus pickup generated only in speed mode. Collecting it adds 7 seconds to the miner's live
 * time, capped so live time leads dig time by at most RemainingTime.MAX_REMAINING_TIME. The mine
 * manager's count of shown but untaken speedups goes up on show and down on collection.
 */
using UnityEngine;


public class TimeAddObject : TakeableObject
{

	const float addTime = 7;
	public override bool canGenerate (int inShape)
	{
		return base.canGenerate(inShape) && FunSingleton<Miner>.Instance.isSpeed;
	}

	public override void OnMinerCollision()
	{
		base.OnMinerCollision();
		FunSingleton<Miner>.Instance.liveTime += addTime;
		// The cap is measured against digTime, so live time never ends up more than
		// MAX_REMAINING_TIME ahead of it.
		if (FunSingleton<Miner>.Instance.liveTime - FunSingleton<Miner>.Instance.digTime > RemainingTime.MAX_REMAINING_TIME)
			FunSingleton<Miner>.Instance.liveTime = FunSingleton<Miner>.Instance.digTime + RemainingTime.MAX_REMAINING_TIME;
		
		InGameSerializedSingleton<MineManager>.Instance.speedupGeneratedNotTaken--;
	}

	public override void ShowStarted ()
	{
		base.ShowStarted ();
		InGameSerializedSingleton<MineManager>.Instance.speedupGeneratedNotTaken++;
	}
}
