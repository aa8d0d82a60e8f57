/*
 * Keeps the clan's current and previous missions built from server replies, and reports each
 * finished dig's statistics to the server. loadMissions parses the current mission set from JSON
 * into missions, resetIn and allMissionCrystals, then notifies ClanManager and missionsChanged;
 * setLastMissions fills lastMissions and lastMembers from an already decoded dictionary.
 * trySynchronizeQuests builds a record of the current dig and stores and sends records through the
 * QuestDataToSync in the parent's saved data, saving after each state change. One request runs at
 * a time: records made while one is in flight wait in nextToSend, and a failed batch is sent again
 * with the next request.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Prime31;
using UnityEngine;

public class ClanQuests
{
	/// <summary>
	/// Current missions, matched by index with the m0, m1, ... entries of the last loadMissions
	/// reply.
	/// </summary>
	public List<MissionManager.Mission> missions;
	public List<MissionManager.Mission> lastMissions;
	
	/// <summary>
	/// -1 until setLastMissions finds a usable data3 entry; 0 if that entry lacks a readable
	/// members value.
	/// </summary>
	public int lastMembers = -1;
	
	ClanManager parent;
	
	public ClanQuests(ClanManager manager)
	{
		parent = manager;
		// DateTime.MinValue marks that no reset time has been loaded yet.
		resetIn = DateTime.MinValue;
	}
	
	public DateTime resetIn;
	
    /// <summary>
    /// One dig's totals as sent to the server; gainTime is when the record was made.
    /// </summary>
    [System.Serializable]
    public class DigQuestToSync
    {
        public int coins;
        public int items;
        public int meters;
        public int stones;
        public int nearMiss;
        public int worm;
        public int bomb;
        public int magic;
        public int healPotion;
        public int spider;
        public DateTime gainTime;

        public DigQuestToSync()
        {
            // -1 in coins marks a record not filled from a dig; the failure handler in
            // trySynchronizeQuests keeps such records out of the resend batch.
            coins = -1;
            items = 0;
            meters = 0;
            stones = 0;
            nearMiss = 0;
            worm = 0;
            bomb = 0;
            magic = 0;
            healPotion = 0;
            spider = 0;
            gainTime = DateTime.MinValue;
        }
    }
	
    /// <summary>
    /// Persistent sync queue kept in the parent's saved data.
    /// </summary>
    [System.Serializable]
    public class QuestDataToSync
    {
        /// <summary>
        /// Batch in the request in flight, or the last batch that failed; nextToSend collects
        /// records waiting for the next request.
        /// </summary>
        public SerializableList<DigQuestToSync> sendedData; 
        public SerializableList<DigQuestToSync> nextToSend;

        public ScoreManager.SynchronizeState syncState;
        public QuestDataToSync()
        {
            nextToSend = new SerializableList<DigQuestToSync>();
            sendedData = new SerializableList<DigQuestToSync>();
            syncState = ScoreManager.SynchronizeState.synchronized;
        }
    }
	
    
    
	/// <summary>
	/// Fills lastMissions from a decoded dictionary whose numbers arrive as strings. data3 must be
	/// a list of exactly one dictionary holding value1 to value3, the progress of the three
	/// missions, and members; missing or unreadable values count as 0. data2 holds up to three
	/// missions with id, value (the limit) and reward. Existing Mission objects are reused by index
	/// and new ones added; an entry with an unreadable field is skipped, and the list is never
	/// shortened here.
	/// </summary>
	public void setLastMissions(Dictionary<string, object> dic)
	{
        #region legacy
        lastMembers = -1;
		
		if (lastMissions == null)
		{
			lastMissions = new List<MissionManager.Mission>();
		}
		
		int[] lastValues = new int[3];
		
		if (dic.ContainsKey("data3") && dic["data3"] is List<object>)
        {
            List<object> data3 = dic["data3"] as List<object>;
            if (data3.Count == 1 && data3[0] is Dictionary<string, object>)
            {
				var dic3 = data3[0] as Dictionary<string, object>;
				
				for (int i = 0; i < lastValues.Length; i++)
				{
					string key = "value" + (i + 1).ToString();
            		if (!dic3.ContainsKey(key) || !(dic3[key] is string) || !int.TryParse(dic3[key] as string, out lastValues[i]))
            		{
						lastValues[i] = 0;
            		}
				}
				
				if (!dic3.ContainsKey("members") || !(dic3["members"] is string) || !int.TryParse(dic3["members"] as string, out lastMembers))
				{
					lastMembers = 0;
				}
			}
		}
		
        if (dic.ContainsKey("data2") && dic["data2"] is List<object>)
        {
            List<object> data2 = dic["data2"] as List<object>;
			
			for (int i = 0; i < data2.Count && i < 3; i++)
			{
				if (data2[i] is Dictionary<string, object>)
				{
					var dic2 = data2[i] as Dictionary<string, object>;
					
					int missionID = -1;
					int missionLimit = -1;
					int missionReward = -1;
					
		            // All three fields must be strings that parse as integers, or this entry is
		            // left as it was.
		            if (dic2.ContainsKey("id") && dic2["id"] is string && int.TryParse(dic2["id"] as string, out missionID) &&
                        dic2.ContainsKey("value") && dic2["value"] is string && int.TryParse(dic2["value"] as string, out missionLimit) &&
                        dic2.ContainsKey("reward") && dic2["reward"] is string && int.TryParse(dic2["reward"] as string, out missionReward))
                    {
						// giver arrives as a long, not a string; when missing or below 1 it
						// becomes 1, and it is stored negated in missionGiverID.
						int missionGiver = 1;
		                if (dic2.ContainsKey("giver") && dic2["giver"] is long)
		                {
		                    missionGiver = (int)((long)(dic2["giver"]));
		                }
                        if (missionGiver < 1)
                            missionGiver = 1;
						
						MissionManager.Mission lastMissionToShow;
						
						if (lastMissions.Count <= i)
						{
							lastMissionToShow = new MissionManager.Mission(-missionGiver);
							lastMissions.Add(lastMissionToShow);
						}
						else
						{
							lastMissionToShow = lastMissions[i];
							lastMissionToShow.missionGiverID = -missionGiver;
						}
						
						lastMissionToShow.missionID = missionID;
						lastMissionToShow.reward.count = missionReward;

					    // Progress is capped at the limit, so with limit 50 a progress of 80 shows
					    // 50 of 50 and a fraction of 1, while 30 gives 0.6.
					    if (lastValues[i] > missionLimit)
					        lastValues[i] = missionLimit;
                        
                        lastMissionToShow.formaterData[0] = missionLimit;
						lastMissionToShow.formaterData[1] = lastValues[i];
						
						lastMissionToShow.completeFract = (float)lastValues[i] / (float)missionLimit;
						if (lastMissionToShow.completeFract > 1)
							lastMissionToShow.completeFract = 1;
							
						lastMissionToShow.lastCompletedFract = lastMissionToShow.completeFract;
                    }
				}
			}
        }
        #endregion
	}
	
	/// <summary>
	/// Crystal total from the last successful loadMissions; 0 when the reply has none.
	/// </summary>
	public int allMissionCrystals;
    
    /// <summary>
    /// Called with true after a successful loadMissions and with false after any failure.
    /// </summary>
    public Action<bool> missionsChanged;
    
	/// <summary>
	/// Reply handler for the mission request. number 1 marks a reply whose text is parsed; any
	/// other value is a failure, and 102 also calls setNotInClan(false). The parent's in-progress
	/// flag is cleared first in every case.
	/// </summary>
	public void loadMissions(string s, int number, object check)
	{
	    parent.loadQuestInProgress = false;
        
		if (number == 1)
        {
	        var dataObject = Json.decode(s);
	        if (dataObject != null && dataObject is Dictionary<string, object>)
	        {
	            var dic = dataObject as Dictionary<string, object>;

	            // resetTime must decode as a double and counts seconds from now, so 3600 sets
	            // resetIn one hour ahead in UTC.
	            if (dic.ContainsKey("resetTime") && dic["resetTime"] is double)
	            {
	                resetIn = DateTime.UtcNow.AddSeconds((double)(dic["resetTime"]));
	            }
	            else
	            {
	                Debug.LogError("Wrong reset time");
	            }
				
				if (dic.ContainsKey("crystals") && dic["crystals"] is long)
				{
					allMissionCrystals = (int)(long)(dic["crystals"]);
				}
				else
				{
					allMissionCrystals = 0;
				}
				
				if (missions == null)
				{
					missions = new List<MissionManager.Mission>();
				}
				
				bool check2 = true;
				int number2 = 0;
				
				// Reads m0, m1, m2 ... in order (the format gives m0 for 0 and m12 for 12) and
				// stops at the first key that is missing or not a dictionary. An entry lacking a
				// long id, limit, reward or all is skipped but still counted.
				while(check2)
				{
					if (dic.ContainsKey(number2.ToString("'m'0")) && dic[number2.ToString("'m'0")] is Dictionary<string ,object>)
					{
						var dic2 = dic[number2.ToString("'m'0")] as Dictionary<string, object>;

						// Unlike setLastMissions, these values must decode as longs, and all holds
						// the progress.
						if (dic2.ContainsKey("id") && dic2["id"] is long && dic2.ContainsKey("limit") && dic2["limit"] is long && dic2.ContainsKey("reward") && dic2["reward"] is long && dic2.ContainsKey("all") && dic2["all"] is long)
						{
							long missionID = (long)(dic2["id"]);
							long limitValue = (long)(dic2["limit"]);
							long rewardValue = (long)(dic2["reward"]);
			                long allItems = (long)(dic2["all"]);
                    
							int missionGiver = 1;
			                if (dic2.ContainsKey("giver") && dic2["giver"] is long)
			                {
			                    missionGiver = (int)((long)(dic2["giver"]));
			                }
			                if (missionGiver < 1)
			                    missionGiver = 1;
							
							MissionManager.Mission missionToShow;
							
				            if (missions.Count > number2)
				            {
					            missionToShow = missions[number2];
								missionToShow.missionGiverID = -missionGiver;
				            }
				            else
				            {
					            missionToShow = new MissionManager.Mission(-missionGiver);
					            missions.Add(missionToShow);
				            }
							
							missionToShow.missionID = (int)missionID;
				            missionToShow.reward.count = (int)rewardValue;
                            
                            // Capped as in setLastMissions: all of 80 with a limit of 50 gives 50
                            // and a fraction of 1.
                            if (allItems > limitValue)
                                allItems = limitValue;

				            missionToShow.formaterData[0] = limitValue;
				            missionToShow.formaterData[1] = allItems;

                            missionToShow.completeFract = (float)allItems / (float)limitValue;
                            if (missionToShow.completeFract > 1)
			                    missionToShow.completeFract = 1;
							
				            missionToShow.lastCompletedFract = missionToShow.completeFract;
						}
					}
					else
					{
						check2 = false;
					}
					
					if (check2)
						number2++;
				}
				
	            // Missions left over from a longer earlier reply are dropped; five cached missions
	            // and a reply with m0 to m2 remove the last two.
	            if (missions.Count > number2)
	                missions.RemoveRange(number2, missions.Count - number2);

	            InGameSerializedSingleton<ClanManager>.Instance.clanQuestLoadSucces(true);
                if (missionsChanged != null)
                    missionsChanged(true);
	        }
	        else
	        {
	            InGameSerializedSingleton<ClanManager>.Instance.clanQuestLoadSucces(false);
                if (missionsChanged != null)
                    missionsChanged(false);
	        }
	    }
        else
		{
			InGameSerializedSingleton<ClanManager>.Instance.clanQuestLoadSucces(false);
			if (number == 102)
			{
				InGameSerializedSingleton<ClanManager>.Instance.setNotInClan(false);
			}
            if (missionsChanged != null)
                missionsChanged(false);
		}
	}
    
    /// <summary>
    /// Called with onlySync false after a dig to report it, or true to resend only what is queued;
    /// it does nothing outside a clan. While a request is in flight, the new record is queued and
    /// saved instead of sent. With onlySync and an empty queue it returns, unless the last batch
    /// failed; that batch is then resent with the default record's values as the direct fields.
    /// </summary>
    public void trySynchronizeQuests(bool onlySync = false)
    {
        if (!InGameSerializedSingleton<ClanManager>.Instance.inClan)
        {
            return;
        }

        DigQuestToSync tString = new DigQuestToSync();
        
        // With onlySync the record keeps its constructor defaults, including coins of -1.
        if (!onlySync)
        {
            tString.gainTime = DateTime.UtcNow;
            tString.bomb = SpecialInvetory.Instance.sessionBombs;
            tString.coins = SpecialInvetory.Instance.SessionCoins;
            tString.healPotion = ScoreManager.Instance.healPotions;
            tString.items = ScoreManager.Instance.itemsScored;
            tString.magic = FunSingleton<GemSetManager>.Instance.magicUsedInDig;
            tString.meters = Mathf.FloorToInt(InGameSerializedSingleton<DepthController>.Instance.DepthInThisDig);
            tString.nearMiss = ScoreManager.Instance.nearMisses;
            tString.spider = SpecialInvetory.Instance.GetAmountInSessionBag("Spider");
            tString.stones = SpecialInvetory.Instance.GetAmountInSessionBag("stone-rock");
            tString.worm = SpecialInvetory.Instance.GetAmountInSessionBag("Worm");
        }

        if (parent.savedData.questToSync.syncState == ScoreManager.SynchronizeState.inProgress)
        {
            if (!onlySync)
            {
                parent.savedData.questToSync.nextToSend.Add(tString);
                parent.saveImediately();
            }
            return;
        }
        
        var questData = parent.savedData.questToSync;

        if(onlySync)
        {
            if(questData.nextToSend.Count < 1)
            {
                if(questData.syncState == ScoreManager.SynchronizeState.notSynchronized && questData.sendedData.Count >= 1)
                {
                    
                }
                else
                    return;
            }
        }
        
		// Each value goes into the form and into hashHelper in the same order, so the hash input
		// follows that order.
		WWWForm wwwForm = new WWWForm();
		StringBuilder hashHelper = new StringBuilder();
		var helper = tString.coins.ToString();

        wwwForm.AddField("coins", helper);
		OnlineFeatures.appendHash(hashHelper, helper);
			
		helper = tString.items.ToString();
		wwwForm.AddField("items", helper);
		OnlineFeatures.appendHash(hashHelper, helper);
			
		helper = tString.meters.ToString();
		wwwForm.AddField("meters", helper);
		OnlineFeatures.appendHash(hashHelper, helper);
			
		helper = tString.stones.ToString();
		wwwForm.AddField("stones", helper);
		OnlineFeatures.appendHash(hashHelper, helper);
			
		helper = tString.nearMiss.ToString();
		wwwForm.AddField("nearMisses", helper);
		OnlineFeatures.appendHash(hashHelper, helper);
			
		helper = tString.worm.ToString();
		wwwForm.AddField("worms", helper);
		OnlineFeatures.appendHash(hashHelper, helper);
			
		helper = tString.bomb.ToString();
		wwwForm.AddField("bombs", helper);
		OnlineFeatures.appendHash(hashHelper, helper);
			
		helper = tString.magic.ToString();
		wwwForm.AddField("magic", helper);
		OnlineFeatures.appendHash(hashHelper, helper);
			
		helper = tString.healPotion.ToString();
		wwwForm.AddField("healthPotions", helper);
		OnlineFeatures.appendHash(hashHelper, helper);
			
		helper = tString.spider.ToString();
		wwwForm.AddField("spiders", helper);
		OnlineFeatures.appendHash(hashHelper, helper);

        // A failed batch joins the waiting records so it goes out again; the current record is
        // sent only as the direct fields above, not in pastData.
        if (questData.syncState == ScoreManager.SynchronizeState.notSynchronized)
        {
            questData.nextToSend.AddRange(questData.sendedData);
        }

        // The waiting records become the in-flight batch, and a new empty queue takes their place.
        questData.sendedData = questData.nextToSend;
        questData.nextToSend = new SerializableList<DigQuestToSync>();

        if (questData.sendedData.Count > 0)
        {
            StringBuilder history = new StringBuilder();

            for (int i = 0; i < questData.sendedData.Count; i++)
            {
                // Each record becomes ten counts and its gainTime in invariant culture, separated
                // by semicolons and ended by a bar.
                history.AppendFormat("{0};{1};{2};{3};{4};{5};{6};{7};{8};{9};{10}|", questData.sendedData[i].coins,
                    questData.sendedData[i].items,
                    questData.sendedData[i].meters,
                    questData.sendedData[i].stones,
                    questData.sendedData[i].nearMiss,
                    questData.sendedData[i].worm,
                    questData.sendedData[i].bomb,
                    questData.sendedData[i].magic,
                    questData.sendedData[i].healPotion,
                    questData.sendedData[i].spider,
                    questData.sendedData[i].gainTime.ToString(CultureInfo.InvariantCulture)
                    );
            }

            helper = history.ToString();
            wwwForm.AddField("pastData", helper);
            OnlineFeatures.appendHash(hashHelper, helper);
        }
	
		// State and batch are saved before the request is sent, so a later call sees the request
		// as in flight.
		questData.syncState = ScoreManager.SynchronizeState.inProgress;
        
        parent.saveImediately();

        #region legacy
        // On success the state returns to synchronized, and the batch in sendedData is replaced at
        // the next send. On failure the state becomes notSynchronized, so the next call resends
        // sendedData.
        InGameSerializedSingleton<OnlineFeatures>.Instance.sendStarter(30, wwwForm, hashHelper, delegate(string s, object o)
		{
			parent.savedData.questToSync.syncState = ScoreManager.SynchronizeState.synchronized;
			parent.saveImediately();
		}, delegate(string s, int n, object o)
		{
            // o is cast to DigQuestToSync, the type of the record given as the last argument; a
            // record with coins below 0 is not added to the resend batch.
            DigQuestToSync tToHis = o as DigQuestToSync;
			if (tToHis.coins >= 0)
            {
                parent.savedData.questToSync.sendedData.Add(tToHis);
            }
			parent.savedData.questToSync.syncState = ScoreManager.SynchronizeState.notSynchronized;
            parent.saveImediately();
		}, tString);
        #endregion
    }
}
