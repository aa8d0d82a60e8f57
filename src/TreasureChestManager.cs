/*
 * Rolls which treasure chest a mine can yield in a run and what it holds, and turns chest rewards
 * into inventory items. OnPrepareStart picks the tier from the selected mine's cumulative
 * probabilities, fills chestData through TreasureChestData and rebuilds a Gold heroicChest. The
 * chest spawner's MaxActiveObjects is set to 1 there and back to 0 once a chest is generated or
 * taken. Reward names are resolved by GetFoundItemByName against the placeholder items built in
 * Awake, and addTreasurechestItem routes each item to currency, free boosters or the item
 * inventory.
 */
using UnityEngine;
using System;
using System.Linq;

public class TreasureChestManager : FunSingleton<TreasureChestManager>
{
	public GeneratedObject treasurechestPrefab;
	public bool WasTreasureChestTaken;

	public TreasureChestData chestData;
	public TreasureChestData heroicChest;

	public int allowedDepth;


	public InventoryItem crystalItem;
	public InventoryItem coinItem;
	public InventoryItem dustItem;


	public InventoryItem fireBoosterItem;
	public InventoryItem coinMagnedBoosterItem;
	public InventoryItem shieldBoosterItem;

	public InventoryItem recipeItem;

	public TreasurechestType found;

	Action[] generateFoundItem = new Action[6];


	public static int[] spriteId = new int[]{130,133,132,129,131,129};
	public static string[] spriteNames = new string[]{"item-chest-wooden","item-chest-bronze","item-chest-silver","item-chest-gold","item-chest-diamond","item-chest-gold"};

	/// <summary>
	/// An index outside spriteNames falls back to the first sprite.
	/// </summary>
	public static string getTreasureSprite(int treasure) {
		if(treasure<0 || treasure>=spriteNames.Length) {
			return spriteNames[0];
		}
		return spriteNames[treasure];
	}

	public int contentCount {
		get {
			return chestData.contentCount;
		}
	}


	public InventoryItem GetFoundItem(bool heroic) {
		TreasureChestData data = heroic?heroicChest:chestData;
		if(data==null)  {
			return null;
		}
		return GetFoundItemByName(data.rewardName);
	}

	public string getFoundItemName(bool heroic) {
		return (heroic?heroicChest:chestData).rewardName;
	}

	/// <summary>
	/// Special names are checked first and return the placeholders made in Awake, so
	/// addTreasurechestItem can match them by reference. Any name starting with recipe_ maps to the
	/// one shared recipeItem, other non-empty names go to ResourcesManager, and an empty name gives
	/// null.
	/// </summary>
	public InventoryItem GetFoundItemByName(string itemName) {
		if(itemName==SpecialInvetory.Instance.DiamondItem) {
			return crystalItem;
		}
		if(itemName==SpecialInvetory.Instance.CoinItem) {
			return coinItem;
		}
		if(itemName==SpecialInvetory.magicDustName) {
			return dustItem;
		}

		if(itemName==fireBoosterItem.name) {
			return fireBoosterItem;
		}
		if(itemName==coinMagnedBoosterItem.name) {
			return coinMagnedBoosterItem;
		}
		if(itemName==shieldBoosterItem.name) {
			return shieldBoosterItem;
		}
		if(itemName.StartsWith("recipe_")) {
			return recipeItem;
		}
		if(itemName!=String.Empty) {
			return ResourcesManager.Instance.getItemByName(itemName);
		}
		
		return null;
	}

	/// <summary>
	/// Coins, crystals and dust go straight to SpecialInvetory, with coins doubled under the coin
	/// doubler (700 becomes 1400), and the three boosters become free boosters. Other items are
	/// added when one is already owned or a slot is free. Otherwise, if expanding is allowed, the
	/// full-inventory dialog takes the callbacks and false is returned; with withoutExpandInventory
	/// set, true is returned without adding.
	/// </summary>
	public bool addTreasurechestItem(InventoryItem itemToAdd,int count,Action addedSlots,Action notaddedSlots,bool withoutExpandInventory) {
		if(itemToAdd==coinItem || itemToAdd==crystalItem || itemToAdd==dustItem) {
			if(itemToAdd==coinItem && SpecialInvetory.Instance.haveCoinDoubler) {
				count*=2;
			}
			SpecialInvetory.Instance.Add(itemToAdd.name,count,true);
			return true;
		}
		
		if(itemToAdd==fireBoosterItem || itemToAdd==coinMagnedBoosterItem || itemToAdd==shieldBoosterItem) {
			ScreenGuiContainer.Instance.BoosterScreen.addFreeBooster(itemToAdd.name,count);
			return true;
		}
		int amount = InventoryOfItems.Instance.GetAmount(itemToAdd.name);
		
		if(amount>0 || InGameSerializedSingleton<InventoryControler>.Instance.haveFreeSlot()) {
			InventoryOfItems.Instance.Add(itemToAdd.name,count,true);
			return true;
		}
		
		if(!withoutExpandInventory) {
			FullInventoryDialog.instance.addTreasure(addedSlots,notaddedSlots);
			return false;
			
		} else {
			return withoutExpandInventory;
		}

	
	}

	public string getTakenTreasureSpriteName(bool isHeroic) {
		return spriteNames[isHeroic?heroicChest.treasureType:(int)found];
	}

	public int getTreasureChestType(bool isHeroic) {
		return isHeroic?heroicChest.treasureType:(int)found;
	}

	public int GetTreasureValue(bool heroic) {
		return heroic?heroicChest.sellCost:chestData.sellCost;
	}
	public int getOpenCost(bool heroic) {
		return heroic?heroicChest.openCost:chestData.openCost;
	}



	/// <summary>
	/// Setting MaxActiveObjects to zero stops the spawner from producing another chest this run.
	/// </summary>
	public TreasurechestType treasureChestGenerated() {
		treasurechestPrefab.MaxActiveObjects = 0;
		return found;
	}

	/// <summary>
	/// A mismatched type is only logged; the chest still counts as taken and spawning stops.
	/// </summary>
	public void TreasureChestTaken(TreasurechestType treasureType) {

		if(treasureType!=found) {
			Debug.LogError("treasure wrong type!!!!");
		}
		WasTreasureChestTaken = true;
		treasurechestPrefab.MaxActiveObjects = 0;
		InGameSerializedSingleton<EndGameProgressManager>.Instance.anyTreasurechestInMine = true;
	}

	/// <summary>
	/// A flawless start keeps the previous chest and heroic data unchanged.
	/// </summary>
	public void OnPrepareStart(bool flawless) {
		if(flawless) {
			return;
		}
		WasTreasureChestTaken = false;
		treasurechestPrefab.MaxActiveObjects = 1;

		var data = InGameSerializedSingleton<MineManager>.Instance.selectedMineData;

		int index = 0;
		// treasureChestProbabilities act as cumulative thresholds: rnd runs from 1 to the last
		// entry, and the first entry not below it gives the tier. With {50,80,100}, a roll of 60
		// selects index 1.
		int rnd = UnityEngine.Random.Range(0,data.treasureChestProbabilities[data.treasureChestProbabilities.Length-1])+1;
		while(index<data.treasureChestProbabilities.Length && data.treasureChestProbabilities[index]<rnd) {
			index++;
		}
		found = (TreasurechestType)index;

		allowedDepth = index < data.treasureChestDepth.Length ? data.treasureChestDepth[index] : int.MaxValue;

		int mineId = TreasureChestData.getMineNum(data);


		// Indexes 0 to 4 are the regular chests; any other tier gets wooden-tier data, no depth
		// limit and no chest spawning.
		if(index>=0 && index<=4) {
			if(chestData==null) {
				chestData = new TreasureChestData(mineId,index);
			} else {
				chestData.setByMineAndData(mineId,index);
			}
		} else {
			if(chestData==null) {
				chestData = new TreasureChestData();
			} else {
				chestData.setByMineAndData(mineId,0);
			}
			allowedDepth = int.MaxValue;
			treasurechestPrefab.MaxActiveObjects = 0;
		}
		// Until a chest has been taken in any mine, the content becomes three of a random
		// ingredient, or one fallback ring, while the rolled tier is kept.
		if(!InGameSerializedSingleton<EndGameProgressManager>.Instance.anyTreasurechestInMine) {
			chestData.setForFirstTreasure(index);
		}

		// The heroic chest is always Gold, with its value scaled by three times the mine number.
		if(heroicChest==null) {
			heroicChest = new TreasureChestData(mineId*3,3);
		} else {
			heroicChest.setByMineAndData(mineId*3,3);
		}

	}




	/// <summary>
	/// Holds one chest's tier, sale price, reward name and amount; the static tables are indexed by
	/// tier 0 to 5, where 5 is the mega chest.
	/// </summary>
	[System.Serializable]
	public class TreasureChestData {
		public const int TYPE_COINS = 0, TYPE_PURE_COINS_EQ = 1, TYPE_EQUIPMENT = 2, TYPE_CRYSTALS = 3, TYPE_EQUIPMENT_CRS_EQ = 4;
		static int[] coinProbability = new int[]{50,35,28,6,2,30};

		static int[] equipmentPoints = new int[]{2,5,10,25,60,17};
		static int[] ingredientPoints = new int[]{5,10,15,20,25,20};
		static int[] boosterPoints = new int[]{23,23,22,22,13,15};
		public static int[] dustPoints = new int[]{20,25,22,20,0,15};
		public static int[] recipePoints = new int[]{0,2,3,7,0,3};

		static int[] coinCount = new int[]{700,4500,12000,50000,300000,-1};
		static int[] dustCount = new int[]{10,30,70,200,1000,50};
		static int[] ingredientMin = new int[]{1,1,2,5,20,1};
		static int[] ingredientMax = new int[]{1,1,2,5,20,3};
		static int[] boosterMin = new int[]{2,4,5,7,8,1};
		static int[] boosterMax = new int[]{3,6,7,8,10,3};

		static int[] baseCoins = new int[]{50,55,60,80,100,500};
		static int[] mineMult = new int[]{10,25,45,60,300,250};

		static int[] crystalToOpen = new int[]{1,5,10,30,100,0};

		public int treasureType;
		public int sellCost;
		public int contentCount;
		public string rewardName;
		public int openCost {
			get {
				return crystalToOpen[treasureType];
			}
		}
		public bool added ;

		public TreasureChestData() {
			added = false;
			treasureType = 0;
			rewardName = String.Empty;
			contentCount = 0;
			sellCost = 51;
		}


		/// <summary>
		/// Counts Unlimited mines ahead of the given one in the reference list. For a limited mine
		/// the scan stops at the first mine with a higher mineBGType; for an unlimited mine it
		/// covers those before mineIndex. The result is the multiplier for prices and rewards.
		/// </summary>
		public static int getMineNum(DataForMine mine) {
			int ret = 0;
			var all= FunSingleton<MinesInstanceManager>.Instance.GetAllReferences();
			if(mine.mineLimitedType != DataForMine.MineLimitType.Unlimited) {
				for(int i=0;i<all.Count && all[i].mineBGType<=mine.mineBGType;i++) {
					if(all[i].mineLimitedType == DataForMine.MineLimitType.Unlimited) {
						ret++;
					}
				}
			} else {
				for(int i=0;i<all.Count && i<mine.mineIndex;i++) {
					if(all[i].mineLimitedType == DataForMine.MineLimitType.Unlimited) {
						ret++;
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// Number 0 gives a fixed helmet reward priced near baseCoins. For example, wooden has val
		/// 50, and Range(49,52) yields 49 to 51 because the upper bound is exclusive.
		/// </summary>
		public TreasureChestData(int num,int treasureType) {
			if(num==0) {
				added = false;
				float val = baseCoins[treasureType];
				sellCost = UnityEngine.Random.Range(Mathf.RoundToInt(0.98f*val),Mathf.RoundToInt(1.05f*val));
				rewardName = "Basic helmet";
				contentCount = 1;
				this.treasureType = treasureType;
			} else {
				setByMineAndData(num,treasureType);
			}
		}

		public void setForFirstTreasure(int treasureType) {
			added = false;
			InventoryItemIngredient ingr = ResourcesManager.Instance.getRandomIngredient(2);
			if(ingr!=null) {
				rewardName = ingr.name;
				contentCount = 3;
			} else {
				rewardName = "Child´s ring";
				contentCount = 1;
			}
			this.treasureType = treasureType;
		}

		/// <summary>
		/// Silver-tier coin value for the last unlocked mine: 60 plus 45 per counted mine, so 150
		/// for a count of 2.
		/// </summary>
		public static int welcombackCois {
			get {
				int coinI = 0;
				var data = InGameSerializedSingleton<MineManager>.Instance.lastUnlockedMine;
				if(data!=null) {
					coinI = getMineNum(data);
				}
				return baseCoins[2]+ mineMult[2]*coinI;
			}
		}

		/// <summary>
		/// The price is baseCoins plus mineMult times multNum, randomised between 0.98 and just
		/// under 1.05 times. A bronze chest with multNum 2 has val 105, so its price falls between
		/// 103 and 109.
		/// </summary>
		public void setByMineAndData(int multNum,int type) {
			added = false;
			treasureType = type;
			int val = baseCoins[treasureType]+ mineMult[treasureType]*multNum;
			sellCost = UnityEngine.Random.Range(Mathf.RoundToInt(0.98f*val),Mathf.RoundToInt(1.05f*val));
			// coinProbability enlarges the pool, but coins are handled last and take whatever the
			// other buckets leave.
			int all = coinProbability[treasureType]+equipmentPoints[treasureType]+ingredientPoints[treasureType]+boosterPoints[treasureType]+dustPoints[treasureType];
			bool recipeB = ResourcesManager.Instance.haveAnySpecialRecipe(InGameSerializedSingleton<LevelManager>.Instance.CurrentLevel);
			if(recipeB) {
				all+=recipePoints[treasureType];
				Debug.Log("can recipe");
			} else {
				Debug.Log("can not recipe");
			}

			// Each branch below tests rnd against its bucket and subtracts that bucket's weight
			// before moving on, so the order decides which range gives which reward.
			int rnd = UnityEngine.Random.Range(0,all+1);

			if(rnd < equipmentPoints[treasureType]) {
				rewardName = ResourcesManager.Instance.getRandomEquipment().name;
				contentCount = 1;
				return;
			} else {
				rnd+=-equipmentPoints[treasureType];
			}

			// Ingredients are given only for Gold chests. For other tiers the weight is still
			// subtracted, rnd goes negative, and that slice lands in the booster branch.
			if(rnd < ingredientPoints[treasureType] && treasureType==3) {
				contentCount = UnityEngine.Random.Range(ingredientMin[treasureType],ingredientMax[treasureType]+1);
				var list = InGameSerializedSingleton<MineManager>.Instance.lastUnlockedIngredients(5,2,5,true);
				if(list.Count>0) {
					var ing = list[UnityEngine.Random.Range(0,list.Count)];
					if(ing.itemRarity<2) {
						contentCount*=3;
					}
					rewardName = ing.name;
				} else {
					rewardName = "Basic fibre";
					contentCount*=3;
				}
				return;
			} else {
				rnd+=-ingredientPoints[treasureType];
			}

			if(rnd < boosterPoints[treasureType]) {
				int numBoosters = 1;
				// Booster 0 is always eligible; later ones are counted until the first one the
				// tutorial does not allow.
				for(int i=1;i<BoosterSelectScreen.boosteNames.Count;i++) {
					if(!InGameSerializedSingleton<TutorialProgressManager>.Instance.isBoosterAllowed(i)) {
						break;
					}
					numBoosters++;
				}
				rewardName = BoosterSelectScreen.boosteNames[UnityEngine.Random.Range(0,numBoosters)];
				contentCount = UnityEngine.Random.Range(boosterMin[treasureType],boosterMax[treasureType]+1);
				return;
			} else {
				rnd+=-boosterPoints[treasureType];
			}

			if(rnd < dustPoints[treasureType]) {
				rewardName = SpecialInvetory.magicDustName;
				// Dust is 0.5 to 1.5 times dustCount, so a wooden chest gives 5 to 14.
				contentCount = UnityEngine.Random.Range(Mathf.RoundToInt(0.5f*dustCount[treasureType]),Mathf.RoundToInt(1.5f*dustCount[treasureType]));
				return;
			} else {
				rnd+=-dustPoints[treasureType];
			}
			if(rnd < recipePoints[treasureType]) {
				var recipeI = ResourcesManager.Instance.getRandomSpecialRecipe(InGameSerializedSingleton<LevelManager>.Instance.CurrentLevel);
				if(recipeI!= null) {
					
					// The recipe_ prefix is what GetFoundItemByName maps to recipeItem.
					rewardName = "recipe_"+recipeI.name;
					contentCount = 1;
					InventoryOfRecipes.Instance.addAlreadyGenerated(recipeI.name);
					return;
				}
			} else {
				rnd+=-recipePoints[treasureType];
			}

			// This is reached by leftover rolls or when no recipe was found. The mega chest's
			// count of -1 means its sale value is used instead; a wooden chest gives
			// Range(560,1050), so 560 to 1049 coins.
			rewardName = SpecialInvetory.Instance.CoinItem;
			int coins = coinCount[treasureType];
			if(coins<1) {
				coins = val;
			}
			contentCount = UnityEngine.Random.Range(Mathf.RoundToInt(0.8f*coins),Mathf.RoundToInt(1.5f*coins));

		}
	}

	/// <summary>
	/// The values line up with the tier indexes 0 to 5 used by the data tables, and none follows
	/// them.
	/// </summary>
	public enum TreasurechestType {
		Wooden,
		Bronze,
		Silver,
		Gold,
		Crystal,
		MegaChest,
		none
	};

	/// <summary>
	/// Builds in-memory placeholder items for crystals, coins, dust, the first three boosters and
	/// recipes, named so GetFoundItemByName can match reward names to them, before the base
	/// singleton setup runs.
	/// </summary>
	protected override void Awake() {
		crystalItem = ScriptableObject.CreateInstance<InventoryItem>();
		crystalItem.name = SpecialInvetory.Instance.DiamondItem;
		crystalItem.Rating = 0;

		coinItem = ScriptableObject.CreateInstance<InventoryItem>();
		coinItem.name = SpecialInvetory.Instance.CoinItem;
		coinItem.Rating = 0;
		coinItem._ingameName = "COINS";



		dustItem = ScriptableObject.CreateInstance<InventoryItem>();
		dustItem.name = SpecialInvetory.magicDustName;
		dustItem.Rating = -3;
		dustItem._ingameName = "MagicDust";
		dustItem._spriteName = "menu-magicdust-ico";

		fireBoosterItem = ScriptableObject.CreateInstance<InventoryItem>();
		fireBoosterItem.name = BoosterSelectScreen.boosteNames[0];
		fireBoosterItem.Rating = -2;
		fireBoosterItem._ingameName = BoosterSelectScreen.boosteNames[0];
		fireBoosterItem._spriteName =DialogGui.boosterSprites[0];
		
		coinMagnedBoosterItem = ScriptableObject.CreateInstance<InventoryItem>();
		coinMagnedBoosterItem.name = BoosterSelectScreen.boosteNames[1];
		coinMagnedBoosterItem.Rating = -2;
		coinMagnedBoosterItem._ingameName = BoosterSelectScreen.boosteNames[1];
		coinMagnedBoosterItem._spriteName =DialogGui.boosterSprites[1];
		
		shieldBoosterItem = ScriptableObject.CreateInstance<InventoryItem>();
		shieldBoosterItem.name = BoosterSelectScreen.boosteNames[2];
		shieldBoosterItem.Rating = -2;
		shieldBoosterItem._ingameName = BoosterSelectScreen.boosteNames[2];
		shieldBoosterItem._spriteName =DialogGui.boosterSprites[2];

		recipeItem = ScriptableObject.CreateInstance<InventoryItem>();
		recipeItem.name = "special recipe";
		recipeItem._ingameName = "special_recipe";
		recipeItem.Rating = -1;

		recipeItem._spriteName = "game-item-recipe";

		base.Awake();
	}
}
