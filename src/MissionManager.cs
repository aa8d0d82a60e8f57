/*
 * Keeps the player's three active missions and a megaquest that gains one star per finished
 * mission, and hands the whole MissionData to the InGameSerializedObject base through
 * SerializeType and SerializedObject. New mission types come from buildAllowedIds, which reads the
 * per-type level table and the notAllowedIds list, so callers fill notAllowedIds with ids to
 * avoid, pick from allowedIds, then add the pick to it. During a run OnGameStart prepares each
 * mission and checkMissionInGame reports slots as they complete. Afterwards checkMissions adds
 * progress, and missionsHide pays out and replaces finished missions and lets finishMegaquest turn
 * enough stars into a pending chest in lastReward. showMegaquestGained presents that chest, and
 * the methods that use it clear it and save.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

public class MissionManager : InGameSerializedObject
{
	/// <summary>
	/// One active mission: its reward, progress, type id, level, giver id and the arguments for its
	/// description text.
	/// </summary>
	[Serializable]
	public class Mission
	{
		public SpinnerItem.SpinnerItemData reward;
		
		/// <summary>
		/// Progress toward completion; 1 or more counts as complete everywhere in this class, and
		/// checkMissions adds to it and floors negative results at 0.
		/// </summary>
		public float completeFract;
		public float lastCompletedFract;
		public int missionID;
		public int missionLevel;
		/// <summary>
		/// A negative value makes desc use the clan text key; Mission(id, level) packs a random
		/// giver and a helmet index into it.
		/// </summary>
		public int missionGiverID;

		/// <summary>
		/// Arguments for string.Format in desc and ogDesc, also handed to the per-type progress
		/// delegates in checkMissions.
		/// </summary>
		public object[] formaterData;
		
		/// <summary>
		/// Builds an ungenerated mission with id and level -1; checkMissionsDataState treats data
		/// whose first mission has a negative id as invalid and regenerates it.
		/// </summary>
		public Mission(int gId)
		{
			missionGiverID = gId;

			completeFract = lastCompletedFract = 0;
			formaterData = new object[2];
			formaterData[0] = 10;
			formaterData[1] = 0;
			missionID = -1;
			missionLevel = -1;
			reward = new SpinnerItem.SpinnerItemData();
			reward.rewardType = SpinnerItem.SpinnerItemData.RewardType.coin;
			reward.count = 100;
		}
		/// <summary>
		/// XmlSerializer needs a public parameterless constructor. This one gives id -1, random
		/// progress and a giver of 1 to 3, since Random.Range with int bounds excludes the upper
		/// bound.
		/// </summary>
		public Mission()
		{
			int Fcount = -1;
			reward = new SpinnerItem.SpinnerItemData();
			reward.count = 100;
			reward.rewardType = SpinnerItem.SpinnerItemData.RewardType.coin;
			reward.setData(null);
			formaterData = null;
			completeFract = UnityEngine.Random.value;

			missionID = Fcount;
			missionLevel = 0;
			lastCompletedFract = 0;
			missionGiverID = UnityEngine.Random.Range(1,4);
		}

		public Mission(int id, int level)
		{
			reward = new SpinnerItem.SpinnerItemData();
			if(id >= 0 && id < MissionProgresClass.missionsTypesCount)
			{
				// Per-type delegate tables indexed by id turn the level into the text arguments
				// and the reward amount.
				formaterData = MissionProgresClass.missionsStringsFormatArgs[id](level);
				int reward = MissionProgresClass.getRewardFor(id, level);
				// A negative amount means crystals: -5 gives 5 crystals, while 40 gives 40 coins.
				if(reward < 0)
				{
					this.reward.count = -reward;
					this.reward.rewardType = SpinnerItem.SpinnerItemData.RewardType.crystal;
				}
				else
				{
					this.reward.count = reward;
					this.reward.rewardType = SpinnerItem.SpinnerItemData.RewardType.coin;
				}
				this.reward.setData(null);
			}
			else
				formaterData = null;
			
			completeFract = 0;
			lastCompletedFract = 0;
			missionID = id;
			missionLevel = level;
			// Random.Range(1,4) supplies 1 to 3 in the low three bits and the helmet index sits
			// above them, so giver 2 with helmet 5 gives 2 + (5 << 3) = 42.
			missionGiverID = UnityEngine.Random.Range(1,4) + (UnityEngine.Random.Range(0,ResourcesManager.Instance.helmetCount)<<3);
		}

		[XmlIgnore]
		public string desc
		{
			get
			{
				// The quoted part of the custom numeric format is literal text, so id 7 yields the
				// key CLAN_QUEST_DESCRIPTION_7, which Language.Get looks up before formatting.
				if(this.missionGiverID < 0)//clan
				{
					return string.Format(Language.Get(missionID.ToString("'CLAN_QUEST_DESCRIPTION_'0")),formaterData);
				}
				return string.Format(Language.Get(missionID.ToString("'MISSION_DESCRIPTION_'0")),formaterData);
			}
		}
		
		[XmlIgnore]
		public string ogDesc
		{
			// Same key scheme with the open_graph_quest prefix; checkMissions sends this text with
			// a completed mission.
			get 
			{
				return string.Format(Language.Get(missionID.ToString("'open_graph_quest'0")),formaterData);
			}
		}
	}
    public class MissionData
    {
        public List<Mission> missions;
        public Megaquest megaquest;
        public int[] missionsLevels;
        public TreasureChestManager.TreasureChestData lastReward;
        public EquipmentItemData foundedMegaquestEquipment;
        /// <summary>
        /// Count of entries of MissionProgresClass.orderMissions already handed out;
        /// buildAllowedIds follows that sequence until this reaches its length.
        /// </summary>
        public int generatedFirstMissions;
        /// <summary>
        /// Set by checkMissions when all three missions are complete in the same check; nothing in
        /// this class sets it back to false.
        /// </summary>
        public bool finishedAll3InOneDig;
        public MissionData()
        {
            // Levels start at -1 so the pre-increment used when a mission is created gives level 0
            // for the first mission of each type.
            missionsLevels = new int[MissionProgresClass.missionsTypesCount];
            for (int i = 0; i < missionsLevels.Length; i++)
                missionsLevels[i] = -1;
            missions = new List<Mission>(3);

            megaquest = new Megaquest();
            lastReward = null;
            foundedMegaquestEquipment = null;
            generatedFirstMissions = 0;
            finishedAll3InOneDig = false;
        }
    }

	public List<Mission> getMissions()
    {
		return missionData.missions;
	}
	[Serializable]
	public class Megaquest
    {
		public TreasureChestManager.TreasureChestData reward;
		public int completedStar;
		public int count;

		public int toFinish;

		/// <summary>
		/// The chained constructor sets count 1 and toFinish 10, and this body lowers toFinish to
		/// 2, so only the first megaquest needs 2 stars while those made by finishMegaquest need
		/// 10.
		/// </summary>
		public Megaquest()
        :this(1)
        {
			toFinish = 2;
		}

		public Megaquest(int mqNumber)
        {
			count = mqNumber;
			completedStar = 0;
			reward = null;
			toFinish = 10;
		}
		
		/// <summary>
		/// Uses &gt;= because stars can overshoot; finishMegaquest carries the surplus into the
		/// next megaquest.
		/// </summary>
		public bool isComplete
		{
			get
			{
				return completedStar >= toFinish;
			}
		}
	}

	public Megaquest getMegaquest()
	{
		return missionData.megaquest;
	}

#region Singleton and variables
	
	private MissionData missionData;

	private static MissionManager m_Instance;
  	/// <summary>
  	/// Looked up in the scene on first use; OnDestroy and OnApplicationQuit null the cache so a
  	/// later access searches again.
  	/// </summary>
  	public static MissionManager Instance
	{
      	get
		{
          	if(m_Instance == null) 
			{
				m_Instance = FindObjectOfType(typeof(MissionManager)) as MissionManager;
			}
          	return m_Instance;
      	}
  	}

#endregion

	void OnDestroy()
	{
		m_Instance = null;
	}


	/// <summary>
	/// Mission type ids buildAllowedIds must skip, usually the ids of the current missions plus any
	/// just picked.
	/// </summary>
	List <int> notAllowedIds = new List<int>(6);

	/// <summary>
	/// Output of buildAllowedIds, cleared and refilled on each call; callers index it with
	/// Random.Range(0, Count), so they rely on it holding at least one id.
	/// </summary>
	List<int> allowedIds=new List<int>(MissionProgresClass.missionsTypesCount);
    /// <summary>
    /// While the scripted order is unfinished it offers only the next id in orderMissions, or
    /// failing that earlier ones from it; otherwise it offers every non-excluded type whose level
    /// fits within the range of levels of the generatable types.
    /// </summary>
    void buildAllowedIds()
    {
        allowedIds.Clear();
        // Sorting lets both loops below skip excluded ids with one forward pointer instead of a
        // search per id.
        notAllowedIds.Sort();
        int notAllowedIdsID = 0;
        //show missions in sequence if not have complete/generate them
        if (missionData.generatedFirstMissions < MissionProgresClass.orderMissions.Length)
        {
            int id = MissionProgresClass.orderMissions[missionData.generatedFirstMissions];
            // The next scripted id is offered alone and the sequence advances only when it can be
            // generated.
            if (MissionProgresClass.canGenerate(id, 0, int.MaxValue, missionData.missionsLevels[id]))
            {
                allowedIds.Add(id);
                missionData.generatedFirstMissions++;
            }
            else
            {
                // Earlier sequence ids that can still be generated are collected; non-excluded
                // ones are preferred.
                List<int> backUps = new List<int>();
                for (int i = 0; i < missionData.generatedFirstMissions && i < missionData.generatedFirstMissions; i++)
                {
                    id = MissionProgresClass.orderMissions[i];
                    if (MissionProgresClass.canGenerate(id, 0, int.MaxValue, missionData.missionsLevels[id]))
                    {
                        backUps.Add(id);
                        if (!notAllowedIds.Contains(id))
                            allowedIds.Add(id);
                    }
                }
                // If every candidate is excluded, the excluded ones are offered anyway so a pick
                // is still possible.
                if (allowedIds.Count < 1)
                {
                    allowedIds.AddRange(backUps);
                }
            }

            // Any candidate from the sequence ends the call; only an empty result falls through to
            // the general selection.
            if (allowedIds.Count > 0)
                return;
        }

        // First pass finds the lowest and highest current level among generatable, non-excluded
        // types.
        int minLevel = int.MaxValue;
        int maxLevel = -1;
        for (int i = 0; i < missionData.missionsLevels.Length; i++)
        {
            // With notAllowedIds {2,5}, at i = 5 the pointer moves past 2 and stops on 5, so type
            // 5 is skipped.
            for (; notAllowedIdsID < notAllowedIds.Count && notAllowedIds[notAllowedIdsID] < i; notAllowedIdsID++) ;
            if (notAllowedIdsID < notAllowedIds.Count && notAllowedIds[notAllowedIdsID] == i) continue;
            if (MissionProgresClass.canGenerate(i, 0, int.MaxValue, missionData.missionsLevels[i]))
            {
                if (missionData.missionsLevels[i] < minLevel)
                    minLevel = missionData.missionsLevels[i];
                if (missionData.missionsLevels[i] > maxLevel)
                    maxLevel = missionData.missionsLevels[i];
            }
        }
        notAllowedIdsID = 0;
        for (int i = 0; i < MissionProgresClass.missionsTypesCount; i++)
        {
            for (; notAllowedIdsID < notAllowedIds.Count && notAllowedIds[notAllowedIdsID] < i; notAllowedIdsID++) ;
            if (notAllowedIdsID < notAllowedIds.Count && notAllowedIds[notAllowedIdsID] == i) continue;

            // Second pass offers each non-excluded type that canGenerate accepts for the level
            // range found above.
            if (MissionProgresClass.canGenerate(i, minLevel, maxLevel, missionData.missionsLevels[i]))
                allowedIds.Add(i);
        }
    }

	
	protected override void Awake()
	{
		base.Awake();
        if (m_Instance == null)
			m_Instance = this;

		// checkMissionsDataState dereferences missionData, so it must already be set through
		// SerializedObject when this runs.
		checkMissionsDataState();
	}


	#region Save/load

    /// <summary>
    /// Regenerates all missions when the saved data is unusable, pads the level table for newly
    /// added types and repairs a pending reward with an empty name.
    /// </summary>
    public void checkMissionsDataState()
    {
        notAllowedIds.Clear();
        // Missing or short mission lists, an ungenerated first mission, missing formatter data and
        // a level table of exactly 18 entries all cause a full reset.
        if (missionData.missions == null || missionData.missions.Count < 3 || missionData.missions[0].missionID < 0 || missionData.missions[0].formaterData == null || missionData.missionsLevels.Length == 18)
        {
            missionData = new MissionData();
            for (int i = 0; i < 3; ++i)
            {
                buildAllowedIds();
                int nId = allowedIds[UnityEngine.Random.Range(0, allowedIds.Count)];
                // Each pick is excluded from the next build, so the three starting missions differ
                // whenever buildAllowedIds has alternatives.
                notAllowedIds.Add(nId);
                missionData.missions.Add(new Mission(nId, ++missionData.missionsLevels[nId]));
            }
        }

        // With 15 saved levels and 20 types, entries 0 to 14 are copied and 15 to 19 are set to
        // -1.
        if (missionData.missionsLevels.Length < MissionProgresClass.missionsTypesCount)
        {
            int[] ls = new int[MissionProgresClass.missionsTypesCount];
            for (int i = 0; i < missionData.missionsLevels.Length; i++)
                ls[i] = missionData.missionsLevels[i];
            for (int i = missionData.missionsLevels.Length; i < ls.Length; i++)
                ls[i] = -1;
            missionData.missionsLevels = ls;
        }

        if (missionData.lastReward != null && missionData.lastReward.rewardName.Length < 1)
        {
            // The Megaquest constructor leaves reward null, so this sets lastReward to null.
            Megaquest mqOld = new Megaquest(missionData.megaquest.count - 1);
            missionData.lastReward = mqOld.reward;
        }
    }
	
	void OnApplicationQuit()
	{
		m_Instance = null;
	}

    #endregion

    public override Type SerializeType
    {
        get
        {
            return typeof(MissionData);
        }
    }

    public override object SerializedObject
    {
        set
        {
            // A null load becomes an empty MissionData, whose empty list makes
            // checkMissionsDataState regenerate the missions.
            if (value == null)
                missionData = (MissionData)EmptySerializedObject;
            else
                missionData = (MissionData)value;
        }
        get
        {
            return missionData;
        }
    }

    public override object EmptySerializedObject
    {
        set
        {
        }
        get
        {
            MissionData md = new MissionData();
            md.missions.Clear();
            return md;
        }
    }

    /// <summary>
    /// After a run, adds each mission's progress and, unless notFirst is set, reports completed
    /// missions and counts them.
    /// </summary>
    public void checkMissions(bool notFirst)
    {
        if (InGameSerializedSingleton<TutorialProgressManager>.Instance.allowMissions)
        {
            int megaquestStarsAdd = missionData.megaquest.completedStar;
            if (missionData.megaquest.count > 1)
                megaquestStarsAdd += missionData.megaquest.count * 10 - 18;
            notAllowedIds.Clear();
            int finishedCount = 0;
            for (int i = 0; i < missionData.missions.Count; i++)
            {
                // The per-type delegate, indexed by mission id, returns a progress delta computed
                // from the formatter data.
                missionData.missions[i].completeFract += MissionProgresClass.getMissionCompleteFract[missionData.missions[i].missionID](missionData.missions[i].formaterData);
                if (missionData.missions[i].completeFract < 0f)
                {
                    missionData.missions[i].completeFract = 0f;
                    missionData.missions[i].lastCompletedFract = 0f;
                }
                // Leaves notAllowedIds holding every current id so that finishMission picks
                // replacements different from the missions on screen.
                notAllowedIds.Add(missionData.missions[i].missionID);
                if (!notFirst && missionData.missions[i].completeFract >= 1f)
                {
                    InGameSerializedSingleton<OnlineFeatures>.Instance.trySendMission(missionData.missions[i].missionID, missionData.missions[i].ogDesc);
                    ++finishedCount;
                }
            }
            if (finishedCount == 3)
                missionData.finishedAll3InOneDig = true;
        }
    }

	public bool needShowMissionScreen()
    {
        for (int i = 0; i < missionData.missions.Count; i++)
            if (missionData.missions[i].completeFract >= 1f)
                return true;
		// && binds tighter than ||, so this is a pending reward, or the tutorial waiting while
		// count is 2 (right after the first megaquest).
		return missionData.lastReward != null || 
            InGameSerializedSingleton<TutorialProgressManager>.Instance.waitForQuestFinished && missionData.megaquest.count == 2;
	}

    /// <summary>
    /// Returns slot indices, not mission ids, in slot order.
    /// </summary>
    public Queue<int> getCompletedMissions() {
        Queue<int> q = new Queue<int>(3);
        for (int i = 0; i < missionData.missions.Count; i++)
            if (missionData.missions[i].completeFract >= 1f)
                q.Enqueue(i);
        return q;
	}

    public bool anytimeAll3MissionComlpeted
    {
        get
        {
            return missionData.finishedAll3InOneDig;
        }
    }
    /// <summary>
    /// Pays the reward, adds a star and replaces slot i using the current notAllowedIds, which must
    /// already hold the current ids.
    /// </summary>
    public void finishMission(int i)
    {
        missionData.missions[i].reward.addToInventory(true);
        missionData.megaquest.completedStar++;
        buildAllowedIds();
        int nId = allowedIds[UnityEngine.Random.Range(0, allowedIds.Count)];
        AttributeManager.Instance.setMinerAttributesForStartGame();
        missionData.missions[i] = new Mission(nId, ++missionData.missionsLevels[nId]);
        // Excludes the new id too, so another finishMission in the same missionsHide loop does not
        // pick it again.
        notAllowedIds.Add(nId);
        Save();
    }

	public void missionsHide()
	{
        for (int i = 0; i < missionData.missions.Count; i++)
        {
            if (missionData.missions[i].completeFract >= 1f)
            {
                // The replacement starts at 0 progress, so the loop does not finish the same slot
                // twice; finishMegaquest runs after each star.
                finishMission(i);
                finishMegaquest();
            }
        }
        Save();
	}


	/// <summary>
	/// Crystal cost by mission level.
	/// </summary>
	static int[] skipCosts = new int[] {1,2,3,5,10,20};//game design

	/// <summary>
	/// Levels beyond the table use the last cost: level 2 costs 3, level 9 costs 20.
	/// </summary>
	public int getSkipCost(int missionNum)
	{
		int lvl = missionData.missions[missionNum].missionLevel;
		if(lvl >= skipCosts.Length)
			lvl = skipCosts.Length - 1;
		return skipCosts[lvl];
	}

	public bool skipMission(int missionNum, Action<object> buyDialogCallback)
	{
		int skipCost = getSkipCost(missionNum);
		if(SpecialInvetory.Instance.canPayCrystals(skipCost, true, buyDialogCallback, null))
        {
            // The exclusion list is rebuilt from the current missions, and candidates are chosen
            // before the level change below.
            notAllowedIds.Clear();
            for (int i = 0; i < missionData.missions.Count; i++)
                notAllowedIds.Add(missionData.missions[i].missionID);
            buildAllowedIds();
			SpecialInvetory.Instance.Remove(SpecialInvetory.Instance.DiamondItem, skipCost, true);
            SpecialInvetory.Instance.logSpendCrystals("skip-mission", skipCost);
            // Lowers the skipped type's level by 2, flooring at -1: level 3 becomes 1, level 1
            // becomes -1 so its next mission restarts at 0.
            missionData.missionsLevels[missionData.missions[missionNum].missionID] -= 2;
            if (missionData.missionsLevels[missionData.missions[missionNum].missionID] < 0)
                missionData.missionsLevels[missionData.missions[missionNum].missionID] = -1;
            int nId = allowedIds[UnityEngine.Random.Range(0, allowedIds.Count)];
            missionData.missions[missionNum] = new Mission(nId, ++missionData.missionsLevels[nId]);
            notAllowedIds.Add(nId);
            Save();
            return true;
        }
		return false;
    }
	
    private bool checkMegaquest()
    {
		return missionData.megaquest.isComplete;
	}
    public TreasureChestManager.TreasureChestData megaquestrewardData
    {
        get
        {
            return missionData.lastReward;
        }
    }

    /// <summary>
    /// A sellCost of 0 marks the chest as opened; showMegaquestGained then shows its contents
    /// instead of the decision screen.
    /// </summary>
    public void openMegaquestTreasure()
    {
        if (missionData.lastReward != null)
        {
            missionData.lastReward.sellCost = 0;
            Save();
        }
    }
    public void addMegaquestCoins()
    {
        if (missionData.lastReward != null)
        {
			// With the coin doubler, a sellCost of 250 pays 500 coins.
			if(SpecialInvetory.Instance.haveCoinDoubler)
				SpecialInvetory.Instance.Add(SpecialInvetory.Instance.CoinItem,missionData.lastReward.sellCost*2, true);
			else
				SpecialInvetory.Instance.Add(SpecialInvetory.Instance.CoinItem,missionData.lastReward.sellCost, true);
            
            missionData.lastReward = null;
            Save();
        }
    }

    /// <summary>
    /// The generated equipment is stored and saved, so later calls return the same item instead of
    /// rolling a new one.
    /// </summary>
    public EquipmentItemData getMegaquestEquipment()
    {
        if (missionData.foundedMegaquestEquipment != null)
            return missionData.foundedMegaquestEquipment;
        if (missionData.lastReward != null && missionData.lastReward.rewardName != SpecialInvetory.Instance.CoinItem && missionData.lastReward.rewardName != SpecialInvetory.Instance.DiamondItem)
        {
            InventoryItemEquipment eq = ResourcesManager.Instance.getEquipmentByName(missionData.lastReward.rewardName);
            if (eq != null)
            {
                EquipmentItemData eqData = new EquipmentItemData(eq, EquipmentItemData.EquipmentGenerateType.treasurechestSilver);
                missionData.foundedMegaquestEquipment = eqData;
                Save();
                return eqData;
            }
        }
        return null;
    }
    public void dissmisMegaquestEquipment()
    {
        missionData.lastReward = null;
        missionData.foundedMegaquestEquipment = null;
        Save();
    }
    /// <summary>
    /// Add megaquest reward to inventory
    /// </summary>
    /// <returns>existence reward</returns>
    public bool addMegaquestReward(bool withoutExpandInventory, Action expanded = null, Action notExpanded = null)
    {
        // Returns false while the reward still waits on the full-inventory dialog or on
        // addTreasurechestItem, leaving lastReward in place for a retry; true otherwise.
        if (missionData.lastReward != null && !missionData.lastReward.added)
        {
            if (missionData.foundedMegaquestEquipment != null)
            {
                if (InGameSerializedSingleton<InventoryControler>.Instance.haveFreeSlot())
                    EquipmentInventory.Instance.Add(missionData.foundedMegaquestEquipment, true);
                else if (!withoutExpandInventory)
                {
                    FullInventoryDialog.instance.addTreasure(expanded, notExpanded);
                    return false;
                }
            }
            else
                if (missionData.lastReward.rewardName.StartsWith("recipe_"))
                {
                    // Drops the seven-character "recipe_" prefix, so "recipe_x" looks up "x".
                    InventoryItemRecipe irec = ResourcesManager.Instance.getRecipeByName(missionData.lastReward.rewardName.Substring(7));
                    if (irec != null)
                        InventoryOfRecipes.Instance.Add(irec.name, 1, true);
                }
                else
                {
                    InventoryItem item = FunSingleton<TreasureChestManager>.Instance.GetFoundItemByName(missionData.lastReward.rewardName);
                    if (!FunSingleton<TreasureChestManager>.Instance.addTreasurechestItem(item, missionData.lastReward.contentCount, expanded, notExpanded, withoutExpandInventory))
                        return false;
                }
            missionData.lastReward = null;
            missionData.foundedMegaquestEquipment = null;
            Save();
        }
        return true;
    }

	public bool showMegaquestGained(Action callback)
    {
        // A chest bought from the market is shown first and takes precedence over any megaquest
        // reward.
        if (InGameSerializedSingleton<MarketManager>.Instance.haveBoughtChestToShow)
        {
            ScreenGuiContainer.Instance.GuiScreen_TreasureChestItemFoundInstance.LoadParameters(new object[] { 3, callback });
            ScreenGuiContainer.Instance.GuiScreen_TreasureChestItemFoundInstance.Show();
            return true;
        }

        // Without a pending reward nothing is shown, though the tutorial may advance after the
        // first megaquest.
        if (missionData.lastReward == null)
        {
            if(InGameSerializedSingleton<TutorialProgressManager>.Instance.waitForQuestFinished && missionData.megaquest.count ==2
                && ScreenGuiContainer.Instance.MainScreenInstance.tutorialLayer.isActiveAndEnabled)
                ScreenGuiContainer.Instance.MainScreenInstance.tutorialLayer.startFirstEquipment((int)MainScreenBehaviour.TutorialLayer.LayerTypePhase.homeClosed);
            return false;
        }
        // An opened chest (sellCost 0) shows its contents; otherwise the decision screen lets the
        // player choose.
        if (missionData.lastReward.sellCost == 0)
        {
            ScreenGuiContainer.Instance.GuiScreen_TreasureChestItemFoundInstance.showMegaquest(callback, missionData.lastReward);
            if(missionData.megaquest.count == 2)
                ScreenGuiContainer.Instance.MainScreenInstance.tutorialLayer.startFirstEquipment((int)MainScreenBehaviour.TutorialLayer.LayerTypePhase.treasureShownShow5thMegaquest);
            
            return true;
        }
        else
        {
            if(missionData.megaquest.count == 2)
                ScreenGuiContainer.Instance.MainScreenInstance.tutorialLayer.startFirstEquipment((int)MainScreenBehaviour.TutorialLayer.LayerTypePhase.treasureShowDecisionOn5thMegaQuest);
            GuiScreen_TreasureChestDecision tcdec = ScreenGuiContainer.Instance.GuiScreen_TreasureChestDecisionInstance;
            tcdec.fromMegaquest = true;
            tcdec.callback = callback;
            // Selling is hidden while count is 2, which is the state right after the first
            // megaquest.
            tcdec.canShowSell = missionData.megaquest.count != 2;//not5
            tcdec.Show();
            return true;
        }
        
	}

    /// <summary>
    /// Highest chest level a megaquest reward can use.
    /// </summary>
    public const int MAX_MEGAQUEST_REWARD_LEVEL = 80;
    public bool finishMegaquest()
    {
        if (checkMegaquest())
		{
            // Reward level is count - 1 clamped to 0 to 80: count 1 gives 0, count 100 gives 80.
            int old = missionData.megaquest.count - 1;
            if (old < 0)
                old = 0;
            if (old > MAX_MEGAQUEST_REWARD_LEVEL)
                old = MAX_MEGAQUEST_REWARD_LEVEL;
            missionData.lastReward = new TreasureChestManager.TreasureChestData(old, 5);
            // Only the first megaquest's chest gets its equipment made here as a basic item; later
            // ones are made on demand by getMegaquestEquipment.
            if (old == 0)
            {
                InventoryItemEquipment eq = ResourcesManager.Instance.getEquipmentByName(missionData.lastReward.rewardName);
                if (eq != null)
                    missionData.foundedMegaquestEquipment = new EquipmentItemData(eq, EquipmentItemData.EquipmentGenerateType.basicItem);
                else missionData.foundedMegaquestEquipment = null;
            }
            else missionData.foundedMegaquestEquipment = null;
            Megaquest nmq = new Megaquest(missionData.megaquest.count + 1);
            // Surplus stars move on: 11 stars against toFinish 10 start the next megaquest with 1.
            nmq.completedStar = missionData.megaquest.completedStar - missionData.megaquest.toFinish;
            missionData.megaquest = nmq;
            Save();
            InGameSerializedSingleton<OnlineFeatures>.Instance.trySendMission(50, Language.Get("open_graph_quest_megachest"));
			return true;
        }
		return false;
    }

    /// <summary>
    /// Prepares each mission for a new run and clears the per-slot shown flags.
    /// </summary>
    public void OnGameStart()
    {
        for (int i = 0; i < missionData.missions.Count; i++)
        {
            MissionProgresClass.missionStartPrepare[missionData.missions[i].missionID](missionData.missions[i]);
            alreadyShowFinished[i] = false;
        }
    }
    /// <summary>
    /// Per-slot flags, sized for three missions, so each slot is reported only once per run.
    /// </summary>
    private bool[] alreadyShowFinished = new bool[3];
    public bool wasMissionCompleted(int num)
    {
        return alreadyShowFinished[num];
    }
    /// <summary>
    /// Returns the first slot that newly reached completion in this run and marks it, so repeated
    /// calls report further slots; -1 when none.
    /// </summary>
    public int checkMissionInGame()
    {
        for (int i = 0; i < missionData.missions.Count; i++)
        {
            if (!alreadyShowFinished[i])
                if (MissionProgresClass.getMissionCompleteFractInGame[missionData.missions[i].missionID](missionData.missions[i].formaterData) >= 1f)
                {
                    alreadyShowFinished[i] = true;
                    return i;
                }
        }
        return -1;
    }
}
