using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Job 3, through the game scene: the map screen's stars, its coins, the level-locked gold mine and the
// event mines that a special offer switches on.
public class MapTests : EngineTest
{
	MineManager Mines { get { return InGameSerializedSingleton<MineManager>.Instance; } }
	List<DataForMine> All { get { return FunSingleton<MinesInstanceManager>.Instance.GetAllReferences(); } }

	void Save(string key, object data)
	{
		PlayerPrefs.SetString(key, GameSaver.SerializeObjectToString(data, data.GetType()));
		PlayerPrefs.Save();
	}

	// the map screen counts the stars of the mines 1 to 3 (a star past the first on each) against the map's
	// total, and its coins, some hours old, are collected by a tap
	[Fact]
	public void MapShowsGainedStarsAndItsCoinsAreCollected()
	{
		string stars = string.Concat(new[] { 3, 2, 4 }.Select((n, i) => "<item><key><string>mine0" + i + "</string></key><value><float>" + n + "</float></value></item>"));
		PlayerPrefs.SetString("MineManager", "<MineDataToSave><selectedMine>mine00</selectedMine><starsGained>" + stars + "</starsGained><lastAddCoinDate>"
			+ DateTime.UtcNow.AddHours(-3).ToString("yyyy-MM-ddTHH:mm:ssZ") + "</lastAddCoinDate></MineDataToSave>");
		StartPastTutorial();
		MineMap map = (MineMap)ScreenGuiContainer.Instance.MainScreenInstance.MainScreenSwitchableContainer.GuiSubscreen_MineMap;
		Assert.True(map.IsShowed);
		Assert.Equal("6 / 60", map.stars.text);

		CoinInMineMap coin = UnityEngine.Object.FindObjectsOfType<CoinInMineMap>().First(c => c.gameObject.activeInHierarchy);
		UICamera.Click(coin.gameObject);
		Assert.True(SpecialInvetory.Instance.CoinsCount > 0);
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
