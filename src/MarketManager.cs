/*
 * Runs the in-game market and its related rewards, and keeps all of their state in one serialized
 * MarketOfferData object that is saved after most changes. The ingredient and equipment offer is
 * rebuilt every refreshInterval, or on a paid manual refresh whose price doubles with each refresh
 * on the same day. Limited offers are held as end times plus a queue of waiting durations, and at
 * most one offer starts at a time. A map video-ad reward is rolled again once it is older than a
 * given number of minutes. Daily rewards follow a seven-day streak, and their clock offset is set
 * after a reply from OnlineFeatures. getCurrentOffer creates equipmentMarket, so it must run
 * before any member that uses the equipment market.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class MarketManager : InGameSerializedSingleton<MarketManager>
{

    /// <summary>
    /// Packs a year and month into one int as year * 1000 + month. Dividing by 1000 gives the year
    /// back and the remainder gives the month, so month 7 of year Y is stored as Y*1000+7.
    /// </summary>
    public const int yearMultiplierForDailyRewards = 1000;

    /// <summary>
    /// Base price of a manual refresh, doubled per refresh on the same day in getRefreshCost; also
    /// used as a random bound in setNewOffer and as a divisor in initWeeklyRewards.
    /// </summary>
    public const int marketRefreshCost = 10;

    /// <summary>
    /// Raised when a limited offer starts immediately in offerStart or ends in offerEnd.
    /// </summary>
    public event System.Action changeSpecialOffer;

    /// <summary>
    /// Raised with the value 100 after claimDailyRewardLocal records a claim.
    /// </summary>
    public event System.Action<int> changeDailyRewards;

    /// <summary>
    /// Raised by updateOffer when events are allowed, and by removeIngredient whenever it does not
    /// simply lower a stock.
    /// </summary>
    public System.Action marketOfferChanged;

    /// <summary>
    /// Holds all persisted market state; a fresh instance comes from EmptySerializedObject when no
    /// saved data exists.
    /// </summary>
    public class MarketOfferData
    {
        /// <summary>
        /// Remaining stock in the market, keyed by ingredient name.
        /// </summary>
        public SerializableDictionary<string, int> ingredientOffer;

        /// <summary>
        /// Cache of the ingredient items on offer; getOfferItems fills it lazily, and setNewOffer
        /// and totalyRemoveIngredient empty it.
        /// </summary>
        List<InventoryItem> items;

        public List<OnlineMarket.OnlineItemToBuy> equipmentList;

        /// <summary>
        /// UTC time of the last rebuild; together with refreshInterval it decides when the offer
        /// expires.
        /// </summary>
        public DateTime lastEquipmentResetTime;

        /// <summary>
        /// Count of manual refreshes on lastRefreshDay, a local date; getRefreshCost uses it as the
        /// exponent.
        /// </summary>
        public int refreshCount;

        public DateTime lastRefreshDay;

        /// <summary>
        /// When true, timeToMarketRefresh and getCurrentOffer ask equipmentMarket to fetch its
        /// content again without rebuilding the ingredients.
        /// </summary>
        public bool lastEquipmentError;

        public bool anyBougtEquipment;

        /// <summary>
        /// canShowMapAd reads lastShowMapVideo; generateMapReward is when the current map reward
        /// was rolled, and MinValue forces a new roll.
        /// </summary>
        public DateTime lastShowMapVideo, generateMapReward;

        public SpinnerItem.SpinnerItemData lastMapReward;

        /// <summary>
        /// Index into offerBoxSprites, kept in range by a modulo in Awake and getMapAdReward.
        /// </summary>
        public int lastMapOfferIco;

        public int videoInDayCounterMap,
            videoInDayCounterEnergy,
            videoStartedCounterMap,
            videoStartedCounterEnergy,
            videoRewardedCounterMap,
            videoRewardedCounterEnergy;

        /// <summary>
        /// UTC dates the two in-day counters belong to; a different date resets a counter to 1.
        /// </summary>
        public DateTime videoInDayCounterMapDay, videoInDayCounterEnergyDay;
        
        /// <summary>
        /// UTC end time for each limited offer; MinValue marks an offer that has expired or ended.
        /// </summary>
        public SerializableDictionary<string, DateTime> limitedOfferFinishAt;

        /// <summary>
        /// Queued duration in seconds per offer; -10 marks one that has started or ended, and only
        /// values above 1 can be auto-started.
        /// </summary>
        public SerializableDictionary<string, int> limitedOfferToStart;

        public SerializableList<DailyRewardsScreen.DailyRewardData> offeredRewards;

        /// <summary>
        /// forMonthAndYear uses the year*1000+month packing; claimedCount is the streak position in
        /// 0..6; claimDayInMonth is the day of the last claim, with 0 meaning none this month.
        /// </summary>
        public int forMonthAndYear, claimedCount, totalClaimed, claimDayInMonth, maxDailyRewardClaimed;

        public TreasureChestManager.TreasureChestData boughtChest;

        public EquipmentItemData boughtChestEquipment;

        /// <summary>
        /// Sets every collection and timestamp to an empty state; items stays null until
        /// getOfferItems or setNewOffer needs it.
        /// </summary>
        public MarketOfferData()
        {
            ingredientOffer = new SerializableDictionary<string, int>();
			equipmentList = new List<OnlineMarket.OnlineItemToBuy> ();
            anyBougtEquipment = false;
            lastShowMapVideo = generateMapReward = DateTime.MinValue;
            lastMapReward = new SpinnerItem.SpinnerItemData();
            limitedOfferFinishAt = new SerializableDictionary<string, DateTime>();
            limitedOfferToStart = new SerializableDictionary<string, int>();
            lastMapOfferIco = 0;
            videoInDayCounterMapDay = videoInDayCounterEnergyDay = DateTime.MinValue;
            videoStartedCounterMap = videoStartedCounterEnergy = videoRewardedCounterMap = videoRewardedCounterEnergy = 0;
            claimedCount = 0;
            totalClaimed = 0;
            claimDayInMonth = 0;
            forMonthAndYear = 0;
            offeredRewards = new SerializableList<DailyRewardsScreen.DailyRewardData>();
            lastRefreshDay = DateTime.MinValue;
            refreshCount = 0;
            lastEquipmentResetTime = DateTime.MinValue;
            boughtChest = null;
            boughtChestEquipment = null;
        }

        /// <summary>
        /// Builds the list only when it is empty, adding ingredients whose stock is above 0 in the
        /// dictionary's key order, so later stock changes are not reflected until the cache is
        /// cleared.
        /// </summary>
        public List<InventoryItem> getOfferItems()
        {
            if (items == null)
            {
                items = new List<InventoryItem>(ingredientOffer.Count);
            }
            if (items.Count < 1)
            {
                foreach (string key in ingredientOffer.Keys)
                {
                    if (ingredientOffer[key] > 0)
                    {
                        items.Add(ResourcesManager.Instance.getIngredientByName(key));
                    }
                }
            }
            return items;
        }

        /// <summary>
        /// Replaces the whole ingredient offer. For each rarity 0..2, an int count is drawn from
        /// [min, max) with max excluded: 4-6, 2-3 and 0-1 items.
        /// </summary>
        public void setNewOffer()
        {
            ingredientOffer.Clear();

			if (items != null) {
				items.Clear();
			}
			AttributeManager.Instance.setMinerAttributesForStartGame();
			for (int rarity = 0; rarity < 3; rarity++)
			{
				// Random.Range with ints excludes the upper bound, so rarity 2 draws 0 or 1.
				int ingCount = UnityEngine.Random.Range(ingredientMin[rarity], ingredientMax[rarity]);
				for (int i = 0; i < ingCount; i++)
				{
					InventoryItem ingredient = ResourcesManager.Instance.getRandomIngredient(rarity);
					// A null ingredient means the pool for this rarity is used up, so the loop
					// stops early for this rarity only.
					if (ingredient == null)
					{
						Debug.LogErrorFormat("no more ingredients for rarity {0}", rarity);
						break;
					}
					if (!ingredientOffer.ContainsKey(ingredient.name))
					{
						// Stock is drawn from [ceil(need*0.25), need) with need raised to at least
						// 2. For need 10 that is 3..9, and for need 2 it is always 1.
						int nedd = ResourcesManager.Instance.maxNeededForIngredient(ingredient.name);
						if (nedd < 2) {
							nedd = 2;
						}
						ingredientOffer.Add(ingredient.name, UnityEngine.Random.Range(Mathf.CeilToInt(nedd * 0.25f), nedd));
					}
					else if (UnityEngine.Random.Range(0, marketRefreshCost) < 3)
					{
						ingCount++;
					}
				}
			}
        }

        /// <summary>
        /// Empties only the cache, so the next getOfferItems rebuilds it from ingredientOffer;
        /// items must already exist, because it starts as null.
        /// </summary>
        public void totalyRemoveIngredient()
        {
            items.Clear();
        }
    }

    /// <summary>
    /// Assigned through the SerializedObject setter, which swaps a null value for an empty
    /// MarketOfferData.
    /// </summary>
    MarketOfferData myData;

    /// <summary>
    /// Created in getCurrentOffer; updateOffer, timeToMarketRefresh and buyEquipment all use it, so
    /// getCurrentOffer must have run first.
    /// </summary>
    OnlineMarket equipmentMarket;

    public InventoryItemRecipe checkedRecipe;

    public System.Action<bool, string> changeMessage;

    /// <summary>
    /// Turned on when an equipment purchase request is sent.
    /// </summary>
    public GameObject waitingOverlay;

    /// <summary>
    /// Set to true after the first successful checkWeeklyRewards, meaning timeOffset has been
    /// computed.
    /// </summary>
    bool anyDataLoaded;

    /// <summary>
    /// Per-rarity bounds for setNewOffer, indexed 0..2; each max is exclusive.
    /// </summary>
    static int[] ingredientMin = { 4, 2, 0 }, ingredientMax = { 7, 4, 2 };

    public static TimeSpan refreshInterval = new TimeSpan(3, 0, 0);

    /// <summary>
    /// -1 when no claim is pending; claimDailyReward stores claimDayInMonth here, and a parse
    /// failure turns it into an error code.
    /// </summary>
    int claimInProgress = -1;

    /// <summary>
    /// Box icons that getMapAdReward cycles through, one step per new reward.
    /// </summary>
    static string[] offerBoxSprites = { "balik1", "balik2" };

    public MarketOfferData mData
    {
        get
        {
            return myData;
        }
    }

    /// <summary>
    /// base.Awake runs first, and myData is read after it, so the data must be assigned by then.
    /// The loop changes three characters of OnlineFeatures.sec in place, so it has to run exactly
    /// once per session.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        char[] stc = OnlineFeatures.sec.ToCharArray();
        int step = 0;
        for (int i = 0; i < 3; i++)
        {
            int index = (step + i + 3) % stc.Length;
            stc[index] = (char)(stc[index] + (ushort)step * 3 - 15 + i);
            step = (step * 3 + i * 5 + 7) % stc.Length;
        }
        OnlineFeatures.sec = new string(stc);
        myData.lastMapOfferIco = myData.lastMapOfferIco % offerBoxSprites.Length;
    }

    /// <summary>
    /// Expires or starts offers first, then returns the first key whose end time is still in the
    /// future, or an empty string.
    /// </summary>
    public string haveAnySpecialOffer() {
        checkLimitedOffers();
        foreach (string key in myData.limitedOfferFinishAt.Keys) {
            if (myData.limitedOfferFinishAt[key] > DateTime.UtcNow) {
                return key;
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Resets expired end times to MinValue. If no offer is still active, it starts the queued one
    /// with the smallest duration above 1 second, for that many seconds. For a queue {A:3600,
    /// B:600, C:-10}, B starts for 600 s.
    /// </summary>
    public void checkLimitedOffers() {
        bool reorder = false;
        bool any = false;
        List<string> toDo = new List<string>(myData.limitedOfferFinishAt.Keys);
        foreach (string key in toDo) {
            if (myData.limitedOfferFinishAt[key] < DateTime.UtcNow) {
                // Only a real change sets reorder, so already-reset entries do not cause a save.
                if (myData.limitedOfferFinishAt[key] != DateTime.MinValue) {
                    reorder = true;
                    myData.limitedOfferFinishAt[key] = DateTime.MinValue;
                }
            } else {
                any = true;
            }
        }
        if (!any) {
            string toStart = string.Empty;
            int minVal = int.MaxValue;
            foreach (string key in myData.limitedOfferToStart.Keys) {
                if (myData.limitedOfferToStart[key] < minVal && myData.limitedOfferToStart[key] > 1) {
                    toStart = key;
                    minVal = myData.limitedOfferToStart[key];
                }
            }
            // offerStart saves on its own, so the separate save is skipped; keys of one character
            // are never started.
            if (toStart.Length > 1) {
                offerStart(toStart, new TimeSpan(0, 0, minVal), false);
                reorder = false;
            }
        }
        if (reorder) {
            Save();
        }
    }

    /// <summary>
    /// True only while the offer's end time is in the future.
    /// </summary>
    public bool havOffrerReady(string offerName)
    {
        return myData.limitedOfferFinishAt.ContainsKey(offerName) && myData.limitedOfferFinishAt[offerName] > DateTime.UtcNow;
    }

    /// <summary>
    /// Returns the current time for an inactive offer, so remaining-time math gives zero.
    /// </summary>
    public DateTime endOfferTime(string offerName) {
        if (havOffrerReady(offerName)) {
            return myData.limitedOfferFinishAt[offerName];
        }
        return DateTime.UtcNow;
    }

    /// <summary>
    /// True for any queued entry, including the -10 markers of offers that started or ended.
    /// </summary>
    public bool offerStartedOrPlanned(string offerName)
    {
        return myData.limitedOfferToStart.ContainsKey(offerName);
    }

    /// <summary>
    /// Inserts or overwrites the queued duration for the offer.
    /// </summary>
    void presetToStart(string offerName, int duration) {
        if (myData.limitedOfferToStart.ContainsKey(offerName)) {
            myData.limitedOfferToStart[offerName] = duration;
        } else {
            myData.limitedOfferToStart.Add(offerName, duration);
        }
    }

    /// <summary>
    /// The -10 marker keeps checkLimitedOffers from starting this offer again. The shop is closed
    /// if open before listeners are told.
    /// </summary>
    public void offerEnd(string offerName) {
        myData.limitedOfferFinishAt[offerName] = DateTime.MinValue;
        presetToStart(offerName, -10);
        if (FunSingleton<ShopControler>.Instance.myPanel.gameObject.activeSelf) {
            FunSingleton<ShopControler>.Instance.hideShop();
        }
        if (changeSpecialOffer != null) {
            changeSpecialOffer();
        }
        Save();
    }

    /// <summary>
    /// Starts the offer only when force is false and no offer, including this one, is active.
    /// Otherwise it queues the duration in seconds, and checkLimitedOffers starts it later. When
    /// force is true it always queues, which overwrites a -10 marker.
    /// </summary>
    public void offerStart(string offerName, TimeSpan duration, bool force = false) {
        bool another = false;
        foreach (string key in myData.limitedOfferFinishAt.Keys) {
            if (myData.limitedOfferFinishAt[key] > DateTime.UtcNow) {
                another = true;
                if (force) {
                    string previous = string.Empty;
                    // With force set, presetToShow is called only if the active offer found is the
                    // requested offer itself.
                    foreach (string key2 in myData.limitedOfferFinishAt.Keys) {
                        if (myData.limitedOfferFinishAt[key2] > DateTime.UtcNow && key2 == offerName) {
                            previous = key2;
                        }
                    }
                    if (previous != string.Empty) {
                        ShopPackPopupper.instance.presetToShow(offerName);
                    }
                }
                break;
            }
        }
        // For example, offerStart("X", 2 hours) while "Y" is active stores X: 7200 in the queue
        // instead of starting X.
        if (!another && !force) {
            if (myData.limitedOfferFinishAt.ContainsKey(offerName)) {
                myData.limitedOfferFinishAt[offerName] = DateTime.UtcNow.Add(duration);
            } else {
                myData.limitedOfferFinishAt.Add(offerName, DateTime.UtcNow.Add(duration));
            }
            presetToStart(offerName, -10);
            ShopPackPopupper.instance.presetToShow(offerName);
            if (changeSpecialOffer != null) {
                changeSpecialOffer();
            }
        } else {
            presetToStart(offerName, (int)duration.TotalSeconds);
        }
        Save();
    }

    public override System.Type SerializeType
    {
        get
        {
            return typeof(MarketOfferData);
        }
    }

    public override object EmptySerializedObject
    {
        get
        {
            return new MarketOfferData();
        }
        set
        {
        }
    }

    /// <summary>
    /// The base class reads and writes persisted state through this property, and a null value
    /// becomes a fresh MarketOfferData.
    /// </summary>
    public override object SerializedObject
    {
        get
        {
            return myData;
        }
        set
        {
            if (value == null)
            {
                myData = EmptySerializedObject as MarketOfferData;
            }
            else
            {
                myData = value as MarketOfferData;
            }
        }
    }

    /// <summary>
    /// True once minutesBetween minutes have passed since the last map video was recorded.
    /// </summary>
    public bool canShowMapAd(int minutesBetween) {
        return myData.lastShowMapVideo.AddMinutes(minutesBetween) <= DateTime.UtcNow;
    }

    /// <summary>
    /// getMapAdReward may roll a new reward and advance the icon index, so calling it first keeps
    /// the returned sprite in step with the current reward.
    /// </summary>
    public string getAdButtonSprite(int rewardAvailabilityMinutes) {
        getMapAdReward(rewardAvailabilityMinutes);
        return offerBoxSprites[myData.lastMapOfferIco];
    }

    /// <summary>
    /// Counts per UTC date and returns the count after the increment, which is 1 on the first call
    /// of a new date; nothing is saved here.
    /// </summary>
    public int increaseInDayEnergy() {
        
        if (DateTime.UtcNow.Date == myData.videoInDayCounterEnergyDay.Date) {
            myData.videoInDayCounterEnergy++;
        } else {
            myData.videoInDayCounterEnergy = 1;
            myData.videoInDayCounterEnergyDay = DateTime.UtcNow.Date;
        }
        return myData.videoInDayCounterEnergy;
    }

    public int increaseInDayMapOffer() {

        if (DateTime.UtcNow.Date == myData.videoInDayCounterMapDay.Date) {
            myData.videoInDayCounterMap++;
        } else {
            myData.videoInDayCounterMap = 1;
            myData.videoInDayCounterMapDay = DateTime.UtcNow.Date;
        }
        return myData.videoInDayCounterMap;
    }

    public void startMapVideo() {
        myData.videoStartedCounterMap++;
        Save();
    }

    public void startEnergyVideo() {
        myData.videoStartedCounterEnergy++;
        Save();
    }

    /// <summary>
    /// A non-null reward counts as a map reward, and null counts as an energy reward.
    /// </summary>
    public void finishVideoMap(string reward) {
        if (reward != null) {
            myData.videoRewardedCounterMap++;
        } else {
            myData.videoRewardedCounterEnergy++;
        }
        Save();
    }

    /// <summary>
    /// Rolls a new reward when the stored one is older than rewardAvailabilityMinutes, or when it
    /// is an item the player cannot receive because there is no free slot and none is held.
    /// </summary>
    public SpinnerItem.SpinnerItemData getMapAdReward(int rewardAvailabilityMinutes)
    {
        bool forceRegenerate = false;
        if (myData.lastMapReward.rewardType == SpinnerItem.SpinnerItemData.RewardType.item) {
            if (!InGameSerializedSingleton<InventoryControler>.Instance.haveFreeSlot() && InventoryOfItems.Instance.GetAmount(myData.lastMapReward.dataName) < 1) {
                forceRegenerate = true;
            }
        }
        if (myData.generateMapReward.AddMinutes(rewardAvailabilityMinutes) < DateTime.UtcNow || forceRegenerate) {
            // Seven of the ten entries are crystal, which gives 70% crystal and 10% each for
            // booster, item and dust.
            SpinnerItem.SpinnerItemData.RewardType[] rewardTypes = { SpinnerItem.SpinnerItemData.RewardType.crystal, SpinnerItem.SpinnerItemData.RewardType.crystal, SpinnerItem.SpinnerItemData.RewardType.crystal, SpinnerItem.SpinnerItemData.RewardType.crystal, SpinnerItem.SpinnerItemData.RewardType.crystal, SpinnerItem.SpinnerItemData.RewardType.crystal, SpinnerItem.SpinnerItemData.RewardType.crystal, SpinnerItem.SpinnerItemData.RewardType.booster, SpinnerItem.SpinnerItemData.RewardType.item, SpinnerItem.SpinnerItemData.RewardType.dust };
            myData.lastMapReward.rewardType = rewardTypes[UnityEngine.Random.Range(0, rewardTypes.Length)];
            switch (myData.lastMapReward.rewardType)
            {
                case SpinnerItem.SpinnerItemData.RewardType.dust:
                    myData.lastMapReward.count = 20;
                    myData.lastMapReward.setData(null);
                    break;
                case SpinnerItem.SpinnerItemData.RewardType.booster:
                    myData.lastMapReward.count = 1;
                    myData.lastMapReward.setData(null);
                    // Index 0 is always included. Allowed boosters from index 1 onward are added
                    // until the first one that is not allowed, so if 1 and 2 are allowed but 3 is
                    // not, the pick comes from 0..2.
                    int boosterToList = 1;
                    for (int i = 1; i < BoosterSelectScreen.boosteNames.Count; i++)
                    {
                        if (InGameSerializedSingleton<TutorialProgressManager>.Instance.isBoosterAllowed(i))
                        {
                            boosterToList++;
                        }
                        else
                        {
                            break;
                        }
                    }
                    myData.lastMapReward.dataName = BoosterSelectScreen.boosteNames[UnityEngine.Random.Range(0, boosterToList)];
                    break;
                case SpinnerItem.SpinnerItemData.RewardType.crystal:
                    myData.lastMapReward.count = 1;
                    myData.lastMapReward.setData(null);
                    break;
                case SpinnerItem.SpinnerItemData.RewardType.item:
                    List <InventoryItemIngredient> list = InGameSerializedSingleton<MineManager>.Instance.lastUnlockedIngredients(0, 1, 1, false);
                    if (list.Count > 0)
                    {
                        if (InGameSerializedSingleton<InventoryControler>.Instance.haveFreeSlot() || InventoryOfItems.Instance.GetAmount(list[0].name) > 0)
                        {
                            myData.lastMapReward.setData(list[0]);
                            int count = 1;
                            // Count is drawn from [count, 3*count), so rarity below 2 gives 3..8
                            // and higher rarity gives 1 or 2.
                            if (list[0].itemRarity < 2) {
                                count = 3;
                            }
                            myData.lastMapReward.count = UnityEngine.Random.Range(1 * count, 3 * count);
                        }
                        else
                        {
                            // Falls back to one crystal when the ingredient cannot be stored or
                            // none is unlocked.
                            myData.lastMapReward.rewardType = SpinnerItem.SpinnerItemData.RewardType.crystal;
                            myData.lastMapReward.count = 1;
                            myData.lastMapReward.setData(null);
                        }
                    }
                    else
                    {
                        myData.lastMapReward.rewardType = SpinnerItem.SpinnerItemData.RewardType.crystal;
                        myData.lastMapReward.count = 1;
                        myData.lastMapReward.setData(null);
                    }
                    break;
            }
            myData.generateMapReward = DateTime.UtcNow;
            // Moves to the next box icon, wrapping through offerBoxSprites.
            myData.lastMapOfferIco = (++myData.lastMapOfferIco) % offerBoxSprites.Length;
            Save();
        }
        return myData.lastMapReward;
    }

    public SpinnerItem.SpinnerItemData lastAdMapReward {
        get {
            return myData.lastMapReward;
        }
    }

    /// <summary>
    /// Records the view time and resets generateMapReward so the next getMapAdReward rolls fresh,
    /// saving before the inventory change. If the add fails, the dialog gets readd as a callback to
    /// try again.
    /// </summary>
    public bool addCurretMapAdReward() {
        myData.lastShowMapVideo = DateTime.UtcNow;
        myData.generateMapReward = DateTime.MinValue;
        Save();
        bool addedToInventory = myData.lastMapReward.addToInventory();
        Action<object> readd = new Action<object>(this.readd);
        DialogGui.Instance.showWithItemDialog(myData.lastMapReward, Language.Get("YOU_GAIN"), null, Language.Get("OK"), addedToInventory ? null : readd);
        return addedToInventory;
    }

    /// <summary>
    /// Retries adding the reward with addToInventory(false); any other object type is ignored.
    /// </summary>
    private void readd(object obj) {
        if (obj is SpinnerItem.SpinnerItemData)
        {
            (obj as SpinnerItem.SpinnerItemData).addToInventory(false);
        }
    }

    /// <summary>
    /// Returns the time left until the next rebuild. If that time has already passed, the offer is
    /// rebuilt with events and the result is recomputed, which gives about three hours.
    /// </summary>
    public System.TimeSpan timeToMarketRefresh()
    {
        TimeSpan result = myData.lastEquipmentResetTime.Add(refreshInterval).Subtract(DateTime.UtcNow);
        if (result < TimeSpan.Zero)
        {
            updateOffer(true);
			result = myData.lastEquipmentResetTime.Add(refreshInterval).Subtract(DateTime.UtcNow);
		}  else if (myData.lastEquipmentError)
        {
            equipmentMarket.refreshContent(false);
        }
        return result;
    }

    /// <summary>
    /// The counter resets on a new local date and is incremented before the rebuild. After the
    /// first refresh of a day, getRefreshCost reports 20. No payment happens here.
    /// </summary>
    public void forceUpdateOffer()
    {
		if (myData.lastRefreshDay < DateTime.Now.Date) {
			myData.refreshCount = 0;
		}
		myData.refreshCount++;
		myData.lastRefreshDay = DateTime.Now.Date;
		updateOffer(true);
    }

    /// <summary>
    /// Order matters: ingredients first, then the equipment request, then the timestamp that
    /// restarts the interval, then a save, and finally the event.
    /// </summary>
    void updateOffer(bool canSendEvents) {
        myData.setNewOffer();
        equipmentMarket.refreshContent(true);
        myData.lastEquipmentResetTime = DateTime.UtcNow;
        Save();
        if (canSendEvents && marketOfferChanged != null)
        {
            marketOfferChanged();
        }
    }

    /// <summary>
    /// Returns true only when stock stays above zero. With stock 5, removing 3 leaves 2 and returns
    /// true, while removing 5 or more deletes the entry, clears the cache and returns false. A
    /// missing name also returns false and still raises the event.
    /// </summary>
    public bool removeIngredient(string name, int count) {
        if (myData.ingredientOffer.ContainsKey(name)) {
            if (myData.ingredientOffer[name] > count) {
                myData.ingredientOffer[name] -= count;
                Save();
                return true;
            } else {
                myData.ingredientOffer.Remove(name);
                myData.totalyRemoveIngredient();
                Save();
            }
        }
        if (marketOfferChanged != null)
        {
            marketOfferChanged();
        }
        return false;
    }

    public void saveNow()
    {
        Save();
    }

	/// <summary>
	/// Returns 0 for an ingredient that is not on offer.
	/// </summary>
	public int getIngredientCount(string ingredientName)
	{
		if (myData.ingredientOffer.ContainsKey(ingredientName))
		{
			return myData.ingredientOffer[ingredientName];
		}
		return 0;
	}

	/// <summary>
	/// Does nothing for null or when the coins are not enough; canPayCoins only checks, and the
	/// request's result goes to equipmentMarket.buyItemCallback.
	/// </summary>
	public void buyEquipment(OnlineMarket.OnlineItemToBuy toBuy)
	{
		if (toBuy != null)
		{
			if (SpecialInvetory.Instance.canPayCoins(toBuy.cost))
			{
				waitingOverlay.SetActive(true);
				OnlineFeatures.Instance.buyItem(toBuy.id, equipmentMarket.buyItemCallback);
			}
		}
	}

	/// <summary>
	/// Costs 10 * 2^refreshCount within the same local day, so counts 0, 1 and 2 give 10, 20 and
	/// 40; a new day shows 10 again.
	/// </summary>
	public int getRefreshCost
	{
		get
		{
			if (myData.lastRefreshDay < DateTime.Now.Date)
			{
				return marketRefreshCost;
			}
			return Mathf.RoundToInt(marketRefreshCost * Mathf.Pow(2, myData.refreshCount));
		}
	}

    /// <summary>
    /// Creates the equipment market if needed and rebuilds an expired offer without raising events.
    /// It returns the cached ingredient list and the live equipment list.
    /// </summary>
    public Tuple<List<InventoryItem>, List<OnlineMarket.OnlineItemToBuy>>  getCurrentOffer() {
        if (equipmentMarket == null)
        {
            equipmentMarket = new OnlineMarket(this);
        }
        if (myData.lastEquipmentResetTime.Add(refreshInterval) < DateTime.UtcNow)
        {
            updateOffer(false);
        }
        else if (myData.lastEquipmentError)
        {
            equipmentMarket.refreshContent(false);
        }
        return new Tuple<List<InventoryItem>, List<OnlineMarket.OnlineItemToBuy>>(myData.getOfferItems(), myData.equipmentList);
    }

    /// <summary>
    /// Builds seven rewards for days 1..7 from a fixed seed, cycling coin, crystal, dust and
    /// booster by i % 4. This gives coin 972 and 2692, crystal 20 and 64, dust 55 and 147, and one
    /// booster at boosteNames[2].
    /// </summary>
    void initWeeklyRewards() {
        myData.offeredRewards.Clear();
        int seed = 9723;
        
        for (int i = 0; i < 7; i++) {
            SpinnerItem.SpinnerItemData.RewardType type = SpinnerItem.SpinnerItemData.RewardType.coin;
            int amount = 1;
            string name = string.Empty;
            switch (i % 4) {
                case 0:
                    type = SpinnerItem.SpinnerItemData.RewardType.coin;
                    amount = Mathf.Max(500, seed / marketRefreshCost + i * 430);
                    break;
                case 1:
                    type = SpinnerItem.SpinnerItemData.RewardType.crystal;
                    amount = Mathf.Max(20, seed / yearMultiplierForDailyRewards + i * 11);
                    break;
                case 2:
                    type = SpinnerItem.SpinnerItemData.RewardType.dust;
                    amount = Mathf.Max(50, seed / yearMultiplierForDailyRewards + i * 23);
                    break;
                case 3:
                    type = SpinnerItem.SpinnerItemData.RewardType.booster;
                    name = BoosterSelectScreen.boosteNames[1 + seed % 2];
                    break;
            }
            DailyRewardsScreen.DailyRewardData item = new DailyRewardsScreen.DailyRewardData(type, amount, false, i+1);
            item.itemData.dataName = name;
            myData.offeredRewards.Add(item);
        }
    }

    /// <summary>
    /// Converts local time to an invariant string and back, which drops fractions of a second. A
    /// failed parse returns -101 - claimInProgress, which is -100 when no claim is pending.
    /// </summary>
    int checkWeeklyRewards() {
		int result = 1;
		string today = DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture);
        DateTime timeNow;
		if (DateTime.TryParse(today, System.Globalization.CultureInfo.InvariantCulture, DateTimeStyles.None, out timeNow))
		{
			if (myData.totalClaimed > 0)
			{
				int month = timeNow.Month + timeNow.Year * yearMultiplierForDailyRewards;
				int year = myData.forMonthAndYear / yearMultiplierForDailyRewards;
				int today_month = myData.forMonthAndYear % yearMultiplierForDailyRewards;
				// Rebuilds the date of the last claim from the packed month and day;
				// claimDayInMonth 0 gives the last day of the previous month.
				DateTime claimTime = new DateTime(year, today_month, 1).AddDays(myData.claimDayInMonth - 1);
				DateTime now = new DateTime(timeNow.Year, timeNow.Month, timeNow.Day);
                // The streak resets unless the last claim was today or yesterday.
                if (!claimTime.Equals(now))
                {
                    if (!claimTime.AddDays(1).Equals(now))
                    {
                        myData.claimedCount = 0;
                    }
                }
				if (myData.forMonthAndYear != month)
				{
					myData.claimDayInMonth = 0;
				}
			}
            anyDataLoaded = true;
			// The offset is about 2 seconds plus the dropped fraction behind the local clock, so
			// nowOnServer runs slightly behind it.
			timeOffset = timeNow - DateTime.Now.AddSeconds(2);
            myData.forMonthAndYear = timeNow.Month + timeNow.Year * yearMultiplierForDailyRewards;
		}
		else {
			result = -101 - claimInProgress;
			Debug.LogError("formating error");
		}
        return result;
    }

    /// <summary>
    /// Ignores the reply's content: it rebuilds the reward list, recomputes streak and time offset,
    /// and saves.
    /// </summary>
    void dailyRewardCallback(bool success, string data) {
        initWeeklyRewards();
        int result = checkWeeklyRewards();
        Save();
    }

    /// <summary>
    /// Local time shifted by timeOffset, which stays zero until checkWeeklyRewards succeeds.
    /// </summary>
    public DateTime nowOnServer
    {
        get
        {
            return DateTime.Now.Add(timeOffset);
        }
    }

    public SerializableList<DailyRewardsScreen.DailyRewardData> dailyRewardData
    {
        get
        {
            return myData.offeredRewards;
        }
    }

    /// <summary>
    /// Within the same month, a last claim on neither today nor yesterday clears the list, so
    /// claimDay 10 and today 13 clear it. An online check follows whenever the month differs, the
    /// list is empty or time is not yet synchronized.
    /// </summary>
    public void checkDailyRewards() {
        if (!InGameSerializedSingleton<TutorialProgressManager>.Instance.canDailyRewards)
        {
            return;
        }
        DateTime nowOnServer = this.nowOnServer;
        int yearMonth = nowOnServer.Year * yearMultiplierForDailyRewards + nowOnServer.Month;
        if (myData.forMonthAndYear == yearMonth)
        {
            int dayDiff = nowOnServer.Day - myData.claimDayInMonth;
            //is not for today or yesterday, but the same month
            if (dayDiff != 1 && dayDiff != 0) {
                myData.offeredRewards.Clear();
            }
        }
        if (myData.forMonthAndYear != yearMonth || myData.offeredRewards.Count < 1 || !haveSynchronizedTimeFromServer) {
            OnlineFeatures.Instance.checkDailyRewards(myData.forMonthAndYear, dailyRewardCallback);
        }
    }

    public bool haveSynchronizedTimeFromServer
    {
        get
        {
            return anyDataLoaded;
        }
    }

    /// <summary>
    /// True only in the stored month, when the last claim day is before today and rewards are
    /// loaded; a new month reads false until checkWeeklyRewards updates forMonthAndYear.
    /// </summary>
    public bool haveDailyrewardToClaim
    {
        get {
            DateTime nowOnServer = this.nowOnServer;
            int yearMonth = nowOnServer.Year * yearMultiplierForDailyRewards + nowOnServer.Month;
            if (myData.forMonthAndYear == yearMonth)
            {
                if (myData.claimDayInMonth < nowOnServer.Day) {
                    return myData.offeredRewards.Count > 0;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Returns MinValue when nothing was claimed this month. Otherwise it returns the start of the
    /// day after the claim, moved back to the local clock by subtracting timeOffset.
    /// </summary>
    public DateTime nextDayForClaim() {
        int day = myData.claimDayInMonth;
        if (day <= 0)
        {
            return DateTime.MinValue;
        }
        int year = myData.forMonthAndYear / yearMultiplierForDailyRewards;
        int month = myData.forMonthAndYear % yearMultiplierForDailyRewards;
        return new DateTime(year, month, day).AddDays(1).Subtract(timeOffset);
    }

    public int dailyRewardMonthAndYear
    {
        get
        {
            return myData.forMonthAndYear;
        }
    }

    /// <summary>
    /// Current streak position, plus one when today has not been claimed yet.
    /// </summary>
    public int dayToClaim
    {
        get
        {
            int dayToClaim = myData.claimedCount;
            if (myData.claimDayInMonth < nowOnServer.Day)
            {
                dayToClaim++;
            }
            return dayToClaim;
        }
    }

    public int lastClaimedDay
    {
        get
        {
            return myData.claimedCount;
        }
    }

    /// <summary>
    /// Either way the server is asked to check. Only a claimable day records claimInProgress and
    /// returns true.
    /// </summary>
    public bool claimDailyReward()
    {
        DateTime nowOnServer = this.nowOnServer;
        int yearMonth = nowOnServer.Year * yearMultiplierForDailyRewards + nowOnServer.Month;
        if (myData.forMonthAndYear == yearMonth && myData.claimDayInMonth < nowOnServer.Day)
        {
            claimInProgress = myData.claimDayInMonth;
            OnlineFeatures.Instance.checkDailyRewards(myData.forMonthAndYear, dailyRewardCallback);
            return true;
        }
        OnlineFeatures.Instance.checkDailyRewards(myData.forMonthAndYear, dailyRewardCallback);
        return false;
    }
    /// <summary>
    /// Difference between the synchronized time and the local clock, set in checkWeeklyRewards.
    /// </summary>
    TimeSpan timeOffset;

    /// <summary>
    /// The count is incremented and then wrapped by 7, and the entry at the wrapped index is marked
    /// claimed, so count 6 becomes 0 and entry 0 is claimed. offeredRewards must hold all seven
    /// entries.
    /// </summary>
    public void claimDailyRewardLocal() {
        myData.totalClaimed++;
        myData.claimedCount++;
        myData.claimedCount %= 7;
        myData.forMonthAndYear = this.nowOnServer.Month + this.nowOnServer.Year * yearMultiplierForDailyRewards;
        myData.claimDayInMonth = this.nowOnServer.Day;
        myData.offeredRewards[myData.claimedCount].claim();
        if (changeDailyRewards != null)
        {
            changeDailyRewards(100);
        }
        Save();
    }

    public TreasureChestManager.TreasureChestData getBoughtChest
    {
        get
        {
            return myData.boughtChest;
        }
    }

    public EquipmentItemData getBoughtChestEquipment
    {
        get
        {
            return myData.boughtChestEquipment;
        }
    }

    public bool haveBoughtChestToShow
    {
        get {
            return myData.boughtChest != null && !myData.boughtChest.added;
        }
    }

    /// <summary>
    /// Reuses the existing chest data when present. An equipment reward gets a generation type
    /// offset from treasurechestWood by the chest type.
    /// </summary>
    public void buyChest(int type)
    {
        if (myData.boughtChest == null)
        {
            myData.boughtChest = new TreasureChestManager.TreasureChestData(1, type);
        }
        else
        {
            myData.boughtChest.setByMineAndData(1, type);
        }
        InventoryItem item = FunSingleton<TreasureChestManager>.Instance.GetFoundItemByName(myData.boughtChest.rewardName);
        if (item.IsEquipment)
        {
            myData.boughtChestEquipment = new EquipmentItemData(item as InventoryItemEquipment, (EquipmentItemData.EquipmentGenerateType)(EquipmentItemData.EquipmentGenerateType.treasurechestWood + type));
        }
        Save();
    }

    /// <summary>
    /// Returns false when the reward is deferred to the full-inventory dialog or the treasure
    /// manager cannot add it, leaving the chest unmarked so it can be retried. Otherwise it marks
    /// the chest added, clears the pending equipment and saves.
    /// </summary>
    public bool addBoughtChestReward(bool withoutExpandInventory, Action expanded = null, Action notExpanded = null)
    {
        if (myData.boughtChest != null && !myData.boughtChest.added)
        {
            if (myData.boughtChestEquipment != null)
            {
                if (InGameSerializedSingleton<InventoryControler>.Instance.haveFreeSlot())
                {
                    EquipmentInventory.Instance.Add(myData.boughtChestEquipment);
                }
                else if (!withoutExpandInventory)
                {
                    FullInventoryDialog.instance.addTreasure(expanded, notExpanded);
                    return false;
                }
            }
            else
            {
                // A "recipe_" prefix, which is 7 characters, names a recipe; the rest of the name
                // is looked up, and an unknown recipe adds nothing.
                if (myData.boughtChest.rewardName.StartsWith("recipe_"))
                {
                    InventoryItemRecipe recipy = ResourcesManager.Instance.getRecipeByName(myData.boughtChest.rewardName.Substring(7));
                    if (recipy != null)
                    {
                        InventoryOfRecipes.Instance.Add(recipy.name, 1);
                    }
                }
                else
                {
                    InventoryItem item = FunSingleton<TreasureChestManager>.Instance.GetFoundItemByName(myData.boughtChest.rewardName);
                    if (!FunSingleton<TreasureChestManager>.Instance.addTreasurechestItem(item, myData.boughtChest.contentCount, expanded, notExpanded, withoutExpandInventory))
                    {
                        return false;
                    }
                }
            }
            myData.boughtChest.added = true;
        }
        myData.boughtChestEquipment = null;
        Save();
        return true;
    }
}
