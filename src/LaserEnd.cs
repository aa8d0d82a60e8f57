/*
 * Pairs each shown end with the oldest start waiting in unusedStarts, tells that start its end and
 * starts the laser. FreeResources ends the laser and unlinks both sides, so the pooled end can be
 * paired again.
 */
using System.Collections.Generic;

// Waits in LaserStart.unusedLaserEnds while no start waits for an end.
public class LaserEnd : Enemy
{
	static public Queue<LaserStart> unusedStarts = new Queue<LaserStart>();

	[System.NonSerialized]
	public LaserStart startInstance;

	public override void ShowStarted()
	{
		base.ShowStarted();
		if (unusedStarts.Count > 0)
		{
			startInstance = unusedStarts.Dequeue();
			startInstance.endInstance = this;
			startInstance.startLaser();
		}
		else
			LaserStart.unusedLaserEnds.Enqueue(this);
	}

	public override void FreeResources()
	{
		base.FreeResources();
		if (startInstance != null)
		{
			startInstance.endLaser();
			startInstance.endInstance = null;
		}
		startInstance = null;
	}
}
