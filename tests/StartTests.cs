using UnityEngine;
using Xunit;

// Job 1: the start. Starter hides its items, clears the save on request and opens the loading scene once, on the fifth frame.
public class StartTests : EngineTest
{
	[Fact]
	public void StarterHidesItemsClearsSaveAndOpensLoadingSceneOnFifthFrame()
	{
		PlayerPrefs.SetString("old", "data");
		EngineHost.AddScene("Start");
		EngineHost.AddScene("LoadingScene");
		GameObject item = new GameObject("item");
		GameObject holder = new GameObject("starter");
		holder.SetActive(false);
		Starter starter = holder.AddComponent<Starter>();
		starter.items = new[] { item };
		starter.deleteSave = true;
		holder.SetActive(true);
		Assert.False(item.activeSelf);
		Assert.False(PlayerPrefs.HasKey("old"));
		EngineHost.Run(4);
		Assert.NotEqual("LoadingScene", EngineHost.LoadedLevelName);
		EngineHost.Step();
		Assert.Equal("LoadingScene", EngineHost.LoadedLevelName);
	}
}
