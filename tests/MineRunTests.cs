using System.Linq;
using UnityEngine;
using Xunit;

// In the dig, enemy hits, near misses, magic flasks, the finish line, a teleport and the score.
public class MineRunTests : DigTest
{
	// Running into an enemy the generator placed costs the miner the enemy's damage in game
	// energy, once, and frees its cell.
	[Fact]
	public void EnemyHitCostsGameEnergyOnceAndFreesItsCell()
	{
		StartDig();
		Enemy enemy = Placed().OfType<Enemy>().First(e => !(e is SpiderNetEnemy));
		// what the miner reads: the energy its change event reports
		float left = 0f;
		EnergyManagerWithBatteries.Instance.gameEnergyChanged += (e, up) => left = e;
		PassDown(enemy, 0f);
		Assert.Equal(AttributeManager.Instance.digHealth - enemy.EnergyDecrease, left);
		Assert.DoesNotContain(enemy, Placed());
		Assert.Equal(0, EngineHost.ErrorCount);
	}

	// What the miner takes scores; at the end of the dig the score is multiplied by
	// the mine's multiplier, kept as the mine's best and given to the level as experience.
	[Fact]
	public void RunScoreIsMultipliedAtTheEndKeptAsTheMinesBestAndGivenAsExperience()
	{
		StartDig();
		int before = LevelManager.Instance.experiences;
		ScoreManager score = ScoreManager.Instance;
		int mult = MineManager.Instance.getActualMineMultiplier;
		// coins with no enemy beside them (passing an enemy close by scores a near miss)
		Coin[] coins = Placed().OfType<Coin>().Where(c => !Placed().OfType<Enemy>().Any(e => Mathf.Abs(e.mappedPositions[0].row - c.mappedPositions[0].row) < e.TakenRows)).Take(2).ToArray();
		int taken = coins.Sum(c => c.takenScore) * mult;
		Assert.True(taken > 0);
		foreach (Coin c in coins)
			PassDown(c, 0f);
		Assert.Equal(taken, score.digScore);

		ToolsGameObject.BroadcastAll("OnGameEnd");
		Assert.Equal(taken, score.digScore);
		Assert.Equal(taken, score.aMine.highScore);
		Assert.Equal(before + taken, LevelManager.Instance.experiences);
	}

	// Each magic flask the miner takes fills one flask of the bar and adds a mana potion to the
	// dig's bag; the last one needed starts the magic, and after it the generator places no more flasks.
	[Fact]
	public void MagicFlasksFillTheBarAndTheLastNeededStartsTheMagic()
	{
		StartDig();
		GemSetManager gems = GemSetManager.Instance;
		int need = gems.GemsToCollect;
		int row = 0;
		// down the mine, taking each flask placed, until the magic starts
		for (; !gems.inUse && row < 30; row += 5)
		{
			Miner.Instance.transform.localPosition = new Vector3(0f, controller.positionMapper.GetRowSceneY(row), 0f);
			EngineHost.Step();
			foreach (Gem g in Placed().OfType<Gem>().Where(g => !gems.inUse).ToArray())
			{
				PassDown(g, 0f);
				Assert.Equal(gems.CollectedGems == need, gems.inUse);
			}
		}
		Assert.True(gems.inUse);
		Assert.Equal(need, gems.CollectedGems);
		Assert.Equal(need, SpecialInvetory.Instance.GetAmountInSessionBag("ManaPotion"));

		Miner.Instance.transform.localPosition = new Vector3(0f, controller.positionMapper.GetRowSceneY(row + controller.RowsAhead), 0f);
		EngineHost.Step();
		Assert.DoesNotContain(Placed(), o => o is Gem && o.mappedPositions[0].row > row + controller.RowsAhead + 2);
		Assert.Equal(0, EngineHost.ErrorCount);
	}

	// From the map: the coins and the crystal taken in the dig reach the wallet once the run is over.
	[Fact]
	public void CoinsAndCrystalsTakenInTheDigReachTheWalletAfterTheRun()
	{
		StartDig();
		SpecialInvetory wallet = SpecialInvetory.Instance;
		int coins = wallet.CoinsCount, crystals = wallet.DiamondsCount;
		Coin[] taken = Placed().OfType<Coin>().Take(3).ToArray();
		Diamond crystal = Placed().OfType<Diamond>().First();
		foreach (Coin c in taken)
			PassDown(c, 0f);
		PassDown(crystal, 0f);
		Assert.Equal(taken.Sum(c => c.value), wallet.SessionCoins);
		Assert.Equal(1, wallet.SessionDiamonds);
		EnergyManagerWithBatteries.Instance.forceDie();
		EngineHost.Run(100);
		UICamera.Click(ScreenGuiContainer.Instance.StatsScreenInstance.ContinueButton.gameObject);
		EngineHost.Run(30);
		Assert.Equal(coins + taken.Sum(c => c.value), wallet.CoinsCount);
		Assert.Equal(crystals + 1, wallet.DiamondsCount);
	}

	// Passing close by an enemy without touching it is a near miss that scores; running into
	// it is none.
	[Fact]
	public void PassingBesideAnEnemyIsANearMissButHittingItIsNot()
	{
		StartDig();
		Enemy[] enemies = Placed().OfType<Enemy>().Where(e => !(e is SpiderNetEnemy)).Take(2).ToArray();
		PassDown(enemies[0], controller.positionMapper.ColDistance);
		Assert.Equal(1, ScoreManager.Instance.nearMisses);
		PassDown(enemies[1], 0f);
		Assert.Equal(1, ScoreManager.Instance.nearMisses);
		Assert.False(enemies[1].gameObject.activeSelf);
		Assert.Equal(0, EngineHost.ErrorCount);
	}

	// The finish line lies at the mine's depth: the miner digs on past the depth before it, and the dig
	// ends, counted as the mine's whole depth, once the miner passes it (beside the columns, where nothing is placed).
	[Fact]
	public void TheDigEndsAtTheMinesDepthAndNotBefore()
	{
		StartDig();
		int depth = MineManager.Instance.selectedMineData.mineDepth;
		for (float d = depth / 2f; d < depth + 3f; d += 0.5f)
		{
			Miner.Instance.transform.localPosition = new Vector3(50f, GameController.Instance.StartCenterPosition.y - d * Miner.coordToMeter, 0f);
			EngineHost.Step();
			Assert.True(Miner.Instance.IsAlive || d > depth - 3f, d + " m");
		}
		Assert.False(Miner.Instance.IsAlive);
		Assert.Equal(depth, DepthController.Instance.DepthInThisDig);
	}

	// Played from the map in mine 4 as a player steers: the teleport the miner takes sends it back up
	// the mine, and the bag counts it.
	[Fact]
	public void TeleportTakenInADigSendsTheMinerBackUp()
	{
		StartWithMineFourOpen();
		foreach (string path in new[] { "CraftingButtonCollider", "MineMapButtonCollider", "minePrefab3", "StartDigButton" })
			Touch(path);
		// the deepest point before the teleport is taken, and the highest after it
		float before = 0f, after = float.MaxValue;
		foreach (int step in new[] { 100, -1, 40, -1, 1, 280, 1, 45, -1, 210, 1, 265, 1, 60 })
		{
			if (step > 1)
				for (int i = 0; i < step; i++)
				{
					EngineHost.Step();
					if (SpecialInvetory.Instance.GetAmountInSessionBag("teleport") == 0)
						before = Mathf.Max(before, DepthController.Instance.DepthInThisDig);
					else
						after = Mathf.Min(after, DepthController.Instance.DepthInThisDig);
				}
			else
				Swipe(new Vector2(step, 0f));
		}
		Assert.Equal(1, SpecialInvetory.Instance.GetAmountInSessionBag("teleport"));
		Assert.True(after < before - 10f, after + " m after " + before + " m");
	}

	// Played from the map in mine 1: the magnet booster chosen on the booster screen draws in the coins
	// beside the miner, so the same dig takes more coins with it than without it.
	[Fact]
	public void TheSameDigTakesMoreCoinsWithTheMagnetBooster()
	{
		int without = CoinsOfADigInMineOne(false);
		Assert.True(CoinsOfADigInMineOne(true) > without, without + " coins without the magnet");
	}

	// The coins that a dig in mine 1 takes in 700 frames, started on a save with the magnet open (mines 1-11 starred).
	int CoinsOfADigInMineOne(bool magnet)
	{
		PlayerPrefs.DeleteAll();
		PlayerPrefs.SetString("TutorialProgressManager", "<TutorialData><finishedMine>0</finishedMine><allowMissions>true</allowMissions><seeBoosterUnlockedDialog>7</seeBoosterUnlockedDialog></TutorialData>");
		PlayerPrefs.SetString("MineManager", "<MineDataToSave><starsGained>" + string.Concat(Enumerable.Range(0, 11).Select(i =>
			"<item><key><string>mine" + i.ToString("00") + "</string></key><value><float>1</float></value></item>")) + "</starsGained></MineDataToSave>");
		PlayerPrefs.Save();
		StartPastTutorial();
		Tap("minePrefab0");
		if (magnet)
			Tap("coinMagnet");
		Tap("StartDigButton");
		EngineHost.Run(700);
		return SpecialInvetory.Instance.SessionCoins;
	}

	// For a returning player, past the tutorial (whose layer the menu hides): the dig from the map goes
	// down from the top and ends, given up at the revive or at the finish, with a score on the results' four
	// lines, each named for what it counts, and the mine's stars are saved as a number.
	[Fact]
	public void ReturningPlayersDigGoesDownAndEndsWithAScore()
	{
		PlayerPrefs.SetString("TutorialProgressManager", "<TutorialData><finishedMine>5</finishedMine><allowMissions>true</allowMissions><craftingState>finished</craftingState></TutorialData>");
		StartPastTutorial();
		foreach (string path in new[] { "MineMapButtonCollider", "minePrefab0", "StartDigButton" })
			Tap(path);
		Assert.InRange(DepthController.Instance.DepthInThisDig, 1f, 59f);
		for (int i = 0; i < 20 && ScreenGuiContainer.Instance.CurrentDisplayedInstance != ScreenGuiContainer.Instance.StatsScreenInstance; i++)
		{
			if (Miner.Instance.reviveDialog.gameObject.activeSelf)
				foreach (string path in new[] { "reviveDialog/dieButton", "FullInventoryDialog/die" })
					Tap(path);
			EngineHost.Run(100);
		}
		Assert.Same(ScreenGuiContainer.Instance.StatsScreenInstance, ScreenGuiContainer.Instance.CurrentDisplayedInstance);
		Assert.True(ScoreManager.Instance.digScore > 0);
		EngineHost.Run(300);
		Assert.Equal(new[] { "Treasures", "Items", "Enemies", "Near misses" }, Scenes.Screen().Where(l => l.StartsWith("label myName: ")).Select(l => l.Substring(14)));
		Assert.False(float.IsNaN(MineManager.Instance.savedData.starsGained["mine00"]));
	}
}
