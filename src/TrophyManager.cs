/*
 * Tracks progress toward 46 numbered trophies, reports it through OnlineFeatures and decides which
 * newly earned trophies to show in AchievmentDialog. Each checkTrophy overload recomputes a
 * trophy's progress from its entry in getTrophyCompleteFract, then passes the result to
 * ReportAchievement. A trophy is shown only once the player's Facebook achievement list has been
 * fetched and parsed into fbGainedTrophy, and only if that list does not already mark it. Until
 * the fetch succeeds, reported ids wait in missingTrophyShow and a fetch is requested.
 * setTrophyShowed then records shown trophies in a bitmask and pays their coin reward.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TrophyManager : FunSingleton<TrophyManager>
{
    /// <summary>
    /// Returns a trophy's completion as a fraction, where 1 means complete; every shown entry
    /// yields either 0 or 1, or a ratio clamped to [0,1].
    /// </summary>
    private delegate float GetTrophyCompleteFract();

    public const int   trophyCount = 46;
    public enum TrophyNames { LEVEL1 = 6, LEVEL2 = 7, LEVEL3 = 8 }
    public const int   trophyValueToCoins = 50;
    
    /// <summary>
    /// Coin weight per trophy id, with 46 entries matching trophyCount; setTrophyShowed multiplies
    /// each entry by trophyValueToCoins, so a weight of 20 pays 1000 coins.
    /// </summary>
    public static int[] trophyValue = 
            {  5,5,5,10,5,10,5,5,5,5,
               5,10,10,5,20,5,20,15,15,5,
              25,30,30,25,25,15,40,5,10,5,
              10,10,20,5,5,15,5,5,5,20,
               5,10,20,10,15,15
            };
    
    /// <summary>
    /// Marks a trophy as already held on Facebook so later checks no longer queue it for the
    /// dialog; fbTrophyLoaded must already have sized the list, or the indexer throws.
    /// </summary>
    public void succesfullyReportFBtrophy(int id)
    {
        fbGainedTrophy[id] = true;
    }

    List<bool> fbGainedTrophy = new List<bool>();
    /// <summary>
    /// Fetch state: 0 before any request, 1 while a request is in flight, -1 once a reply arrived
    /// without a usable "data" list, and 2 after a successful parse, the only state that lets
    /// trophies be shown.
    /// </summary>
    int loadFBtrophiesInFrogress = 0;
    /// <summary>
    /// Callback for the achievements request; it rebuilds fbGainedTrophy from scratch, so a reply
    /// replaces earlier results instead of merging with them.
    /// </summary>
    void fbTrophyLoaded(string txt, object data)
    {
       
        // Sizes the list to one flag per progress delegate and clears every flag before the reply
        // is read.
        for (int i = 0; i < getTrophyCompleteFract.Length; i++)
        {
            if (i >= fbGainedTrophy.Count)   fbGainedTrophy.Add(false);
            else                             fbGainedTrophy[i] = false;
        }
        
        // Leaves the in-flight state before parsing, so a malformed reply still allows
        // checkFBtrophies to send a new request.
        loadFBtrophiesInFrogress = -1;
        var dict = data as Prime31.JsonObject;
        if (dict != null)
        {
            if (dict.ContainsKey("data") && (dict["data"] is List<object>))
            {
                List<object> ach = dict["data"] as List<object>;
                for (int i = 0; i < ach.Count; i++)
                {
                    if (ach[i] is Dictionary<string, object>)
                    {
                        Dictionary<string, object> d1 = ach[i] as Dictionary<string, object>;
                        if (d1.ContainsKey("data") && (d1["data"] is Dictionary<string, object>))
                        {
                            Dictionary<string, object> d2 = d1["data"] as Dictionary<string, object>;
                            if (d2.ContainsKey("achievement") && (d2["achievement"] is Dictionary<string, object>))
                            {
                                Dictionary<string, object> d3 = d2["achievement"] as Dictionary<string, object>;
                                if (d3.ContainsKey("url") && (d3["url"] is string))
                                {
                                    int res = -1;
                                    string url = d3["url"] as string;
                                    // The trophy id is read from the digits after the last '=' in
                                    // the achievement URL; for a URL ending in "=12", trophy 12 is
                                    // marked.
                                    int.TryParse(url.Substring(url.LastIndexOf('=') + 1), out res);
                                    // Ids outside the list are ignored, so an unknown achievement
                                    // cannot index past the flags.
                                    if (res >= 0 && res < fbGainedTrophy.Count)
                                        fbGainedTrophy[res] = true;
                                }
                            }
                        }
                    }
                }
                // A reply holding a "data" list counts as loaded even when the list is empty,
                // meaning no trophy is held on Facebook yet.
                loadFBtrophiesInFrogress = 2;
            }
        }
    }
    
    public void checkFBtrophies()
    {
        // Skips the request while one is in flight, so repeated checks and change events do not
        // stack requests.
        if (InGameSerializedSingleton<OnlineFeatures>.Instance.isFBonline && loadFBtrophiesInFrogress != 1)
        {
            loadFBtrophiesInFrogress = 1;
            Prime31.Facebook.instance.get("v2.4/me/achievements?limit=50", fbTrophyLoaded);
        }
    }


    public override void Init()
    {
        for (int i = 0; i < gainedTrophy.Length; i++)
            gainedTrophy[i] = 0;
        // Refetches Facebook achievements whenever OnlineFeatures raises someFBchanged.
        InGameSerializedSingleton<OnlineFeatures>.Instance.someFBchanged += checkFBtrophies;
    }

    protected override void OnDestroy()
    {  
        base.OnDestroy(); 
    }

    /// <summary>
    /// Recomputes one trophy and, if ReportAchievement returns true, either shows it together with
    /// any queued ids or queues it and requests the Facebook list.
    /// </summary>
    public void checkTrophy(int id)
    {
        // Progress is recomputed while the stored value is at most 1, which holds for every value
        // the delegates return.
        if (gainedTrophy[id] <= 1)
        {
            gainedTrophy[id] = getTrophyCompleteFract[id]();
        }

        if (InGameSerializedSingleton<OnlineFeatures>.Instance.ReportAchievement(id, gainedTrophy[id]))
        {        
            if (loadFBtrophiesInFrogress == 2)
            {
                List<int> newTrophy = new List<int>();
                // Queued ids that Facebook already lists are dropped; the rest are shown with this
                // trophy.
                foreach (int i in missingTrophyShow)
                {
                    if (!fbGainedTrophy[i])
                        newTrophy.Add(i);
                }
                missingTrophyShow.Clear();
                // The Contains check keeps the id from appearing twice when it was queued earlier
                // and is reported again.
                if (!fbGainedTrophy[id] && !newTrophy.Contains(id))
                    newTrophy.Add(id);
                if (newTrophy.Count > 0)
                {
                    AchievmentDialog.instance.showForAchievment(newTrophy);
                }
            }
            else
            {
                // The HashSet already ignores duplicates, so this check only skips a redundant
                // Add.
                if (!missingTrophyShow.Contains(id))
                    missingTrophyShow.Add(id);
                checkFBtrophies();
            }
        }
    }

    /// <summary>
    /// Batch form: reports every id first, then opens at most one dialog for the whole batch plus
    /// the queue, or sends at most one fetch request when the list is not loaded.
    /// </summary>
    public void checkTrophy(params int[] ids)
    {
        List<int> newTrophy = new List<int>(ids.Length);
        for (int j = 0; j < ids.Length;j++)
        {
            int id = ids[j];
            if (gainedTrophy[id] <= 1)
            {
                gainedTrophy[id] = getTrophyCompleteFract[id]();
            }

            if (InGameSerializedSingleton<OnlineFeatures>.Instance.ReportAchievement(id, gainedTrophy[id]))
            {
                if (loadFBtrophiesInFrogress == 2)
                {
                    if (!fbGainedTrophy[id])
                        newTrophy.Add(id);
                }
                else
                {
                    if (!missingTrophyShow.Contains(id))
                        missingTrophyShow.Add(id);
                }
            }
        }
        // The queue is merged only after all ids are reported, so ids reported in this batch that
        // are also queued are not listed twice.
        if (loadFBtrophiesInFrogress == 2)
        {
            foreach (int i in missingTrophyShow)
                if (!fbGainedTrophy[i] && !newTrophy.Contains(i))
                {
                    newTrophy.Add(i);
                }
            missingTrophyShow.Clear();
            if (newTrophy.Count > 0)
            {
                AchievmentDialog.instance.showForAchievment(newTrophy);
            }
        }
        else
            checkFBtrophies();
    }

    /// <summary>
    /// Rows of trophy ids checked together for a TrophyType, indexed by the type's integer value;
    /// row 0 checks trophies 1, 5 and 21.
    /// </summary>
    static int[][] trophiesOfType = { new int[] { 1, 5, 21 }, new int[] { 2, 3 }, new int[] { 22, 23, 24 } };

    /// <summary>
    /// Concatenates the rows for the given types and delegates to the batch overload; an id in two
    /// rows would be checked twice.
    /// </summary>
    public void checkTrophy(params TrophyType[] types)
    {
        List<int> ids = new List<int>();
        for (int i = 0; i < types.Length; i++)
            ids.AddRange(trophiesOfType[(int)types[i]]);
        checkTrophy(ids.ToArray());
    }

    /// <summary>
    /// Records the given trophies as shown and pays their combined reward in one inventory call;
    /// for trophies 0 and 3 the weights 5 and 10 pay 750 coins.
    /// </summary>
    public void setTrophyShowed(List<int> trophies)
    {
        long showed = InGameSerializedSingleton<EndGameProgressManager>.Instance.trophyDialogShowed;
        int taken = 0;
        for (int i = 0; i < trophies.Count; i++)
        {
            // Each trophy id sets one bit of a 64-bit mask, and all 46 ids fit below bit 64.
            showed |= (long)1 << trophies[i];
            int trophyBonus = trophyValue[trophies[i]] * TrophyManager.trophyValueToCoins;
            taken += trophyBonus;
        }
        InGameSerializedSingleton<EndGameProgressManager>.Instance.trophyDialogShowed = showed;
        SpecialInvetory.Instance.Add(SpecialInvetory.Instance.CoinItem, taken, true);

    }
    /// <summary>
    /// Last computed progress per trophy id, cleared to 0 by Init.
    /// </summary>
    float[] gainedTrophy = new float[trophyCount];
    /// <summary>
    /// Ids that ReportAchievement accepted while the Facebook list was not loaded, waiting to be
    /// shown once it is.
    /// </summary>
    HashSet<int> missingTrophyShow = new HashSet<int>();

    /// <summary>
    /// Progress functions indexed by trophy id; their count also sets how many flags fbTrophyLoaded
    /// keeps, and entries 6 to 8 are the level trophies named by TrophyNames.
    /// </summary>
    GetTrophyCompleteFract[] getTrophyCompleteFract = {
                      () => { return((int)InGameSerializedSingleton<TutorialProgressManager>.Instance.craftTutorialState >= (int)TutorialProgressManager.CraftingTutorialState.finished) ? 1 : 0; },
            () => {return InGameSerializedSingleton<MineManager>.Instance.starsForMine(InGameSerializedSingleton<MineManager>.Instance.getMineDataByNum(10).name) >= 1 ? 1 : 0;},
            () => {return InGameSerializedSingleton<MineManager>.Instance.isMineUnlocked(InGameSerializedSingleton<MineManager>.Instance.getMineForMinegate(0)) ? 1 : 0; },
            () => {return InGameSerializedSingleton<MineManager>.Instance.isMineUnlocked(InGameSerializedSingleton<MineManager>.Instance.getMineForMinegate(1)) ? 1 : 0; },
            () => {return (InGameSerializedSingleton<TutorialProgressManager>.Instance.anyBoosterUse) ? 1 : 0;},
            () => {return InGameSerializedSingleton<MineManager>.Instance.starsForMine(InGameSerializedSingleton<MineManager>.Instance.getMineDataByNum(62).name) >= 1 ? 1 : 0;},
            () => {return InGameSerializedSingleton<LevelManager>.Instance.CurrentLevel >= 4 ? 1 : 0;},
            () => {return InGameSerializedSingleton<LevelManager>.Instance.CurrentLevel >= 9 ? 1 : 0;},
            () => {return InGameSerializedSingleton<LevelManager>.Instance.CurrentLevel >= 19 ? 1 : 0;},
            () => {return Mathf.Clamp01(SpecialInvetory.Instance.getCumulativeAmount("total-ingredients") / 1000f);},
            () => {return Mathf.Clamp01(SpecialInvetory.Instance.getCumulativeAmount("total-coins") / 15000f);},
            () => {return Mathf.Clamp01(SpecialInvetory.Instance.getCumulativeAmount("total-crystals") / 100f);},
            () => {return Mathf.Clamp01(SpecialInvetory.Instance.getCumulativeAmount("Worm") / 20f);},
            () => {return Mathf.Clamp01(InGameSerializedSingleton<DepthController>.Instance.depthDigged/10000f);},
            () => {return InventoryOfRecipes.Instance.containAnySpecial() ? 1 : 0;},
            () => {return Mathf.Clamp01(SpecialInvetory.Instance.getCumulativeAmount("stone-rock") / 10f);},
            () => {return Mathf.Clamp01(SpecialInvetory.Instance.getCumulativeAmount("total-onyx") / 20f);},
            () => {return Mathf.Clamp01(SpecialInvetory.Instance.getCumulativeAmount("total-rounded-bulb") / 5f);},
            () => {return(InGameSerializedSingleton<TutorialProgressManager>.Instance.nearmissedBomb) ? 1 : 0;},
            () => {return(InGameSerializedSingleton<TutorialProgressManager>.Instance.anySuperdrill) ? 1 : 0;},
            () => {return Mathf.Clamp01(InGameSerializedSingleton<DepthController>.Instance.goldMineDepth/2500f);},
            () => {return Mathf.Clamp01(InGameSerializedSingleton<MineManager>.Instance.allGainedStars/150f);},
            () => {return Mathf.Clamp01(InGameSerializedSingleton<MineManager>.Instance.totalFlawlessMines/20f);},
            () => {return(InGameSerializedSingleton<MineManager>.Instance.speedupWOmiss) ? 1 : 0;},
            () => {return(InGameSerializedSingleton<MineManager>.Instance.flawlessedUPUPUp) ? 1 : 0;},
            () => {return(MissionManager.Instance.anytimeAll3MissionComlpeted) ? 1 : 0;},
            () => {return(EquipmentInventory.Instance.mine20OnlyPickaxe) ? 1 : 0;},
            () => {return(InGameSerializedSingleton<TutorialProgressManager>.Instance.foundLegendary) ? 1 : 0;},
            () => {return(InGameSerializedSingleton<TutorialProgressManager>.Instance.craftedLegendary) ? 1 : 0;},
            () => {return(EquipmentInventory.Instance.anyEnhanced) ? 1 : 0;},
            () => {return(InGameSerializedSingleton<TutorialProgressManager>.Instance.nearmissedBomb) ? 1 : 0;},
            () => {return(EquipmentInventory.Instance.crazymaxHelmet) ? 1 : 0;},
            () => {return Mathf.Clamp01(SpecialInvetory.Instance.getCumulativeAmount("healPotion") / 250f);},
            () => {return Mathf.Clamp01(SpecialInvetory.Instance.getCumulativeAmount("ManaPotion") / 100f);},
            () => {return(InventoryOfRecipes.Instance.containAnyBasicRing()) ? 1 : 0;},
            () => {return(InGameSerializedSingleton<TutorialProgressManager>.Instance.craftHipster) ? 1 : 0;},
            () => {return(EquipmentInventory.Instance.equippedElvenLantern) ? 1 : 0;},
            () => {return(EquipmentInventory.Instance.nurseoufit) ? 1 : 0;},
            () => {return(EquipmentInventory.Instance.indestructibleItem) ? 1 : 0;},
            () => {return(InGameSerializedSingleton<OnlineFeatures>.Instance.anyFBconnect) ? 1 : 0;},
            () => {return(InGameSerializedSingleton<MarketManager>.Instance.mData.anyBougtEquipment) ? 1 : 0;},
            () => {return(EquipmentInventory.Instance.anySellItem) ? 1 : 0;},
            () => {return(InGameSerializedSingleton<OnlineFeatures>.Instance.anyFriendAcceptInvitation) ? 1 : 0;},
            () => {return(ScoreManager.Instance.abyBested3Friends) ? 1 : 0;},
            () => {return(InGameSerializedSingleton<ClanManager>.Instance.savedData.anyInClan) ? 1 : 0;},
            () => {return(InGameSerializedSingleton<ClanManager>.Instance.anyCompleteAll3Quests) ? 1 : 0;},
        };
}
