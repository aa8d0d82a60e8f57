using System;
using System.IO;
using UnityEngine;
using Xunit;

// Issue 11: the start opens the game scene, which holds what the game finds there; with the first dig
// done the main menu shows, and a tap on a menu button opens its screen.
public class SceneTests : EngineTest
{
	[Fact]
	public void StartReachesMainMenuAndMissionsButtonOpensMissions()
	{
		TextWriter console = Console.Error;
		StringWriter log = new StringWriter();
		Console.SetError(log);
		try
		{
			// a save past the first (tutorial) dig: the game opens the main menu instead of that dig
			StartPastTutorial();
		}
		finally
		{
			Console.SetError(console);
		}

		Assert.Equal("GameScene", EngineHost.LoadedLevelName);
		Assert.True(EngineHost.ErrorCount == 0, log.ToString());
		EndScreen menu = ScreenGuiContainer.Instance.MainScreenInstance;
		Assert.Same(menu, ScreenGuiContainer.Instance.CurrentDisplayedInstance);
		Assert.True(menu.IsShowed);
		// the menu opens on the mine map
		EndScreenMainContainer hub = menu.MainScreenSwitchableContainer;
		Assert.Same(hub.GuiSubscreen_MineMap, hub.CurrentDisplayedInstance);
		Assert.NotEmpty(Scenes.Screen());

		UICamera.Click(Scenes.FindActive("MissionsButtonCollider"));
		EngineHost.Run(30);

		Assert.Same(hub.GuiSubscreen_Missions, hub.CurrentDisplayedInstance);
		Assert.True(hub.GuiSubscreen_Missions.IsShowed && hub.GuiSubscreen_Missions.gameObject.activeInHierarchy);
		Assert.False(hub.GuiSubscreen_MineMap.IsShowed);
		Assert.Equal(0, EngineHost.ErrorCount);
	}
}
