/*
 * Tracks the player's level and experience, with per-level experience thresholds, rank names,
 * titles and reward amounts read once from a ranks CSV resource. Init fills these four lists in
 * step, one entry per accepted row. addExperience adds to the experience and reports whether the
 * next threshold is reached, and Switch then spends that threshold and advances the level.
 * LevelData holds the saved state, exchanged through SerializedObject, which uses a fresh zeroed
 * LevelData when given null.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelManager: InGameSerializedSingleton<LevelManager> {	

	
	
	public const int alienUnlockLevel = 7;
		
	LevelData levelData;
	
	public List<int> Levels;
	public List<int> rewards;
	public List<string> ranks;
	public List<string> title;
	
	private bool inited = false;
	
	
	public LevelManager() {
	}
	
	
	/// <summary>
	/// The shown level is one-based: a stored level of 0 displays as "1".
	/// </summary>
	public string actualLevel { get { return (levelData.level +1).ToString(); } }
	
	// ranks
	public string actualRank {
		get {	return ranks.Count>levelData.level? Language.Get(ranks[levelData.level]):string.Empty;	}
	}
	
	// rewards
	public int actualReward {
		// Falls back to 3 when the table has no reward entry for the current level.
		get {	return rewards.Count>levelData.level? rewards[levelData.level]:3;	}
	}
	
	public string nextLevel { 
		// On the last table row this repeats actualLevel; with 5 rows and level 4 it returns "5",
		// while level 2 returns "4".
		get { return (levelData.level+1>=Levels.Count)? (levelData.level +1).ToString():(levelData.level +2).ToString(); }
	}
	
	public int CurrentLevel {
		get {
			return levelData.level;
		}
		set { levelData.level = value; }
	}
	
	public int ActualLevelIn {
		get { return (CurrentLevel<Levels.Count)? Levels[CurrentLevel] : -1; }
	}
	
	public int NextLevelIn {
		get {
			// Returns the threshold stored in the next row, or -1 when the current level is the
			// last row or beyond.
			return (CurrentLevel<Levels.Count-1)? Levels[CurrentLevel+1]:-1; 
		}
	}

	protected override void Awake() {
		base.Awake();
		// Starting with prewExp equal to experience means no gain is pending at load.
		levelData.prewExp = levelData.experience;
	}

    public override void Init()
    {
        base.Init();
        if (!inited)
        {
            inited = true;
            TextAsset file = Resources.Load<TextAsset>(ResourcesManager.names[(int)ResourcesManager.ConfigName.Ranks]);

            if (file != null)
            {
                List<List<string>> lists = ResourcesManager.parseCSV(file.text);
                if (Levels == null)
                    Levels = new List<int>();
                else
                    Levels.Clear();
                if (rewards == null)
                    rewards = new List<int>();
                else
                    rewards.Clear();
                if (title == null)
                    title = new List<string>();
                else
                    title.Clear();
                if (ranks == null)
                    ranks = new List<string>();
                else
                    ranks.Clear();

                // Row 0 is skipped as the header; a row is kept only if its ID equals its row
                // index and its XP and disk values parse as non-negative.
                for (int i = 1; i < lists.Count; i++)
                {
                    if (lists[i] != null && lists[i].Count >= 5)
                    {
                        int id = ResourcesManager.specialTryParse(lists[i][(int)ResourcesManager.RanksColumsName.ID], -1);
                        string rank = lists[i][(int)ResourcesManager.RanksColumsName.RANK];
                        string increment = lists[i][(int)ResourcesManager.RanksColumsName.INCREMENT];
                        int xp = ResourcesManager.specialTryParse(lists[i][(int)ResourcesManager.RanksColumsName.LVLXP], -1);
                        int ds = ResourcesManager.specialTryParse(lists[i][(int)ResourcesManager.RanksColumsName.DISKS], -1);
                        if (id != i)
                            continue;
                        if (xp < 0)
                            continue;
                        if (ds < 0)
                            continue;

                        Levels.Add(xp);
                        ranks.Add(rank);
                        title.Add(increment);
                        rewards.Add(ds);
                    }
                }

            }
        }
    }

	public int prewExp {
		get {
			return levelData.prewExp;	
		}
	}
	public int experiences {			// corrente esperienza;
		get {
			return levelData.experience;
		}
	}
	
	
	/////////////
	public bool levelCompleted() {
		// The row-count check matters because NextLevelIn is -1 on the last row, which any
		// non-negative experience would pass.
		return ( (levelData.experience >= NextLevelIn) && (levelData.level+1 < Levels.Count) );
	}

	
	public bool addExperience( int xp ) {
		
		// Keeps the pre-gain value so prewExp and experiences together give the amount just added.
		levelData.prewExp = levelData.experience;
		levelData.experience += xp;

		return levelCompleted();
	}
	
	public void saveImmediately() {
		Save();
		AttributeManager.Instance.saveImmediately();
	}
		
	public void Switch() {
		
		// Switch does not check levelCompleted itself; with Levels [0,100,250], level 0 and 130
		// experience, it leaves 30 experience at level 1.
		int nextLevel = NextLevelIn;
		if(nextLevel > 0){
			levelData.experience -= nextLevel;
		}
		
		CurrentLevel++;
		AttributeManager.Instance.LevelUpRewardToAdd = true;

		GameSaver.UpdateIcoudCheckObject();
		
		TrophyManager.Instance.checkTrophy( 
			(int)TrophyManager.TrophyNames.LEVEL1,
			(int)TrophyManager.TrophyNames.LEVEL2,
			(int)TrophyManager.TrophyNames.LEVEL3);
	}
	
	
	public class LevelData{
		public int level;
		public int experience;
		public int prewExp;
		
		public LevelData() {
			level = 0;
			experience = 0;
			prewExp = 0;
		}
	}
	
	public override System.Type SerializeType {
		get {
			return typeof(LevelData);
		}
	}
	
	public override object SerializedObject {
		get {
			return levelData;
		}
		set {
			if( value == null) {
				// Null input resets to level 0 with no experience.
				levelData = (LevelData)this.EmptySerializedObject;
			} else {
				levelData = (LevelData)value;
			}
		}
	}
	
	public override object EmptySerializedObject {
		get {
			return new LevelData();
		}
		// Assigned values are ignored; each read returns a new LevelData.
		set {
			// warning implementing to satisfy interface
		}
	}
	
}
