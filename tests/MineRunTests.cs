using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Jobs 4-6: paying for boosters, steering the miner by swipes, and levelling up from the run's experience.
public class MineRunTests : EngineTest
{
	static T Make<T>(string name, bool active = true) where T : Component
	{
		return GeneratorTests.Make<T>(name, active);
	}

	// Job 4: a booster uses its free use first, then crystals; closing the screen gives back what was
	// paid, and once the dig starts the payment stays spent.
	[Fact]
	public void BoosterUsesFreeUseThenCrystalsRefundsOnCloseAndKeepsPaymentOnStart()
	{
		SpecialInvetory wallet = Make<SpecialInvetory>("wallet");
		wallet.Add(wallet.DiamondItem, 20);
		BoosterSelect booster = Make<BoosterSelect>("shield", false);
		booster.cost = 5;
		booster.gameObject.SetActive(true);

		booster.data.selected = true;
		booster.changeCoins(false);
		Assert.Equal(0, booster.data.freeUse);
		Assert.Equal(20, wallet.DiamondsCount);
		booster.putBackCoins();
		Assert.Equal(1, booster.data.freeUse);

		booster.data.freeUse = 0;
		booster.changeCoins(false);
		Assert.Equal(15, wallet.DiamondsCount);
		booster.data.selected = false;
		booster.changeCoins(false);
		Assert.Equal(20, wallet.DiamondsCount);

		booster.data.selected = true;
		booster.changeCoins(false);
		booster.putBackCoins();
		Assert.Equal(20, wallet.DiamondsCount);

		booster.changeCoins(false);
		booster.clearTemporaryData();
		booster.putBackCoins();
		Assert.Equal(15, wallet.DiamondsCount);
	}

	// Job 5: while active, a swipe queues its main direction and is reported; a tap too short to be a
	// swipe, a swipe high on the screen while canTooTop is off, and any swipe while deactivated are not.
	[Fact]
	public void SwipesQueueTheirDirectionOnlyWhenActiveLongEnoughAndLowEnough()
	{
		TapChecker tap = Make<TapChecker>("tap");
		List<InputSession> reported = new List<InputSession>();
		tap.OnNthSwipe += reported.Add;
		Vector2 mid = new Vector2(Screen.width / 2, Screen.height / 2);
		Vector2 top = new Vector2(Screen.width / 2, Screen.height - 5);
		tap.Activate();
		EngineHost.Swipe(mid, mid + new Vector2(200, 30), 5);
		EngineHost.Run(10);
		EngineHost.Swipe(mid, mid + new Vector2(-20, -200), 5);
		EngineHost.Run(10);
		EngineHost.Swipe(mid, mid + new Vector2(2, 0), 5);
		EngineHost.Run(10);
		Assert.Equal(new[] { TapChecker.SwipeMainDirection.RIGHT, TapChecker.SwipeMainDirection.DOWN }, tap.swipeDirs.ToArray());
		Assert.Equal(2, reported.Count);

		tap.canTooTop = false;
		EngineHost.Swipe(top, top + new Vector2(-200, 0), 5);
		EngineHost.Run(10);
		tap.Deactivate();
		EngineHost.Swipe(mid, mid + new Vector2(-200, 0), 5);
		EngineHost.Run(10);
		Assert.Equal(2, tap.swipeDirs.Count);
		Assert.Equal(2, reported.Count);
	}

	// Job 6: the run's experience fills the level from the ranks table; the level switches only when
	// the next threshold is reached, keeping the rest, and marks the level-up reward.
	[Fact]
	public void ExperienceFromTheRunLevelsUpAtTheTableThresholdKeepingTheRest()
	{
		Make<OnlineFeatures>("online");
		Make<EndGameProgressManager>("endGame");
		Make<AttributeManager>("attributes");
		Make<TrophyManager>("trophies");
		LevelManager levels = Make<LevelManager>("levels");
		int next = levels.NextLevelIn;
		Assert.True(next > 0);

		Assert.False(levels.addExperience(next - 1));
		Assert.True(levels.addExperience(11));
		levels.Switch();
		Assert.Equal(1, levels.CurrentLevel);
		Assert.Equal(10, levels.experiences);
		Assert.True(AttributeManager.Instance.LevelUpRewardToAdd);
		Assert.False(levels.levelCompleted());
	}
}
