/*
 * Runs two separate energy systems. Out of a dig it keeps saved lives. They refill one per
 * refillSeconds of UTC time up to the limit, counted from lastRefillUtc. Changes are reported
 * through energyChanged, and once a second through timeChanged. During a dig it keeps a float
 * energy starting at digHealth. Each frame, poison, burn, bite and negative regeneration drain it,
 * and positive regeneration refills it. Changes are reported through gameEnergyChanged. startGame
 * spends a life and enters the dig; startMenu returns. Refills are worked out lazily, whenever
 * lives are read or changed, or each second in the menu.
 */
using System;
using UnityEngine;

// Menu lives (batteries) and, during a dig, the miner's energy.
public class EnergyManagerWithBatteries : InGameSerializedSingleton<EnergyManagerWithBatteries>
{
	public enum GameState
	{
		inMenu,
		inGame
	}

	public const int LevelUpRefill = 5;
	public const int baseLivesLimit = 5;
	public const int boughtLivesLimit = 7;

	public float refillSeconds = 20 * 60;
	public float biteDamagePerSecond = 1f;

	[Serializable]
	public class EnergyData
	{
		public int lives;
		public int livesLimit;
		/// <summary>
		/// Start of the current refill period. While lives are full it is kept at now, so the first
		/// refill comes a full period after a life is spent.
		/// </summary>
		public DateTime lastRefillUtc;

		public EnergyData()
		{
			lives = baseLivesLimit;
			livesLimit = baseLivesLimit;
			lastRefillUtc = DateTime.UtcNow;
		}
	}

	EnergyData data = new EnergyData();

	public event Action<int, bool> energyChanged;
	public event Action<float> timeChanged;
	public event Action<float, bool> gameEnergyChanged;

	public override Type SerializeType { get { return typeof(EnergyData); } }

	public override object SerializedObject
	{
		get { return data; }
		set { data = value as EnergyData ?? (EnergyData)EmptySerializedObject; }
	}

	public override object EmptySerializedObject
	{
		get { return new EnergyData(); }
		set { }
	}

	#region menu lives

	public int livesLimit { get { return data.livesLimit; } }

	public int getLives()
	{
		updateRefill();
		return data.lives;
	}

	public bool canStart()
	{
		return getLives() > 0;
	}

	public void addLives(int count)
	{
		updateRefill();
		int old = data.lives;
		// Extra lives past the limit are dropped and the count never falls below zero: 3 lives
		// with limit 5 plus 4 gives 5.
		data.lives = Mathf.Clamp(data.lives + count, 0, data.livesLimit);
		// Reaching the limit restarts the refill clock.
		if (data.lives >= data.livesLimit)
			data.lastRefillUtc = DateTime.UtcNow;
		if (old != data.lives && energyChanged != null)
			energyChanged(data.lives, data.lives > old);
	}

	public void increaseLivelimit()
	{
		// The new limit is also filled: adding 7 clamps to exactly the limit.
		data.livesLimit = boughtLivesLimit;
		addLives(data.livesLimit);
		fireEvents();
		Save();
	}

	public void saveImmediately()
	{
		Save();
	}

	public float secondsToRefill
	{
		get
		{
			if (data.lives >= data.livesLimit)
				return 0f;
			// Example: with 1200-second periods and 500 seconds gone, 700 seconds remain.
			return Mathf.Max(0f, refillSeconds - (float)(DateTime.UtcNow - data.lastRefillUtc).TotalSeconds);
		}
	}

	public void fireEvents()
	{
		updateRefill();
		if (energyChanged != null)
			energyChanged(data.lives, true);
		if (timeChanged != null)
			timeChanged(secondsToRefill);
	}

	void updateRefill()
	{
		DateTime now = DateTime.UtcNow;
		if (data.lives >= data.livesLimit)
		{
			data.lastRefillUtc = now;
			return;
		}
		// A timestamp in the future is pulled back to now, so the elapsed time and the refill
		// count never go negative.
		if (data.lastRefillUtc > now)
			data.lastRefillUtc = now;
		// Example: 2 lives, limit 5, 2500 seconds gone, 1200-second periods: 2 lives refill,
		// giving 4. The clock moves ahead by 2400 seconds, keeping 100 seconds of progress.
		// Reaching the limit instead restarts the clock at now.
		int refilled = (int)((now - data.lastRefillUtc).TotalSeconds / refillSeconds);
		if (refilled > 0)
		{
			data.lives = Mathf.Min(data.livesLimit, data.lives + refilled);
			data.lastRefillUtc = data.lives >= data.livesLimit ? now : data.lastRefillUtc.AddSeconds(refilled * refillSeconds);
			if (energyChanged != null)
				energyChanged(data.lives, true);
			Save();
		}
	}

	public void HandleApplicationPause(bool pause)
	{
		// Pausing saves; resuming works out missed refills and re-sends the current values to
		// listeners.
		if (pause)
			Save();
		else
			fireEvents();
	}

	public void HandleQuit()
	{
		Save();
	}

	#endregion

	#region in game energy

	public bool isInGame;
	public bool isFlawless;
	public bool tutorialImortality;
	public bool anyHitAfterTutorial;
	public bool biting;

	public float poisonStreangeMultiplayer = 1f;
	public float fireStreangeMultiplayer = 1f;
	// Energy regained per second during a dig.
	public float regeneration;

	float gameEnergy;
	float maxGameEnergy;
	float poisonUntil, poisonPerSecond;
	float burnUntil, burnPerSecond;
	float poisonImunityUntil = -1f;
	float lastTimeEvent = -1f;

	public bool isImuneToPoison { get { return Time.time < poisonImunityUntil; } }

	// The small revive gives +10.
	public bool canBigRevive { get { return maxGameEnergy > 10f; } }

	public void startGame(bool useEnergy)
	{
		if (useEnergy && getLives() > 0)
		{
			// Spending a life while full starts the refill period now instead of from an old
			// timestamp.
			bool wasFull = data.lives >= data.livesLimit;
			data.lives--;
			if (wasFull)
				data.lastRefillUtc = DateTime.UtcNow;
			if (energyChanged != null)
				energyChanged(data.lives, false);
			Save();
		}
		isInGame = true;
		isFlawless = true;
		biting = false;
		anyHitAfterTutorial = false;
		// Damage is ignored while getFinishedMine is negative.
		tutorialImortality = InGameSerializedSingleton<TutorialProgressManager>.Instance.getFinishedMine < 0;
		poisonUntil = burnUntil = poisonImunityUntil = -1f;
		// Energy starts at no less than 1, even when digHealth is zero or negative.
		maxGameEnergy = Mathf.Max(1, AttributeManager.Instance.digHealth);
		gameEnergy = maxGameEnergy;
		if (gameEnergyChanged != null)
			gameEnergyChanged(gameEnergy, true);
	}

	public void startMenu()
	{
		isInGame = false;
		biting = false;
		poisonUntil = burnUntil = -1f;
		fireEvents();
	}

	public bool DecreaseGameEnergy(int damage, string statisticsName, bool sound, bool hit)
	{
		if (hit)
			anyHitAfterTutorial = true;
		// Hits are recorded before the check, so a hit still counts during immortality or with
		// zero damage.
		if (tutorialImortality || damage <= 0)
			return false;
		// A hit with this statistics name starts the bite drain, which Update applies each frame
		// until stopBite.
		if (statisticsName == "Grumpy_robot")
			biting = true;
		changeGameEnergy(-damage);
		return true;
	}

	public void IncreaseGameEnergy(float amount, bool sound, bool fire)
	{
		gameEnergy = Mathf.Min(maxGameEnergy, gameEnergy + Mathf.Max(0f, amount));
		if (fire && gameEnergyChanged != null)
			gameEnergyChanged(gameEnergy, true);
	}

	void changeGameEnergy(float delta)
	{
		if (delta >= 0f)
		{
			IncreaseGameEnergy(delta, false, true);
			return;
		}
		// At zero, further damage neither changes the flawless flag nor raises the event again.
		if (gameEnergy <= 0f)
			return;
		isFlawless = false;
		gameEnergy = Mathf.Max(0f, gameEnergy + delta);
		if (gameEnergyChanged != null)
			gameEnergyChanged(gameEnergy, false);
	}

	public void setPoisoned(float time, float strength)
	{
		if (isImuneToPoison)
			return;
		poisonUntil = Time.time + time;
		// The multiplier in force when poisoned is applied; changing it later doesn't affect
		// poison already running.
		poisonPerSecond = strength * poisonStreangeMultiplayer;
	}

	public void burn(float time, float damage)
	{
		burnUntil = Time.time + time;
		burnPerSecond = damage * fireStreangeMultiplayer;
	}

	public void turnOnPoisonImunity(float duration)
	{
		poisonImunityUntil = Time.time + duration;
		poisonUntil = -1f;
	}

	public void stopFire()
	{
		burnUntil = -1f;
	}

	public bool stopBite()
	{
		bool was = biting;
		biting = false;
		return was;
	}

	// Giving up: the miner dies without the revive offer.
	public void forceDie()
	{
		gameEnergy = 0f;
		biting = false;
		poisonUntil = burnUntil = -1f;
		if (gameEnergyChanged != null)
			gameEnergyChanged(gameEnergy, true);
		// Energy is set to zero and the event raised before the miner is killed.
		Miner.Instance.Kill();
	}

	#endregion

	void Update()
	{
		if (isInGame)
		{
			if (gameEnergy <= 0f || tutorialImortality)
				return;
			float dt = Time.deltaTime;
			float loss = 0f;
			if (Time.time < poisonUntil)
				loss += poisonPerSecond * dt;
			if (Time.time < burnUntil)
				loss += burnPerSecond * dt;
			if (biting)
				loss += biteDamagePerSecond * dt;
			// Negative regeneration adds to the loss. Example: poison 2 per second with
			// regeneration −1 over 0.5 seconds loses 1.5. Positive regeneration heals only in
			// frames with no loss.
			if (regeneration < 0f)
				loss -= regeneration * dt;
			if (loss > 0f)
				changeGameEnergy(-loss);
			else if (regeneration > 0f && gameEnergy < maxGameEnergy)
				IncreaseGameEnergy(regeneration * dt, false, true);
		}
		else if (Time.realtimeSinceStartup - lastTimeEvent >= 1f)
		{
			// Real time since startup drives the menu check, so the once-a-second update carries
			// on when the time scale is zero.
			lastTimeEvent = Time.realtimeSinceStartup;
			updateRefill();
			if (timeChanged != null)
				timeChanged(secondsToRefill);
		}
	}
}
