using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Through the game scene: the map screen's stars, its coins, the first world's mine numbers and unlock order,
// a world gate bought open, the level-locked gold mine and the event mines that a special offer switches on.
public class MapTests : EngineTest
{
	MineManager Mines { get { return InGameSerializedSingleton<MineManager>.Instance; } }
	List<DataForMine> All { get { return FunSingleton<MinesInstanceManager>.Instance.GetAllReferences(); } }

	void Save(string key, object data)
	{
		PlayerPrefs.SetString(key, GameSaver.SerializeObjectToString(data, data.GetType()));
		PlayerPrefs.Save();
	}

	// the starsGained of a save: each mine's stars by its name
	static string Stars(IEnumerable<(int mine, int stars)> mines)
	{
		return "<starsGained>" + string.Concat(mines.Select(m => "<item><key><string>mine" + m.mine.ToString("00") + "</string></key><value><float>" + m.stars + "</float></value></item>")) + "</starsGained>";
	}

	// the map screen counts the stars of the mines 1 to 3 (a star past the first on each) against the map's
	// total, and its coins, some hours old, are collected by a tap
	[Fact]
	public void MapShowsGainedStarsAndItsCoinsAreCollected()
	{
		PlayerPrefs.SetString("MineManager", "<MineDataToSave><selectedMine>mine00</selectedMine>" + Stars(new[] { (0, 3), (1, 2), (3, 4) }) + "<lastAddCoinDate>"
			+ DateTime.UtcNow.AddHours(-3).ToString("yyyy-MM-ddTHH:mm:ssZ") + "</lastAddCoinDate></MineDataToSave>");
		StartPastTutorial();
		MineMap map = (MineMap)ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_MineMap;
		Assert.True(map.IsShowed);
		Assert.Equal("6 / 60", map.stars.text);

		CoinInMineMap coin = UnityEngine.Object.FindObjectsOfType<CoinInMineMap>().First(c => c.gameObject.activeInHierarchy);
		UICamera.Click(coin.gameObject);
		Assert.True(SpecialInvetory.Instance.CoinsCount > 0);
	}

	// the first world's mines read 1 to 11 along the map's path (0, 1, 3 ... 11), seen about the second and the ninth
	// selected; a star on the second opens the third, the next on the path, and not the fourth
	[Fact]
	public void FirstWorldMinesReadInOrderAndOpenAlongThePath()
	{
		Dictionary<Vector3, MineItem> shown() => UnityEngine.Object.FindObjectsOfType<MineItem>().Where(m => m.gameObject.activeInHierarchy).ToDictionary(m => m.transform.localPosition);
		Dictionary<Vector3, string> numbers = new Dictionary<Vector3, string>();
		foreach (string selected in new[] { "mine09", "mine01" })
		{
			PlayerPrefs.SetString("MineManager", "<MineDataToSave><selectedMine>" + selected + "</selectedMine>" + Stars(new[] { (0, 2), (1, 2) }) + "</MineDataToSave>");
			PlayerPrefs.Save();
			StartPastTutorial();
			foreach (KeyValuePair<Vector3, MineItem> m in shown().Where(m => m.Value.mineNum.gameObject.activeSelf))
			{
				numbers[m.Key] = m.Value.mineNum.text;
			}
		}
		int[] path = { 0, 1, 3, 4, 5, 6, 7, 8, 9, 10, 11 };
		Assert.Equal(Enumerable.Range(1, 11).Select(n => n.ToString()), path.Select(i => numbers.GetValueOrDefault(MinemapSetter.minePositions[i])));
		Assert.False(shown()[MinemapSetter.minePositions[3]].mineLock.activeSelf);
		Assert.True(shown()[MinemapSetter.minePositions[4]].mineLock.activeSelf);
	}

	// a world gate with 18 of its 20 stars, bought open for crystals: the map breaks the gate open and then opens
	// the next world's first mine as after any unlock, its dig screen up, with no error on the way
	[Fact]
	public void WorldGateBoughtOpenOpensTheNextWorldsFirstMine()
	{
		PlayerPrefs.SetString("MineManager", "<MineDataToSave><selectedMine>mine19</selectedMine>" + Stars(Enumerable.Range(0, 20).Select(i => (i, i == 12 ? 1 : 2))) + "</MineDataToSave>");
		PlayerPrefs.SetString("SpecialInvetory", "<dictionary><item><key><string>item-crystal</string></key><value><int>100</int></value></item></dictionary>");
		StartPastTutorial();
		Assert.Equal(18, Mines.allGainedStars);
		Tap("clickCollider");
		Tap("mineGateDialog/unlockButton");
		int errors = EngineHost.ErrorCount;
		EngineHost.Run(400);
		Assert.Equal(errors, EngineHost.ErrorCount);
		Assert.Same(Mines.getMineForMinegate(0), Mines.selectedMineData);
		Assert.True(ScreenGuiContainer.Instance.BoosterScreen.IsShowed);
	}

	// the gold mine opens at the player's level 8, not before
	[Theory]
	[InlineData(7, false)]
	[InlineData(8, true)]
	public void GoldMineOpensAtItsLevel(int level, bool opens)
	{
		Save("LevelManager", new LevelManager.LevelData { level = level });
		StartPastTutorial();
		DataForMine gold = All.Single(m => m.lockType == DataForMine.LockType.levelLock);
		Mines.tryPlayMine(gold);
		Assert.Equal(opens, Mines.savedData.selectedMine == gold.name);
	}

	// an event mine that an offer switched on (its data fetched before) stands on the map
	[Fact]
	public void SwitchedOnEventMineStandsOnTheMap()
	{
		SpecialOfferManager.OfferData offer = new SpecialOfferManager.OfferData();
		offer.checkLimits();
		offer.useTime[0] = DateTime.UtcNow.AddDays(1);
		offer.fileName[0] = "park";
		offer.dataLoaded[0] = true;
		Save("SpecialOfferManager", offer);
		Directory.CreateDirectory(Path.Combine(DataPath, "EventMines"));
		DataForMine source = Resources.Load<DataForMine>("ItemsAndRecipes/mine03");
		File.WriteAllText(Path.Combine(DataPath, "EventMines", "park"), GameSaver.SerializeObjectToString(new MineSerializedSetter(source), typeof(MineSerializedSetter)).Replace("utf-16", "utf-8"));
		StartPastTutorial();
		EngineHost.Run(30);
		// the event mine of the first world, in its picture
		Assert.Equal(Mines.getEventMine(0).name, "eventMine0");
		Assert.Contains(UnityEngine.Object.FindObjectsOfType<MineItem>(), m => m.gameObject.activeInHierarchy && m.sprite.spriteName == MinemapSetter.mineSpriteNames[(int)DataForMine.MineWorldImage.classicSpecial]);
	}
}
