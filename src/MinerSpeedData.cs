/// <summary>
/// Needed to packup miner speed data
/// </summary>
public class MinerSpeedData
{
	public const float heroicSpeedup = 1.1f;
	public float startSpeed;
	public float acceleratePer;
	public float accelerateValue;
	public MinerSpeedData(DataForMine selectedMine, bool isHeroic)
	{
		// Mine speeds are scaled by 7.5. For example, a startSpeed of 2 gives 15, or 16.5 in
		// heroic mode. acceleratePer is copied without scaling.
		startSpeed = 7.5f * selectedMine.startSpeed;
		if (isHeroic)
			startSpeed *= heroicSpeedup;
		acceleratePer = selectedMine.acceleratePer;
		accelerateValue = 7.5f * selectedMine.accelerateValue;
	}
}
