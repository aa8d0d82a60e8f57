using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// A fresh engine, save manager and empty save folder for each test.
public abstract class EngineTest : IDisposable
{
	protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));

	protected EngineTest()
	{
		Directory.CreateDirectory(DataPath);
		EngineHost.PersistentDataPath = DataPath;
		EngineHost.Reset();
		// the save manager lives as long as the process; a new start begins with a new one
		typeof(SaveManager).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
	}

	// Starts the game on a save past the first (tutorial) dig, missions allowed, so it opens in the main
	// menu; a save that already has tutorial progress (a restart) keeps it.
	protected void StartPastTutorial()
	{
		if (!PlayerPrefs.HasKey("TutorialProgressManager"))
		{
			PlayerPrefs.SetString("TutorialProgressManager", GameSaver.SerializeObjectToString(
				new TutorialProgressManager.TutorialData { finishedMine = 0, allowMissions = true }, typeof(TutorialProgressManager.TutorialData)));
			PlayerPrefs.Save();
		}
		Scenes.Start(DataPath, _ => { });
	}

	// Starts on a save past the tutorial's lessons up to crafting, with mines 0-3 starred, so mine 4 is open on the map;
	// the player opens the shop and closes it with the back key (which moves the game's random draws on, as the
	// played digs that start here were steered for).
	protected void StartWithMineFourOpen()
	{
		PlayerPrefs.SetString("TutorialProgressManager", "<TutorialData><finishedMine>5</finishedMine><allowMissions>true</allowMissions>"
			+ "<craftingState>craftingCollected</craftingState><equipmentAllowed>true</equipmentAllowed></TutorialData>");
		PlayerPrefs.SetString("MineManager", "<MineDataToSave><starsGained>" + string.Concat(Enumerable.Range(0, 4).Select(i =>
			"<item><key><string>mine0" + i + "</string></key><value><float>3</float></value></item>")) + "</starsGained></MineDataToSave>");
		StartPastTutorial();
		Touch("ShopButtonCollider");
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.Run(30);
	}

	// As a player does: a tap is a touch (the mouse pressed for a frame); a swipe is a short drag.
	protected static void Touch(string path)
	{
		Touch(Scenes.FindActive(path));
	}

	protected static void Touch(GameObject target)
	{
		UICamera.Click(target);
		Swipe(Vector2.zero);
	}

	protected static void Swipe(Vector2 direction)
	{
		Vector2 center = new Vector2(Screen.width / 2, Screen.height / 2);
		EngineHost.Swipe(center, center + direction * 200f, 5);
		EngineHost.Run(30);
	}

	// A tap on a shown object (found by name or path), after which the game runs on for 30 frames.
	protected static void Tap(string path)
	{
		GameObject target = Scenes.FindActive(path);
		Assert.True(target != null, path);
		Tap(target);
	}

	protected static void Tap(Component c)
	{
		Tap(c.gameObject);
	}

	protected static void Tap(GameObject target)
	{
		UICamera.Click(target);
		EngineHost.Run(30);
	}

	// The results count the dig's score up; each level it fills shows a level-up, which the player confirms.
	protected static void ConfirmLevelUps()
	{
		StatsScreen stats = ScreenGuiContainer.Instance.StatsScreenInstance;
		for (int i = 0; i < 4; i++)
		{
			EngineHost.Run(300);
			if (stats.levelUpScreen.isShowed)
			{
				UICamera.Click(stats.LevelUpDone);
			}
		}
	}

	public void Dispose()
	{
		EngineHost.Reset();
		Directory.Delete(DataPath, true);
	}
}
