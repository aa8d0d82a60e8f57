using System;
using System.IO;
using UnityEngine;
using Xunit;

// The game's analytics hooks reach the Umeng stand-in, which logs each call.
public class AnalyticsTests : EngineTest
{
	// A dig started from the map reports its level's start to Umeng, and its end (a player before the third
	// mine counts every end as finished) its finish.
	[Fact]
	public void DigFromTheMapReportsItsLevelStartAndFinish()
	{
		StartPastTutorial();
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try
		{
			Tap("minePrefab0");
			Tap("StartDigButton");
			Assert.Contains("Umeng start level 1", log.ToString());
			EngineHost.Run(3000);
			// the miner runs into what the mine holds; the player gives up the revive and confirms it
			Tap(Miner.Instance.reviveDialog.dieButton);
			Tap(FullInventoryDialog.instance.die);
			EngineHost.Run(100);
		}
		finally
		{
			Console.SetOut(console);
		}
		Assert.Same(ScreenGuiContainer.Instance.StatsScreenInstance, ScreenGuiContainer.Instance.CurrentDisplayedInstance);
		Assert.Contains("Umeng finish level 1", log.ToString());
	}
}
