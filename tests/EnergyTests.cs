using System;
using System.Linq;
using UnityEngine;
using Xunit;

// Through the game scene as play builds it: paying for boosters at the dig start, the main
// menu's energy meter, the refill dialog, and the life a dig uses.
public class EnergyTests : EngineTest
{
	static EnergyManagerWithBatteries Energy { get { return EnergyManagerWithBatteries.Instance; } }
	static SpecialInvetory Wallet { get { return SpecialInvetory.Instance; } }

	// A save past the tutorial with the given lives, the last refill minutes back, crystals, the fire and
	// magnet boosters open (mines 7 and 11 reached) and no free booster uses but one of the booster named free.
	void Start(int lives, double minutesBack, int crystals, string free = null)
	{
		Save("TutorialProgressManager", new TutorialProgressManager.TutorialData { finishedMine = 0, allowMissions = true, seeBoosterUnlockedDialog = 7 });
		Save("EnergyManagerWithBatteries", new EnergyManagerWithBatteries.EnergyData { lives = lives, lastRefillUtc = DateTime.UtcNow.AddMinutes(-minutesBack) });
		SerializableDictionary<string, int> wallet = new SerializableDictionary<string, int>();
		wallet.Add("item-crystal", crystals);
		Save("SpecialInvetory", wallet);
		foreach (string booster in BoosterSelectScreen.boosteNames)
		{
			Save(booster, new BoosterSelect.BoosterSelectData { freeUse = booster == free ? 1 : 0 });
		}
		string stars = string.Concat(Enumerable.Range(0, 11).Select(i => "<item><key><string>mine" + i.ToString("00") + "</string></key><value><float>1</float></value></item>"));
		PlayerPrefs.SetString("MineManager", "<MineDataToSave><starsGained>" + stars + "</starsGained></MineDataToSave>");
		StartPastTutorial();
	}

	static void Save(string key, object data)
	{
		PlayerPrefs.SetString(key, GameSaver.SerializeObjectToString(data, data.GetType()));
	}

	// the lives the meter shows: its bottles less those whose fill (the missing life's cover) shows
	static int MeterLives()
	{
		MenuEnergyMeter meter = ScreenGuiContainer.Instance.MainScreenInstance.GetComponentInChildren<MenuEnergyMeter>();
		UISprite[] fills = meter.GetComponentsInChildren<UISprite>().Where(s => s.name == "fill").ToArray();
		return fills.Length - fills.Count(s => s.fillAmount > 0f);
	}

	// Boosters paid beyond the crystals refuse the dig with the not-enough message; unselecting one
	// gives back what it cost; with enough crystals the dig starts with both boosters on.
	[Fact]
	public void TooFewCrystalsForTheBoostersRefuseTheDigEnoughStartItWithThem()
	{
		Start(5, 0, 150);
		Tap("minePrefab0");
		Tap("fireMagic");
		Tap("coinMagnet");
		Assert.Equal(-50, Wallet.DiamondsCount);
		Tap("StartDigButton");
		Assert.False(GameController.Instance.isInGame);
		Assert.Contains(Language.Get("Not_enough"), DialogGui.Instance.texts[0].text);
		Tap("coinMagnet");
		Assert.Equal(50, Wallet.DiamondsCount);

		Wallet.Add(Wallet.DiamondItem, 150);
		Tap("coinMagnet");
		Tap("StartDigButton");
		Assert.True(GameController.Instance.isInGame);
		Assert.Equal(100, Wallet.DiamondsCount);
		Assert.True(FunSingleton<GemSetManager>.Instance.inUse);
		Assert.True(Miner.Instance.coinMagnet.activeSelf);
	}

	// A booster picked and put back before the dig is not counted as spent on it.
	[Fact]
	public void BoosterPutBackBeforeTheDigIsNotCountedSpent()
	{
		Start(5, 0, 200);
		Tap("minePrefab0");
		Tap("fireMagic");
		Tap("coinMagnet");
		Tap("coinMagnet");
		Tap("StartDigButton");
		Assert.True(GameController.Instance.isInGame);
		Assert.Equal((100, 100), (Wallet.DiamondsCount, Wallet.GetAmount("booster-spent")));
	}

	// A booster's free use goes before crystals; closing the booster screen gives back what the boosters
	// took, and a dig started keeps it spent.
	[Fact]
	public void FreeUseGoesFirstAndClosingTheBoostersGivesBackWhatTheyTook()
	{
		Start(5, 0, 100, "fireMagic");
		BoosterSelect fire = ScreenGuiContainer.Instance.BoosterScreen.boosterSelects[0];
		Tap("minePrefab0");
		Tap("fireMagic");
		Tap("coinMagnet");
		Assert.Equal((0, 0), (fire.data.freeUse, Wallet.DiamondsCount));
		Tap("BoosterScreen/hideButton");
		Assert.Equal((1, 100), (fire.data.freeUse, Wallet.DiamondsCount));

		Tap("minePrefab0");
		Tap("fireMagic");
		Tap("StartDigButton");
		Assert.True(GameController.Instance.isInGame);
		Assert.Equal((0, 100), (fire.data.freeUse, Wallet.DiamondsCount));
	}

	// Two lives whose last refill lies 45 minutes back are four, the next in 15 minutes; the meter's
	// "+" opens the refill dialog with its price and wait; too few crystals are refused, enough fill the lives.
	[Fact]
	public void MeterShowsRefilledLivesAndItsPlusRefillsForCrystals()
	{
		Start(2, 45, 5);
		Assert.Equal(4, Energy.getLives());
		Assert.Equal(4, MeterLives());
		Assert.Matches(@" 1[45]:[0-5]\d$", Scenes.FindActive("refillIn").GetComponent<UILabel>().text);

		Tap("EnergyPlus");
		Assert.True(BigDialog.instance.IsShowed);
		Assert.Equal("10", BigDialog.instance.cost1Text.text);
		Assert.Matches(@" 1[45]m\d+s$", BigDialog.instance.refillTitle.text);
		Tap("button1");
		Assert.Equal(4, Energy.getLives());
		Assert.Contains(Language.Get("Not_enough"), DialogGui.Instance.texts[0].text);

		Wallet.Add(Wallet.DiamondItem, 5);
		Tap("button1");
		Assert.Equal(5, MeterLives());
		Assert.Equal(0, Wallet.DiamondsCount);
		InGameSerializedObject.SaveObjects(true);
		StartPastTutorial();
		Assert.Equal(5, Energy.getLives());
	}

	// A dig uses a life, which the meter shows back in the menu; with none left the dig start
	// opens the refill dialog instead.
	[Fact]
	public void DigUsesALifeSeenOnTheMeterAndWithNoneLeftOpensTheRefill()
	{
		Start(1, 0, 0);
		Tap("minePrefab0");
		Tap("StartDigButton");
		Assert.True(GameController.Instance.isInGame);
		Energy.forceDie();
		EngineHost.Run(300);
		Tap("ContinueButton");
		Assert.Equal(0, MeterLives());

		Tap("minePrefab0");
		Tap("StartDigButton");
		Assert.False(GameController.Instance.isInGame);
		Assert.True(BigDialog.instance.IsShowed);
		Assert.Equal("50", BigDialog.instance.cost1Text.text);
	}
}
