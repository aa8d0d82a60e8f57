/*
 * Tracks the score of the current dig by score category, turns it into per-mine best records at
 * the end of a run, and reports those records to leaderboards and to the online and clan score
 * services. A run begins with OnPrepareStart, which clears the running totals and snapshots the
 * selected mine's previous bests. addScore then accumulates raw points per category, and OnGameEnd
 * applies the multipliers, heroic doubling and speed-run time bonus, then records the result
 * through ScoreForMine.setEnd and triggers sending. All persistent values live in one
 * HighScoreData object that the serialization base class reads and writes through
 * SerializedObject, and Save writes it back. Network replies arrive through syncResult and
 * syncScoreResulet, which move the SynchronizeState fields between notSynchronized, inProgress and
 * synchronized.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Manager zpracovávající a ukládající výsledky hráčů.
/// </summary>
public class ScoreManager : InGameSerializedObject
{
	/// <summary>
	/// The numeric values of these members are used directly as indexes into the 12-entry score
	/// part arrays, from unknow at 0 to timeBonus at 11. Several properties below hard-code those
	/// indexes, so reordering or inserting members shifts every stored and derived part.
	/// </summary>
	public enum scoreType
	{
		unknow = 0,
		items,
		coins,
		treasures,
		enemy,
		enviroment,
		manaPotions,
		nearMiss,
		perfectDrill,
		healPotion,

		noScore,
		timeBonus,
		max
	}


	//statické
	public const int HeroicModeScoreMult = 2;
	/// <summary>
	/// Set by Instance or Awake and cleared by OnDestroy and OnApplicationQuit, after which the
	/// next access searches the scene again.
	/// </summary>
	private static ScoreManager m_Instance = null;

	public event System.Action<int> scoreChanged;
	public event System.Action<int> scoreReseted;
	public event System.Action<int> coinChanged;
	//dočasné
	ScoreForMine actualMine;
	//data
	private bool isFlawless;
	private HighScoreData highScoreData = new HighScoreData();
	//multiplayer
	public enum SynchronizeState
	{
		notSynchronized,
		synchronized,
		inProgress,
	}

	public ScoreForMine aMine { get {return actualMine;} }

	public static ScoreManager Instance
	{
		get
		{
			// Looks the manager up in the scene on first use. If none exists it logs an error and
			// returns null, so callers get null rather than an exception.
			if (m_Instance == null)
			{
				m_Instance = GameObject.FindObjectOfType (typeof (ScoreManager)) as ScoreManager;
				if (m_Instance == null)
				{
					Debug.LogError ("NO ScoreManager in scene");
				}
			}
			return m_Instance;
		}
	}

	//multiplayer

	public void OnPlayerScoreRetrieved(SocialPlatform.Leaderboard leaderboard, long score)
	{
		switch (leaderboard) {
		case SocialPlatform.Leaderboard.Gold:
			{
				// Gold picks the largest maxLdbScore among mines limited per time that already
				// have a record. Mines without an entry in mineScores are skipped, so no empty
				// record is created here.
				int max = 0;
				//find the mine with max score
				List<DataForMine> allMines = FunSingleton<MinesInstanceManager>.Instance.GetAllReferences ();
				for (int i = 0; i < allMines.Count; i++) {
					if(allMines[i].mineLimitedType == DataForMine.MineLimitType.PerTime
					   && highScoreData.mineScores.ContainsKey(allMines[i].name)
					   && highScoreData.mineScores[allMines[i].name].maxLdbScore > max)
					{
						max = highScoreData.mineScores[allMines[i].name].maxLdbScore;
					}
				}
				// The local best is pushed only when it beats what the server returned. For
				// example, local 120 against server 100 reports 120, while an equal or larger
				// server value sends nothing.
				if(max > score)
				{
					InGameSerializedSingleton<OnlineFeatures>.Instance.ReportScore(leaderboard, max);
				}
				break;
			}


		case SocialPlatform.Leaderboard.Score20:
		case SocialPlatform.Leaderboard.Score40:
		case SocialPlatform.Leaderboard.Score60:
		case SocialPlatform.Leaderboard.Score80:
		{
			// Maps the leaderboard to a mine number by 19 + 20 × (value − 2); for enum values 2
			// through 5 this gives 19, 39, 59 and 79, the mine numbers OnGameEnd checks before
			// reporting to these leaderboards. The mine's highScore is reported only when it
			// exceeds the server score.
			string mineName = InGameSerializedSingleton<MineManager>.Instance.getMineDataByNum(19 + 20 * ((int)leaderboard - 2)).name;
			if(highScoreData.mineScores.ContainsKey(mineName)
			   && highScoreData.mineScores[mineName].highScore > score)
			{
				InGameSerializedSingleton<OnlineFeatures>.Instance.ReportScore(leaderboard, highScoreData.mineScores[mineName].highScore);
			}
			break;
		}
		default:
			break;
		}
	}

	public void sendLDB(SocialPlatform.Leaderboard leaderboard, long score)
	{
		InGameSerializedSingleton<OnlineFeatures>.Instance.ReportScore (leaderboard, score);
	}

	/// <summary>
	/// Clears the static reference so Instance searches the scene again the next time it is read.
	/// </summary>
	protected override void OnDestroy()
	{
		m_Instance = null;
	}
	
	protected override void Awake ()
	{
		base.Awake ();
		if (m_Instance == null) 
		{
			m_Instance = this;
		}
		// Saved data may hold shorter part arrays than the 12 entries the scoreType indexes need.
		// Each short array is replaced by a 12-entry copy with the missing tail set to zero, so
		// existing values keep their positions and later indexing stays in range.
		if (highScoreData.partScore.Length < 12) 
		{
			Debug.Log("ADD NEW PART SCORE TYPE TO ARRAY!!!");
			int[] newArray = new int[12];
			for(int i = 0; i < highScoreData.partScore.Length; i++)
			{
				newArray[i] = highScoreData.partScore[i];
			}
			for(int i = highScoreData.partScore.Length; i < 12; i++)
			{
				newArray[i] = 0;
			}
			highScoreData.partScore = newArray;
		}	
		if (highScoreData.nonmultiplayScoreParts.Length < 12) 
		{
			Debug.Log("ADD NEW PART SCORE TYPE TO ARRAY!!!");
			int[] newArray = new int[12];
			for(int i = 0; i < highScoreData.nonmultiplayScoreParts.Length; i++)
			{
				newArray[i] = highScoreData.nonmultiplayScoreParts[i];
			}
			for(int i = highScoreData.nonmultiplayScoreParts.Length; i < 12; i++)
			{
				newArray[i] = 0;
			}
			highScoreData.nonmultiplayScoreParts = newArray;
		}
		if (highScoreData.nonmultiplayScoreParts.Length < 12)
		{
			Debug.Log("ADD NEW PART SCORE TYPE TO ARRAY!!!");
			int[] newArray = new int[12];
			for(int i = 0; i < highScoreData.nonmultiplayScoreParts.Length; i++)
			{
				newArray[i] = highScoreData.nonmultiplayScoreParts[i];
			}
			for(int i = highScoreData.nonmultiplayScoreParts.Length; i < 12; i++)
			{
				newArray[i] = 0;
			}
			highScoreData.nonmultiplayScoreParts = newArray;
		}	
		// Per-mine records get the same widening for their best and snapshot part arrays. Only
		// fields of the record objects are reassigned, so the dictionary itself is not modified
		// during the loop.
		foreach (KeyValuePair<string, ScoreForMine> item in highScoreData.mineScores) {
			ScoreForMine this_score = item.Value;
			if (this_score.maxPartScore.Length < 12) 
			{
				int[] newArray = new int[12];
				for(int i = 0; i < this_score.maxPartScore.Length; i++)
				{
					newArray[i] = this_score.maxPartScore[i];
				}
				for(int i = this_score.maxPartScore.Length; i < 12; i++)
				{
					newArray[i] = 0;
				}
				this_score.maxPartScore = newArray;
			}	
			if (this_score.partScorePrew.Length < 12) 
			{
				int[] newArray = new int[12];
				for(int i = 0; i < this_score.partScorePrew.Length; i++)
				{
					newArray[i] = this_score.partScorePrew[i];
				}
				for(int i = this_score.partScorePrew.Length; i < 12; i++)
				{
					newArray[i] = 0;
				}
				this_score.partScorePrew = newArray;
			}	
					
		}
		// When the loaded clan sync state is inProgress, it is set back to synchronized and the
		// batch in sendedScores is discarded, so trySendScores does not stay blocked on it.
		if (highScoreData.sendScoreSync == SynchronizeState.inProgress) 
		{
			highScoreData.sendScoreSync = SynchronizeState.synchronized;
			highScoreData.sendedScores.Clear();
		}
		
	}
	void OnApplicationQuit()
	{
		m_Instance = null;
	}
		
	#region Serialization
	public override System.Type SerializeType
	{
		get { return typeof(HighScoreData); }
	}
	
	public override object SerializedObject
	{
		get { return highScoreData; }
		set 
		{
			// A null value from the serializer yields a freshly constructed HighScoreData, so the
			// rest of the class can rely on highScoreData not being null.
			if(value == null)
				highScoreData = (HighScoreData)EmptySerializedObject;
			else
				highScoreData = (HighScoreData)value; 
		}
	}
	public override object EmptySerializedObject
	{
		// Each read builds a new default object; assignments are ignored.
		get { return new HighScoreData(); }
		set { }
	}
	#endregion
	//proměnné na vnější použití
	public int digScore { get {return highScoreData.gameScore;} private set { highScoreData.gameScore = value;}}
	public int prewHighscoreForMine
	{
		get 
		{
			// The selected mine's record is resolved lazily and cached in actualMine, where it
			// stays until presetForSelected replaces it. getScoreForMine creates an empty record
			// if the mine has none yet.
			if(actualMine == null)
			{
				actualMine = highScoreData.getScoreForMine(InGameSerializedSingleton<MineManager>.Instance.selectedMineData);
			}
			return actualMine.prewHighScore;
		}
	}
	public int[] typedScoresForMine
	{
		get 
		{
			if(actualMine == null)
			{
				actualMine = highScoreData.getScoreForMine(InGameSerializedSingleton<MineManager>.Instance.selectedMineData);
			}
			return actualMine.maxPartScore;
		}
	}
	public int[] typedScorePrewForMine
	{
		get 
		{
			if(actualMine == null)
			{
				actualMine = highScoreData.getScoreForMine(InGameSerializedSingleton<MineManager>.Instance.selectedMineData);
			}
			return actualMine.partScorePrew;
		}
	}
	public int[] typedScores { get {return highScoreData.partScore;} protected set { highScoreData.partScore = value;}}
	public int scoreMultiplay { get {return highScoreData.gameMultiplay;} private set{highScoreData.gameMultiplay = value;}}
	//počty pohárů
	public int itemsScored { get {return highScoreData.itemsScored;} set{highScoreData.itemsScored=value;}}
	public int treasureScored { get {return highScoreData.treasureScored;} set{highScoreData.treasureScored = value;}}
	public int drilled { get {return highScoreData.drilled;} set { highScoreData.drilled = value; }}
	public int nearMisses { get {return highScoreData.nearMisses;} set { highScoreData.nearMisses = value; }}
	public int manaPotions { get {return highScoreData.manaPotions;} set { highScoreData.manaPotions = value; }}
	public int healPotions { get {return highScoreData.healPotions;} set { highScoreData.healPotions = value; }}
	public int perfectDrills { get {return highScoreData.pDrills;} set { highScoreData.pDrills = value; }}
	public int enemyScored { get {return highScoreData.enemyScored;} set { highScoreData.enemyScored = value; }}


	/// <summary>
	/// Sum of the previous best parts for coins, treasures, manaPotions and healPotion (indexes 2,
	/// 3, 6 and 9). The actual and non-multiplied versions below add the same indexes from their
	/// own arrays.
	/// </summary>
	public int prewTreasureScore
	{
		get{return typedScorePrewForMine[2] + typedScorePrewForMine[3] + typedScorePrewForMine[6] + typedScorePrewForMine[9];}
	}

	public int actualTreasureScore
	{
		get{return typedScores[2] + typedScores[3] + typedScores[6] + typedScores[9];}
	}

	public int nonMultiplayerTreasureScore
	{
		get{return nonmultiplayScoreParts[2] + nonmultiplayScoreParts[3] + nonmultiplayScoreParts[6] + nonmultiplayScoreParts[9];}
	}

	/// <summary>
	/// Indexes 4 and 5 are enemy and enviroment, the same pair used by the actual and
	/// non-multiplied enemy totals.
	/// </summary>
	public int prewEnemyScore
	{
		get{return typedScorePrewForMine [4] + typedScorePrewForMine [5];}
	}
	
	public int actualEnemyScore
	{
		get{return typedScores [5] + typedScores [4];}
	}

	public int nonMultiplayerEnemyScore
	{
		get{return nonmultiplayScoreParts[4] + nonmultiplayScoreParts[5];}
	}

#region super metody!
	public void addCoins(int score, scoreType type)
	{
		if (type == scoreType.coins && coinChanged != null) 
		{
			// Reports the running coin points divided by ten, rounded half up by adding 5 before
			// integer division, so 24 points gives 2 and 25 gives 3. Only the coins type raises
			// the event, and score itself is not added here.
			coinChanged((typedScores [(int)type] + 5) / 10);
		}
	}
	/// <summary>
	/// Přidá skóre do běžící hry.
	/// </summary>
	/// <returns>Reálně přidané body.</returns>
	/// <param name="score">Přidávané body.</param>
	/// <param name="type">Typ bodů.</param>
	public int addScore(int score, scoreType type)
	{
		// Points are stored raw per category. The multiplier is applied only when the total and
		// the return value are derived, so typedScores stays unmultiplied until OnGameEnd.
		typedScores [(int)type] += score;
		//očítání
		digScore = 0;
		// The total is rebuilt from every part on each call rather than incremented. For example,
		// parts 10 and 20 with multiplier 3 give digScore 90.
		for (int i = 0; i < typedScores.Length; i++) 
		{
			digScore = digScore + Mathf.FloorToInt(typedScores[i] * scoreMultiplay);
		}
		//event
		if (scoreChanged != null) 
		{
		}
		//počítadla
		if (type == scoreType.items) 
		{
			// Each type bumps its own counter once per call regardless of the points. Potions also
			// count toward treasureScored, enemies count toward both drilled and enemyScored, and
			// enviroment counts only as enemyScored.
			itemsScored++;
		}
		else if (type == scoreType.coins || type == scoreType.treasures) 
		{
			treasureScored++;
		}
		else if (type == scoreType.manaPotions)
		{
			manaPotions++;
			treasureScored++;
		}
		else if (type == scoreType.enemy) 
		{
			drilled++;
			enemyScored++;
		}
		else if (type == scoreType.enviroment) 
		{
			enemyScored++;
		}
		else if (type == scoreType.nearMiss)
		{
			nearMisses++;
		}
		else if (type == scoreType.perfectDrill)
		{
			perfectDrills++;
		}
		else if (type == scoreType.healPotion)
		{
			healPotions ++;
			treasureScored++;
		}
		//konec
		score = Mathf.FloorToInt(score * highScoreData.gameMultiplay);
		// The returned value is the added points times the current multiplier. For example, 10
		// points at multiplier 3 returns 30, while typedScores received only the raw 10.
		return score;
	}
#endregion
#region v aktuání minje
	public void clearScoreForIndex(DataForMine index)
	{
		// Resets the stored record of the given mine, creating it first if missing, and saves at
		// once.
		highScoreData.getScoreForMine(index).clear();
		Save ();
	}
	public void presetForSelected()
	{
		// Replaces the cached actualMine with the selected mine's record and copies its bests into
		// the prew fields. New bests can then be compared against the values from before this run.
		actualMine = highScoreData.getScoreForMine(InGameSerializedSingleton<MineManager>.Instance.selectedMineData);
		actualMine.presetStart();
	}
	//víc multiplayerové
	public void GeneratedObject(TakeableObject item)
	{
		// In a flawless run the generated item total is left as it was, since OnPrepareStart does
		// not reset it in that mode.
		if (!isFlawless) 
		{
			allGeneratedItemScore += item.takenScore;
		}
	}
	public int allGeneratedItemScore
	{
		set{highScoreData.lastMineGeneratedItemScore = value;}
		get{return highScoreData.lastMineGeneratedItemScore;}
	}

	//víc do manager
	public float canShowStar(DataForMine mine, int index)
	{
		// Star threshold is the run's generated item score times the star fraction and the
		// multiplier, floored, so 1000 × 0.3 × 2 gives 600. When read after a heroic run,
		// scoreMultiplay has already been doubled by OnGameEnd.
		float score = Mathf.Floor((float)allGeneratedItemScore * mine.starScorePart[index] * scoreMultiplay);

		return score;
	}
	public void OnPrepareStart(bool flawless)
	{
		isFlawless = flawless;
		// A flawless start returns before any reset, so the running totals, counters, multiplier
		// and actualMine from the previous run are kept.
		if (flawless) 
		{
			return;
		}
		// digScore is zeroed before scoreReseted fires so listeners receive 0, and the multiplier
		// is taken from the selected mine before any points can be added.
		allGeneratedItemScore = 0;
		digScore = 0;
		if(scoreReseted != null)
		{
			scoreReseted(digScore);
		}
		scoreMultiplay = InGameSerializedSingleton<MineManager>.Instance.getActualMineMultiplier;
		itemsScored = 0;
		treasureScored = 0;
		enemyScored = 0;
		drilled = 0;
		nearMisses = 0;
		perfectDrills = 0;
		healPotions = 0;
		manaPotions = 0;
		for(int i = 0; i < typedScores.Length; i++)
		{
			typedScores[i] = 0;
		}
		// Snapshots the selected mine's bests last, after the running parts are cleared.
		presetForSelected ();
	}

	public bool getIsheroic
	{
		get
		{
			// Like the two properties below, looks up the currently selected mine on every read
			// and creates an empty record for it if missing.
			return highScoreData.getScoreForMine (InGameSerializedSingleton<MineManager>.Instance.selectedMineData).isHeroic;
		}
	}
	public int getHighLdbScore
	{
		get
		{
			return highScoreData.getScoreForMine (InGameSerializedSingleton<MineManager>.Instance.selectedMineData).maxLdbScore;
		}
	}
	public int prewMaxLdbScore
	{
		get
		{
			return highScoreData.getScoreForMine (InGameSerializedSingleton<MineManager>.Instance.selectedMineData).prewMaxLdbScore;
		}
	}
	public void clearSyncScore()
	{
		// Discards every queued and in-flight clan score, marks the clan sync as finished and
		// saves.
		highScoreData.sendedScores.Clear();
		highScoreData.playedScores.Clear();
		highScoreData.sendScoreSync = SynchronizeState.synchronized;
		Save ();
	}
	//multiplayer
	void syncScoreResulet(int num, string message, object o)
	{
		// Callback for the clan batch sent by trySendScores. Result 1 clears the batch and marks
		// it synchronized, and 2 drops the batch and informs ClanManager through setNotInClan. Any
		// other value keeps the batch for a retry, and only that branch saves.
		if (num == 1) 
		{
			highScoreData.sendedScores.Clear();
			highScoreData.sendScoreSync = SynchronizeState.synchronized;
			InGameSerializedSingleton<ClanManager>.Instance.removeClanDetailTimer();
		}
		else if(num == 2)
		{
			//nejsi v clanu
			highScoreData.sendedScores.Clear();
			InGameSerializedSingleton<ClanManager>.Instance.setNotInClan(false);
		}
		else 
		{
			// On failure the state becomes notSynchronized, so the next trySendScores moves
			// sendedScores back into the queue. The score sent with the batch is kept if it
			// carries a real time, while the onlySync placeholder dated DateTime.MinValue is
			// dropped.
			highScoreData.sendScoreSync = SynchronizeState.notSynchronized;
			if(o is NotSyncScore)
			{
				NotSyncScore not = o as NotSyncScore;
				if(not.gainedTime > System.DateTime.MinValue)
				{
					highScoreData.sendedScores.Add(not);
				}
			}
			Save ();
		}
	}
	/// <summary>
	/// pošle score, pokud třeba nějaký odesílá, tak nic, pokud ne tak je pošle
	/// </summary>
	public void trySendScores(bool onlySync = false)
	{
		//nemám připojení
		if(!InGameSerializedSingleton<OnlineFeatures>.Instance.isOnline)
		{
			// Offline calls return before anything is sent or queued.
			return;
		}
		// Each mine record awaiting sync is marked inProgress before its request goes out, so
		// another call while the reply is pending does not send it again. Its syncResult callback
		// sets the final state.
		foreach (ScoreForMine score in highScoreData.mineScores.Values)
		{
			if(score.synchronized == SynchronizeState.notSynchronized)
			{
				score.synchronized = SynchronizeState.inProgress;
				InGameSerializedSingleton<OnlineFeatures>.Instance.insetScore(score.mineName, score.maxLdbScore, score.isHeroic, score.syncResult);
			}
		}

		if (InGameSerializedSingleton<ClanManager>.Instance.inClan) 
		{
			NotSyncScore curr = new NotSyncScore();
			// With onlySync no new score is added. The payload carries score -1 and
			// DateTime.MinValue, which syncScoreResulet does not keep on failure.
			if (onlySync) 
			{
				curr.score = -1;
				curr.gainedTime = System.DateTime.MinValue;
			} 
			else 
			{
				curr.score = highScoreData.gameScore;
				curr.gainedTime = System.DateTime.UtcNow;
			}
			if (highScoreData.sendScoreSync != SynchronizeState.inProgress)
			{
				// In an onlySync call with nothing newly queued, a request is made only when a
				// previous batch failed and still holds scores.
				if(onlySync && highScoreData.playedScores.Count < 1)
				{
					//jsou synchronizované, v tom není nikdo za to si pamatuju, takže netřeba miženky
					if(highScoreData.sendScoreSync != SynchronizeState.notSynchronized || highScoreData.sendedScores.Count < 1)
					{
						return;
					}
				}
				// After a failed batch its scores are appended to the queued ones, so they go out
				// again in the new batch.
				if(highScoreData.sendScoreSync == SynchronizeState.notSynchronized)
				{
					highScoreData.playedScores.AddRange(highScoreData.sendedScores);
					highScoreData.sendScoreSync = SynchronizeState.synchronized;
				}
				// The whole queue becomes the new in-flight batch and a fresh empty list takes its
				// place. Scores played while this request is pending go to playedScores and wait
				// for a later call.
				highScoreData.sendedScores = highScoreData.playedScores;
				highScoreData.playedScores = new SerializableList<NotSyncScore>();
				highScoreData.sendScoreSync = SynchronizeState.inProgress;
				InGameSerializedSingleton<OnlineFeatures>.Instance.synchronizedLastScore(highScoreData.sendedScores, curr, this.syncScoreResulet);
			} 
			else if(!onlySync)
			{
				// A request is already in flight, so the current score is queued for the next
				// batch. An onlySync call in this state does nothing.
				highScoreData.playedScores.Add(curr);
			}
		}
	}


	/// <summary>
	/// plus zbývající
	/// </summary>
	/// <value>The non multiplay score parts.</value>
	public int[] nonmultiplayScoreParts { get{return highScoreData.nonmultiplayScoreParts; } set{highScoreData.nonmultiplayScoreParts = value; }}
	/// <summary>
	/// zbývající čas ve speedrun
	/// </summary>
	/// <value>The remainingTime.</value>
	public float remainingTime {get{return highScoreData.lastRemainingTime;} protected set { highScoreData.lastRemainingTime = value; }}
	/// <summary>
	/// Finalizes the run: multiplies the parts, adds the speed-run bonus, records bests for the
	/// selected mine, reports leaderboards and experience, then sends scores and saves. It calls
	/// setEnd on actualMine, so OnPrepareStart or one of the prew properties must have set it.
	/// </summary>
	void OnGameEnd()
	{
		//všecko cislo
		int score = 0;
		//je heroic && dokončil ?
		DataForMine mine = InGameSerializedSingleton<MineManager>.Instance.selectedMineData;
		for (int i = 0; i < typedScores.Length; i++) 
		{
			// The raw part is kept in nonmultiplayScoreParts before typedScores is overwritten
			// with the multiplied value. From here on typedScores holds final values.
			nonmultiplayScoreParts[i] = typedScores[i];
			typedScores[i] = Mathf.FloorToInt(typedScores[i] * scoreMultiplay);
			if (InGameSerializedSingleton<MineManager>.Instance.isHeroic && InGameSerializedSingleton<MineManager>.Instance.isNowComplete)
			{
				// Heroic doubling of the parts applies only when the mine is also completed now.
				// For example, raw 50 with multiplier 3 gives 150, which is doubled to 300.
				typedScores[i] = (typedScores[i] * 2);
			}
			score += typedScores[i];
		}
		// The stored multiplier is doubled in heroic mode whether or not the run was completed,
		// which affects canShowStar values read afterwards.
		if (InGameSerializedSingleton<MineManager>.Instance.isHeroic)
		{
			scoreMultiplay = (scoreMultiplay * 2);
		}

		// Time bonus is given only for completed speed mines, with remaining = liveTime − digTime.
		// Time past minTimeForBonus earns a coefficient that reaches 1 at allBonusTime and keeps
		// growing beyond it.
		if (mine.mineSpecial == DataForMine.MineType.Speed && InGameSerializedSingleton<MineManager>.Instance.isNowComplete) 
		{
			remainingTime = (FunSingleton<Miner>.Instance.liveTime - FunSingleton<Miner>.Instance.digTime);
			float passedTime = remainingTime - mine.minTimeForBonus;
			
			if(passedTime > 0)
			{
				float timeCoef = 0;
				float blockTime = (mine.allBonusTime - mine.minTimeForBonus);
				
				// With minTimeForBonus 10 and allBonusTime 30, remaining 25 gives passed 15 of
				// block 20 and a coefficient of 0.75. Remaining 45 gives passed 35, which is 15
				// over the block, for a coefficient of 1 + 15/30 = 1.5. A run total of 1000 then
				// earns 750 or 1500 bonus points.
				if(passedTime > blockTime)
				{
					timeCoef = 1;
					passedTime = passedTime - blockTime;
					
					timeCoef = timeCoef + (float)passedTime / (float)(mine.allBonusTime);
				}
				else
				{
					timeCoef = (float)passedTime /(float)blockTime;
				}
				
				int nsp = (int)scoreType.timeBonus;
				// The bonus is computed from the already multiplied and doubled total and added to
				// it once, without being multiplied again.
				typedScores[nsp] = Mathf.FloorToInt(score * timeCoef);
				//für ball bonusové body
				score+= typedScores[nsp];
			}
			else
			{
				typedScores[(int)scoreType.timeBonus] = 0;
			}
		}
		else
		{
			// -1 in remainingTime marks that no speed-run time applies to this run.
			remainingTime = -1;
			typedScores[(int)scoreType.timeBonus] = 0;
		}
		digScore = score;
		//víc ve hře!!!
		//právě hrajeme:

		if (mine.mineLimitedType != DataForMine.MineLimitType.PerTime) 
		{
			// Mines not limited per time use the final score both as the score and as the
			// leaderboard value.
			actualMine.setEnd(digScore, digScore, InGameSerializedSingleton<MineManager>.Instance.isHeroic, typedScores);
		}
		else 
		{
			int mineIndex = mine.mineIndex;
			// Mine indexes below -99990 are converted to 0, 1, 2 and so on (-99991 gives 0, -99995
			// gives 4). The number returned by SpecialOfferManager.addForMine is then stored as
			// the leaderboard value instead of depth.
			if(mineIndex < -(99990))
			{
				mineIndex = -1 - (mineIndex - -(99990));
				int offerID = InGameSerializedSingleton<SpecialOfferManager>.Instance.addForMine(mineIndex);
				actualMine.setEnd(digScore, offerID, InGameSerializedSingleton<MineManager>.Instance.isHeroic, typedScores);
			}
			else
			{
				// Other per-time mines use the floored dig depth as the leaderboard value and also
				// report it to the Gold leaderboard.
				actualMine.setEnd(digScore, Mathf.FloorToInt(InGameSerializedSingleton<DepthController>.Instance.DepthInThisDig), InGameSerializedSingleton<MineManager>.Instance.isHeroic, typedScores);
				sendLDB(SocialPlatform.Leaderboard.Gold, Mathf.FloorToInt(InGameSerializedSingleton<DepthController>.Instance.DepthInThisDig));
			}
		}
		// Only mine numbers 19, 39, 59 and 79 report to a score leaderboard; other numbers send
		// nothing here.
		int num = InGameSerializedSingleton<MineManager>.Instance.getMineNum (mine.mineIndex);
		switch (num) 
		{
		case 19:
			sendLDB(SocialPlatform.Leaderboard.Score20, digScore);
			break;
		case 39:
			sendLDB(SocialPlatform.Leaderboard.Score40, digScore);
			break;
		case 59:
			sendLDB(SocialPlatform.Leaderboard.Score60, digScore);
			break;
		case 79:
			sendLDB(SocialPlatform.Leaderboard.Score80, digScore);
			break;
		default:
			break;
		}
		// Experience receives the final score including bonuses and the level data is saved right
		// away. Sending and the final Save come afterwards, so they include the records just
		// written by setEnd.
		InGameSerializedSingleton<LevelManager>.Instance.addExperience (digScore);
		InGameSerializedSingleton<LevelManager>.Instance.saveImmediately();
		trySendScores(false);
		InGameSerializedSingleton<ClanManager>.Instance.clanQuestsData.trySynchronizeQuests(false);
		Save ();
	}

	public void checkBested3Friends()
	{
		List<LeaderBoardData> allDatas = FunSingleton<LeaderboardControler>.Instance.getOnlyOnlineData ();
		if (allDatas == null) 
		{
			return;
		}
		int count = 0;
		// Counts entries that are not the player, have a positive score and are below the current
		// digScore, stopping as soon as 3 are found.
		for (int i = 0, n = allDatas.Count; i < n && count < 3; i++) 
		{
			if(!allDatas[i].isMe && allDatas[i].score > 0 && allDatas[i].score < digScore)
					count++;
		}
		if (count >= 3) 
		{
			// The flag is stored through abyBested3Friends, after which the trophy is checked
			// through TrophyManager.
			abyBested3Friends = true;
			FunSingleton<TrophyManager>.Instance.checkTrophy(43);
		}
	}
	public bool abyBested3Friends
	{
		set
		{
			// Writing the value already stored does not trigger a Save.
			if(highScoreData.anyBested3Friends != value)
			{
				highScoreData.anyBested3Friends = value;
				Save ();
			}
		}
		get{return highScoreData.anyBested3Friends;}
	}
#endregion
#region datafiles
	/// <summary>
	/// Stored best results for one mine, kept in HighScoreData.mineScores under the mine's name,
	/// while mineName holds the mine index given by getScoreForMine. Its part arrays use the
	/// scoreType indexes and are created with 12 entries.
	/// </summary>
	public class ScoreForMine{
		public int mineName;
		/// <summary>
		/// nejvyšší dosažené skore
		/// </summary>
		public int highScore;
		public int prewHighScore;
		public int maxLdbScore;
		public bool isHeroic;
		/// <summary>
		/// nejvyšší ldb score
		/// </summary>
		public int prewMaxLdbScore;
		/// <summary>
		/// nejvyšší skóre u částečky minu
		/// </summary>
		public int[] maxPartScore;
		public int[] partScorePrew;
		public SynchronizeState synchronized;
		public System.DateTime lastSynchronizeTime;
		public ScoreForMine()
		{
			mineName = -1;
			maxPartScore = new int[12];
			partScorePrew = new int[12];
			maxLdbScore = 0;
			highScore = 0;
			isHeroic = false;
		}
		public ScoreForMine(int id)
		{
			mineName = id;
			maxPartScore = new int[12];
			partScorePrew = new int[12];
			maxLdbScore = 0;
			highScore = 0;
			isHeroic = false;
		}
		/// <summary>
		/// Copies current bests into the prew fields so results after a run can be compared against
		/// the bests from before it. It must run before setEnd changes them.
		/// </summary>
		public void presetStart()
		{
			prewHighScore = highScore;
			prewMaxLdbScore = maxLdbScore;
			for (int i = 0; i < partScorePrew.Length; i++) 
			{
				partScorePrew[i] = maxPartScore[i];
			}
		}
		public void clear()
		{
			prewHighScore = 0;
			maxLdbScore = 0;
			isHeroic = false;
			prewMaxLdbScore = 0;
			for (int i = 0; i < maxPartScore.Length; i++) 
			{
				maxPartScore[i] = 0;
				partScorePrew[i] = 0;
			}
			synchronized = SynchronizeState.synchronized;
			lastSynchronizeTime = System.DateTime.MinValue;
		}
		/// <summary>
		/// funkce pro Syn na serveru
		/// </summary>
		public void syncResult(string s, object co)
		{
			//nějaký nový score zkusím jej uložit
			if(s == null)
			{
				// A null reply resets the record to notSynchronized so the next trySendScores
				// sends it again, and nothing is saved.
				synchronized = SynchronizeState.notSynchronized;
				return;
			}
			// A JSON object reply counts as success only if it holds a "lastScore" entry decoded
			// as a long. Any other object leaves the record to be resent.
			object result = Prime31.Json.decode (s);
			if (result != null && result is Dictionary<string, object>) 
			{
				Dictionary<string, object> dictResult = result as Dictionary<string, object>;
				//dostal výsledky
				
				if(dictResult.ContainsKey ("lastScore") && dictResult["lastScore"] is long)
				{
					synchronized = SynchronizeState.synchronized;
					InGameSerializedSingleton<ClanManager>.Instance.removeClanDetailTimer();
				}
				else
				{
					synchronized = SynchronizeState.notSynchronized;
				}
			}
			else
			{
				// A reply that is not a JSON object counts as success only if it starts with three
				// '9' characters and ends with a space followed by '1'. Anything else leaves the
				// record to be resent.
				if(s.Length >= 3 && s[0] == '9' && s[1] == '9' && s[2] == '9' && s[s.Length - 1] == '1' && s[s.Length - 2] == ' ')
				{
					synchronized = SynchronizeState.synchronized;
					InGameSerializedSingleton<ClanManager>.Instance.removeClanDetailTimer();
				}
				else
				{
					synchronized = SynchronizeState.notSynchronized;
				}
			}
			// Every non-null reply saves through the singleton, so the new state of this record is
			// persisted.
			ScoreManager.Instance.Save();
		}

		public void setEnd(int score, int ldbhighScore, bool heroic, int[] scoreParts)
		{
			// A new leaderboard best replaces maxLdbScore and isHeroic together and marks the
			// record for sending. An equal value changes nothing, so a stored 100 and a new 100
			// stays synchronized.
			if (ldbhighScore > maxLdbScore) 
			{
				lastSynchronizeTime = System.DateTime.UtcNow;
				maxLdbScore = ldbhighScore;
				isHeroic = heroic;
				synchronized = SynchronizeState.notSynchronized;
			}
			if (score > highScore) 
			{
				highScore = score;
			}
			// Parts are maximised one by one, so the stored parts can come from different runs and
			// need not add up to highScore. scoreParts must not be longer than maxPartScore.
			for (int i = 0; i < scoreParts.Length; i++) 
			{
				if(maxPartScore[i] < scoreParts[i])
				{
					maxPartScore[i] = scoreParts[i];
				}
			}
		}
	}
	/// <summary>
	/// One clan score entry holding the points and the UTC time they were gained. DateTime.MinValue
	/// marks an entry that is not kept after a failed send.
	/// </summary>
	public class NotSyncScore
	{
		public int score;
		public System.DateTime gainedTime;
	}
	/// <summary>
	/// Everything the manager persists: running totals and counters of the current run, per-mine
	/// records and the two clan score lists. playedScores is the queue waiting to be sent, and
	/// sendedScores is the batch sent last or left over from a failure.
	/// </summary>
	public class HighScoreData
	{
		/// <summary>
		/// nesouvisí s multiplayerem
		/// </summary>
		public int lastMineGeneratedItemScore;
		/// <summary>
		/// skore na paterní typy!
		/// </summary>
		public int[] partScore;
		public int[] nonmultiplayScoreParts;
		public int gameScore;
		public int gameMultiplay;
		public int itemsScored;
		public int treasureScored;
		public int drilled;
		public int enemyScored;
		public int nearMisses;
		public int pDrills;
		public int healPotions;
		public int manaPotions;

		public float lastRemainingTime;

		public SerializableDictionary<string, ScoreForMine> mineScores;

		public SerializableList<NotSyncScore> playedScores;//hrané za sebou

		public SerializableList<NotSyncScore> sendedScores;

		public SynchronizeState sendScoreSync;

		public bool anyBested3Friends;

		/// <summary>
		/// Defaults give 12-entry part arrays, a multiplier of 1 and a synchronized clan state with
		/// empty lists.
		/// </summary>
		public HighScoreData()
		{
			lastMineGeneratedItemScore = 0;
			nonmultiplayScoreParts = new int[12];
			partScore = new int[12];			//skore na paterní typy!
			gameScore = 0;
			gameMultiplay = 1;
			itemsScored = 0;
			treasureScored = 0;
			drilled = 0;
			enemyScored = 0;
			nearMisses = 0;
			pDrills = 0;
			healPotions = 0;
			manaPotions = 0;
			mineScores = new SerializableDictionary<string, ScoreForMine>();
			playedScores = new SerializableList<NotSyncScore>();
			sendedScores = new SerializableList<NotSyncScore>();
			sendScoreSync = SynchronizeState.synchronized;
			anyBested3Friends = false;
		}

		public ScoreForMine getScoreForMine(DataForMine mine)
		{
			// Reading creates the record: a mine with no entry gets a new one keyed by its name
			// and storing its mineIndex, so callers never receive null.
			if (!mineScores.ContainsKey (mine.name)) 
			{
				mineScores.Add(mine.name, new ScoreForMine(mine.mineIndex));
			}
			return mineScores [mine.name];
		}
	};
	#endregion
}
