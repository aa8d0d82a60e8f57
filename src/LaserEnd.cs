using System.Collections.Generic;

/// <summary>
/// The receiving end of a laser. When shown it pairs with a laser start that waits for an end
/// and lights the laser between them, or else waits in LaserStart.unusedLaserEnds for the next
/// start. Freeing it switches the laser off.
/// </summary>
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
